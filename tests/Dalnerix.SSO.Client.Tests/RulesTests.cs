/*
 * Checks the client's parts one at a time, without the shared server fixture. It covers
 * ExceptionRecorder's rule for passing exceptions on or replacing them, how AutoLogonTokenFactory
 * packs tokens and layers certificates, how X509CertificateKeeper validates certificates, and how
 * SSOResponseValidator and CSMResponseValidator turn error codes into exceptions. It also covers
 * HTTPConnector.RequestSSO against a one-shot HttpListener, plus the encodings of HTTPParameter
 * and StringUtils. Cert supplies certificates from the Data folder, and Response builds fake error
 * replies as RestResponse objects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Dalnerix.SSO.Client.Communication;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions;
using Dalnerix.SSO.Client.Exceptions.CSM;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Dalnerix.SSO.Client.Utils;
using Common.Logging;
using RestSharp;
using Xunit;

namespace Dalnerix.SSO.Client.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Loads Data/&lt;name&gt;.pfx and wraps the password in a SecureString; in these tests
        /// "secret" opens the files and "wrong" does not.
        /// </summary>
        internal static CertDescription Cert(string name, string password)
        {
            return new CertDescription(File.ReadAllBytes(Path.Combine("Data", name + ".pfx")), StringUtils.CreateSecureString(password.ToCharArray()));
        }

        [Fact]
        public void ExceptionRecorderRethrowsClientExceptionsAndReplacesOthers()
        {
            var recorder = new ExceptionRecorder<SSOClientException, SSOUnexpectedErrorException>(LogManager.GetLogger<RulesTests>());
            // On success the delegate's own return value comes back, and nothing is recorded as an
            // error.
            Assert.Equal(5, recorder.ByPassExceptions(() => 5));

            var blocked = new AccountTemporaryBlockedException();
            // Assert.Same shows that the thrown instance itself is rethrown, and its code and
            // message are stored on the recorder.
            Assert.Same(blocked, Assert.Throws<AccountTemporaryBlockedException>(() => recorder.ByPassExceptions(() => { throw blocked; })));
            Assert.Equal(COMErrorCodes.AccountTemporaryBlockedError, recorder.ErrorCode);
            Assert.Equal(blocked.Message, recorder.ErrorMessage);

            Assert.Throws<ConnectionException>(() => recorder.ByPassExceptions(() => { throw new ConnectionException(WebExceptionStatus.Timeout); }));
            Assert.Equal(COMErrorCodes.ConnectionError, recorder.ErrorCode);
            // The recorded message names the WebExceptionStatus, here Timeout.
            Assert.Contains("Timeout", recorder.ErrorMessage);

            // An exception outside the client's family is replaced with
            // SSOUnexpectedErrorException, and the replacement carries the same UnexpectedError
            // code that the recorder stores.
            var unexpected = Assert.Throws<SSOUnexpectedErrorException>(() => recorder.ByPassExceptions(() => { throw new InvalidOperationException("x"); }));
            Assert.Equal(COMErrorCodes.UnexpectedError, recorder.ErrorCode);
            Assert.Equal(unexpected.Message, recorder.ErrorMessage);
            Assert.Equal(unexpected.ErrorCode, recorder.ErrorCode);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void AutoLogonTokenPacksUnpacksAndVerifies(int certCount)
        {
            var certs = new List<CertDescription> { Cert("first", "secret") };
            if (certCount == 2)
                certs.Add(Cert("second", "secret"));
            var factory = new AutoLogonTokenFactory(certs);

            // The token is made from the password, e-mail and alt, then rebuilt from its packed
            // string alone, as a reader would receive it.
            AutoLogonToken packed = factory.CreateAutoLogonToken("pass".ToCharArray(), "jan@example.com", "ALT-1");
            AutoLogonToken token = factory.CreateAutoLogonToken(packed.PackedValue);

            Assert.Equal(1, token.Version);
            Assert.Equal("ALT-1", token.Alt);
            // Verify passes only when both the e-mail and the password match the ones the token
            // was made with.
            Assert.True(token.Verify("jan@example.com", "pass".ToCharArray()));
            Assert.False(token.Verify("jan@example.com", "wrong".ToCharArray()));
            Assert.False(token.Verify("other@example.com", "pass".ToCharArray()));

            // Each certificate adds a layer, so a token made with both can't be read with one.
            var other = new AutoLogonTokenFactory(new[] { Cert(certCount == 2 ? "second" : "first", "secret") });
            // With one certificate, the second factory holds the same "first" certificate and
            // reads the token. With two, it holds only "second" and fails; ThrowsAny does not fix
            // the exception type.
            if (certCount == 2)
                Assert.ThrowsAny<Exception>(() => other.CreateAutoLogonToken(packed.PackedValue));
            else
                Assert.Equal("ALT-1", other.CreateAutoLogonToken(packed.PackedValue).Alt);
        }

        [Fact]
        public void CertificateKeeperRejectsWrongPasswordAndDuplicates()
        {
            // A wrong password is rejected, and so is the same certificate given twice.
            Assert.Throws<CertificateConfigurationException>(() => new X509CertificateKeeper(new[] { Cert("first", "wrong") }));
            Assert.Throws<CertificateConfigurationException>(() => new X509CertificateKeeper(new[] { Cert("first", "secret"), Cert("first", "secret") }));
        }

        /// <summary>
        /// Builds an error body in the server's envelope; for example, code 12 gives
        /// {"error":{"code":12,"message":"m"}} with the given status.
        /// </summary>
        private static IRestResponse Response(HttpStatusCode status, int code)
        {
            return new RestResponse { StatusCode = status, Content = "{\"error\":{\"code\":" + code + ",\"message\":\"m\"}}" };
        }

        [Theory]
        [InlineData(1, typeof(UnauthorizedOperationException))]
        [InlineData(2, typeof(UnauthorizedOperationException))]
        [InlineData(12, typeof(InvalidCredentialsException))]
        [InlineData(13, typeof(InvalidCredentialsException))]
        [InlineData(17, typeof(AccountTemporaryBlockedException))]
        [InlineData(99, typeof(SSOUnexpectedErrorException))]
        public void SSOResponseValidatorMapsCodes(int code, Type expected)
        {
            var validator = new SSOResponseValidator(LogManager.GetLogger<RulesTests>());
            // Record.Exception returns null when nothing is thrown, and IsType fails on null, so
            // every case here must throw. An unlisted code such as 99 falls back to
            // SSOUnexpectedErrorException.
            Assert.IsType(expected, Record.Exception(() => validator.Validate(Response(HttpStatusCode.Unauthorized, code))));
        }

        [Theory]
        [InlineData(HttpStatusCode.NotFound, 3, typeof(UserNotFoundException))]
        [InlineData(HttpStatusCode.Unauthorized, 15, typeof(SessionExpiredException))]
        [InlineData(HttpStatusCode.BadRequest, 40, typeof(InvalidAvatarException))]
        [InlineData(HttpStatusCode.InternalServerError, 500, typeof(CSMUnexpectedErrorException))]
        [InlineData(HttpStatusCode.BadRequest, 7, typeof(CSMUnexpectedErrorException))]
        [InlineData(HttpStatusCode.RequestEntityTooLarge, 0, typeof(InvalidAvatarException))]
        public void CSMResponseValidatorMapsCodes(HttpStatusCode status, int code, Type expected)
        {
            var validator = new CSMResponseValidator(LogManager.GetLogger<RulesTests>());
            // The CSM mapping depends on the status as well as the code: 413 with code 0 gives
            // InvalidAvatarException, while 400 with code 7 is unexpected.
            Assert.IsType(expected, Record.Exception(() => validator.Validate(Response(status, code))));
            // NotModified passes without an exception, which is the reply behind a not-modified
            // avatar read.
            validator.Validate(new RestResponse { StatusCode = HttpStatusCode.NotModified });
        }

        /// <summary>
        /// Status 0 starts no listener, so nothing answers. Only code 0 comes with params.
        /// </summary>
        [Theory]
        [InlineData(200, 0, null)]
        [InlineData(200, 1, typeof(UnauthorizedOperationException))]
        [InlineData(200, 2, typeof(UnauthorizedOperationException))]
        [InlineData(200, 12, typeof(InvalidCredentialsException))]
        [InlineData(200, 13, typeof(InvalidCredentialsException))]
        [InlineData(200, 17, typeof(AccountTemporaryBlockedException))]
        [InlineData(200, 99, typeof(SSOUnexpectedErrorException))]
        [InlineData(200, -1, typeof(ArgumentException))]
        [InlineData(401, 17, typeof(UnauthorizedOperationException))]
        [InlineData(400, 12, typeof(InvalidCredentialsException))]
        [InlineData(0, 0, typeof(ConnectionException))]
        public void RequestSSOMapsCodesToExceptions(int status, int code, Type expected)
        {
            // Each case gets its own free port and listener, so cases do not answer each other.
            string url = "http://127.0.0.1:" + ServerFixture.FreePort() + "/";
            // A negative code sends an empty body, which gives ArgumentException. Code 0 adds a
            // params object with a rid; for example, code 12 sends {"code":12,"message":"m"}.
            string body = code < 0 ? string.Empty : "{\"code\":" + code + ",\"message\":\"m\"" + (code == 0 ? ",\"params\":{\"rid\":\"r\"}}" : "}");
            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                // The prefix is still added, but without Start nothing listens on the port, so the
                // request fails with ConnectionException.
                if (status != 0)
                {
                    listener.Start();
                    // BeginGetContext answers a single request, writes the body with the chosen
                    // status and closes the response.
                    listener.BeginGetContext(r =>
                    {
                        HttpListenerResponse response = listener.EndGetContext(r).Response;
                        byte[] bytes = Encoding.UTF8.GetBytes(body);
                        response.StatusCode = status;
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                        response.Close();
                    }, null);
                }

                // At status 401, code 17 yields UnauthorizedOperationException, while the same
                // code at 200 yields AccountTemporaryBlockedException.
                Exception e = Record.Exception(() => HTTPConnector.RequestSSO(new HTTPInvocationSignature(Communication.Method.Post, new Uri(url + "login"), new HTTPParameter("rid", "r"))));
                // Exception types are compared, with null standing for a successful call.
                Assert.Equal(expected, e == null ? null : e.GetType());
            }
        }

        [Fact]
        public void HTTPParameterEncodesStringAndByteValues()
        {
            // With the third argument true, the value is percent-encoded in lowercase hex ('+'
            // becomes %2b and '@' becomes %40); without it, the value is written as given.
            Assert.Equal("e-mail=a%2bb%40c.pl", new HTTPParameter("e-mail", "a+b@c.pl", true).ToString());
            Assert.Equal("e-mail=a+b@c.pl", Encoding.UTF8.GetString(new HTTPParameter("e-mail", "a+b@c.pl").ToByteArray()));
            // Byte values are taken as UTF-8, so ż becomes the two escapes %c5%bc, and & becomes
            // %26.
            Assert.Equal("password=%c5%bc%26x", Encoding.UTF8.GetString(new HTTPParameter("password", Encoding.UTF8.GetBytes("ż&x"), true).ToByteArray()));
            Assert.Equal("password=ż&x", new HTTPParameter("password", Encoding.UTF8.GetBytes("ż&x")).ToString());
            // ToJson writes only a "name":"value" pair with no braces, and byte values are decoded
            // as UTF-8 text.
            Assert.Equal("\"rid\":\"r1\"", new HTTPParameter("rid", "r1").ToJson());
            Assert.Equal("\"password\":\"ż\"", new HTTPParameter("password", Encoding.UTF8.GetBytes("ż")).ToJson());
        }

        [Fact]
        public void ByteArrayToStringWritesTwoDigitsAByte()
        {
            // Each byte becomes two lowercase hex digits with a leading zero, so 0x0A gives "0a".
            Assert.Equal("0aa0ff", StringUtils.ByteArrayToString(new byte[] { 0x0A, 0xA0, 0xFF }));
        }
    }
}
