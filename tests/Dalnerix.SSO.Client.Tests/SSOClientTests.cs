/*
 * Drives SSOClient end to end against the shared server. The tests cover password logins in their
 * plain, Ex, JSON and memory-pointer forms, local checks of the autologon token, chains of tokens,
 * redirection URLs, fork tokens, attaching a rid, killing sessions, app certificates and logging
 * to a file. xUnit builds a new instance per test, so each test gets a fresh SSOClient(false) in
 * _client. The fixture's server also reports the language sent with a rid. The *Mem forms take int
 * pointers, so LowMemory places bytes at fixed low addresses through libc mmap.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Dalnerix.SSO.Client.Tests
{
    [Collection("Server")]
    public class SSOClientTests
    {
        private const string Email = ServerFixture.Email;
        private const string RedirectUrl = "https://app.example.com/start?x=1";
        private static readonly char[] Password = ServerFixture.Password.ToCharArray();
        private static readonly char[] CertPassword = "secret".ToCharArray();

        private readonly ServerFixture _fixture;
        private readonly SSOClient _client = new SSOClient(false);

        public SSOClientTests(ServerFixture fixture)
        {
            _fixture = fixture;
        }

        [DllImport("libc")]
        private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int fd, IntPtr offset);

        /// <summary>
        /// Static, so each call in the process gets its own 0x100000-byte slot: the first maps at
        /// 0x10000000, the second at 0x10100000, and so on.
        /// </summary>
        private static int _lowMappings;

        /// <summary>
        /// Copies the bytes into new zeroed memory at a fixed address below 2 GB
        /// (MAP_FIXED_NOREPLACE), which fits the int pointers of the *Mem forms.
        /// </summary>
        private static int LowMemory(byte[] data)
        {
            IntPtr address = new IntPtr(0x10000000 + 0x100000 * _lowMappings++);
            // Maps two bytes more than the data, so the copied bytes are followed by two zero
            // bytes.
            IntPtr ptr = mmap(address, new UIntPtr((uint)data.Length + 2), 3, 0x100022, -1, IntPtr.Zero);
            // mmap signals failure with -1, which falls outside this range, and the check also
            // ensures the int cast below keeps the whole address.
            Assert.InRange(ptr.ToInt64(), 1, int.MaxValue);
            Marshal.Copy(data, 0, ptr, data.Length);
            return (int)ptr.ToInt64();
        }

        private static void AssertSession(IAuthResult result)
        {
            Assert.False(string.IsNullOrEmpty(result.SessionParameters.Tgt));
            Assert.False(string.IsNullOrEmpty(result.SessionParameters.UserHash));
            Assert.False(string.IsNullOrEmpty(result.AutologonToken));
        }

        [Fact]
        public void ClientsOfBothEnvironmentsReachTheSettingAndSendTheLanguage()
        {
            // Without SetLanguage the server sees "pl" from the parameterless client; after
            // SetLanguage("en") it sees "en".
            Assert.Equal("pl", _fixture.Server.LanguageOf(new SSOClient().InitAuthentication()));
            _client.SetLanguage("en");
            Assert.Equal("en", _fixture.Server.LanguageOf(_client.InitAuthentication()));
        }

        [Fact]
        public void CertificatesEncryptTheTokens()
        {
            byte[] first = File.ReadAllBytes(Path.Combine("Data", "first.pfx"));
            _client.AddAppCertificate(Path.Combine("Data", "second.pfx"), CertPassword);
            // The memory form gets pointers to the certificate bytes and their length, but the
            // password pointer comes with no length.
            _client.AddRawAppCertificateMem(LowMemory(first), first.Length, LowMemory(Encoding.Unicode.GetBytes(CertPassword)));
            string token = ServerFixture.Login(_client).AutologonToken;

            Assert.True(_client.AuthenticateLocally(Email, Password, token));
            SSOClient plain = new SSOClient(false);
            // A client without certificates cannot read a token made with them.
            Assert.Throws<SSOUnexpectedErrorException>(() => plain.AuthenticateLocally(Email, Password, token));

            // Only the certificate that the token was made with reads it.
            plain.AddRawAppCertificate(first, CertPassword);
            Assert.Throws<SSOUnexpectedErrorException>(() => plain.AuthenticateLocally(Email, Password, token));
        }

        [Fact]
        public void FailedCertificateLeavesTheList()
        {
            byte[] first = File.ReadAllBytes(Path.Combine("Data", "first.pfx"));
            // A wrong password and then a second copy of the accepted certificate are both
            // refused.
            Assert.Throws<CertificateConfigurationException>(() => _client.AddRawAppCertificate(first, "wrong".ToCharArray()));
            _client.AddRawAppCertificate(first, CertPassword);
            Assert.Throws<CertificateConfigurationException>(() => _client.AddRawAppCertificate(first, CertPassword));
            Assert.Equal(COMErrorCodes.CertificateConfigurationError, _client.GetLastErrorCode());

            // After those refusals, the client still holds the one good certificate and reads its
            // own fresh token.
            Assert.True(_client.AuthenticateLocally(Email, Password, ServerFixture.Login(_client).AutologonToken));
        }

        [Fact]
        public void AuthenticateFormsGiveTheSession()
        {
            AssertSession(ServerFixture.Login(_client));
            AssertSession(_client.AuthenticateEx(_client.InitAuthentication(), Email, Password));

            string rid = _client.InitAuthentication();
            // The JSON forms return the serialized auth result, and the Ex form echoes the rid it
            // was given.
            JObject ex = JObject.Parse(_client.AuthenticateExJSON(rid, Email, Password));
            Assert.Equal(rid, (string)ex["SessionParameters"]["Rid"]);
            foreach (string json in new[] { _client.AuthenticateJSON(Email, Password), _client.AuthenticateJSONMem(Email, LowMemory(Encoding.Unicode.GetBytes(Password))) })
            {
                JObject result = JObject.Parse(json);
                // Every login of the same user gives the same UserHash but a new Tgt.
                Assert.Equal((string)ex["SessionParameters"]["UserHash"], (string)result["SessionParameters"]["UserHash"]);
                Assert.NotEqual((string)ex["SessionParameters"]["Tgt"], (string)result["SessionParameters"]["Tgt"]);
                Assert.True(_client.AuthenticateLocally(Email, Password, (string)result["AutologonToken"]));
            }
        }

        [Fact]
        public void WrongPasswordAndUnknownUserGiveInvalidCredentials()
        {
            var e = Assert.Throws<InvalidCredentialsException>(() => _client.Authenticate(Email, "wrong".ToCharArray()));
            Assert.Equal(COMErrorCodes.InvalidCredentialsError, _client.GetLastErrorCode());
            Assert.Equal(e.Message, _client.GetLastErrorMessage());
            // An unknown user gets the same exception as a wrong password, while an unknown rid
            // gets UnauthorizedOperationException.
            Assert.Throws<InvalidCredentialsException>(() => _client.Authenticate("nobody@example.com", Password));
            Assert.Throws<UnauthorizedOperationException>(() => _client.AuthenticateEx("unknown-rid", Email, Password));
        }

        [Fact]
        public void AuthenticateLocallyChecksThePassword()
        {
            string token = ServerFixture.Login(_client).AutologonToken;
            Assert.True(_client.AuthenticateLocally(Email, Password, token));
            Assert.False(_client.AuthenticateLocally(Email, "wrong".ToCharArray(), token));
        }

        [Fact]
        public void TokensGiveNewSessionsOnceEach()
        {
            IAuthResult login = ServerFixture.Login(_client);
            string first = login.AutologonToken;
            // Each step hands the current token to PreAuthenticateFromToken and exchanges the pair
            // for a session, chaining first to second, second to third, and third to fourth.
            string second = _client.PreAuthenticateFromToken(Email, first);
            IAuthResult session = _client.AuthenticateFromToken(first, second);
            AssertSession(session);
            Assert.Equal(login.SessionParameters.UserHash, session.SessionParameters.UserHash);
            Assert.True(_client.AuthenticateLocally(Email, Password, session.AutologonToken));

            string third = _client.PreAuthenticateFromTokenEx(_client.InitAuthentication(), Email, second);
            JObject json = JObject.Parse(_client.AuthenticateFromTokenJSON(second, third));
            Assert.Equal(login.SessionParameters.UserHash, (string)json["SessionParameters"]["UserHash"]);

            string rid = _client.InitAuthentication();
            string fourth = _client.PreAuthenticateFromToken(Email, third);
            json = JObject.Parse(_client.AuthenticateFromTokenExJSON(rid, third, fourth));
            Assert.Equal(rid, (string)json["SessionParameters"]["Rid"]);

            // A token that has already been used is refused at both steps.
            Assert.Throws<InvalidCredentialsException>(() => _client.PreAuthenticateFromToken(Email, first));
            Assert.Throws<InvalidCredentialsException>(() => _client.AuthenticateFromToken(first, second));
        }

        [Fact]
        public void RedirectionUrlsCarryANewTicket()
        {
            ISSOSessionParameters session = ServerFixture.Login(_client).SessionParameters;
            string url = _client.GetRedirectionUrl(session, RedirectUrl);
            // The ticket is appended with "&" because the target already carries a query.
            Assert.StartsWith(RedirectUrl + "&ticket=", url);
            // Each call issues a new ticket, so two URLs for the same session differ.
            Assert.NotEqual(url, _client.GetRedirectionUrlEx(_client.InitAuthentication(), session, RedirectUrl));
            Assert.StartsWith(RedirectUrl + "&ticket=", _client.GetRedirectionUrlJSON(JsonConvert.SerializeObject(session), RedirectUrl));
        }

        [Fact]
        public void ForkTokenStartsANewSession()
        {
            ISSOSessionParameters session = ServerFixture.Login(_client).SessionParameters;
            // A fork token starts the same token chain as an autologon token and leads to the same
            // user.
            string fork = _client.CreateForkToken(session, "app");
            string next = _client.PreAuthenticateFromToken(Email, fork);
            Assert.Equal(session.UserHash, _client.AuthenticateFromToken(fork, next).SessionParameters.UserHash);
        }

        [Fact]
        public void AttachRidToSessionKeepsTheSession()
        {
            ISSOSessionParameters session = ServerFixture.Login(_client).SessionParameters;
            ISSOSessionParameters attached = _client.AttachRidToSession(session, "rid-1");
            // Attaching keeps the Tgt and replaces only the Rid.
            Assert.Equal(session.Tgt, attached.Tgt);
            Assert.Equal("rid-1", attached.Rid);

            // The rid reaches the server intact, so the CSM service accepts it with the session.
            const string rid = "rid-\"ż\\";
            _client.AttachRidToSession(session, rid);
            Assert.Equal(Email, new CSMClient(false).GetProfile(session, rid).User.Email);

            _client.KillSession(session);
            // Once the session is killed, attaching a rid fails.
            Assert.Throws<SSOUnexpectedErrorException>(() => _client.AttachRidToSession(session, "rid-2"));
        }

        [Fact]
        public void KilledSessionsNoLongerWork()
        {
            ISSOSessionParameters session = ServerFixture.Login(_client).SessionParameters;
            _client.KillSession(session);
            Assert.Throws<SSOUnexpectedErrorException>(() => _client.GetRedirectionUrl(session, RedirectUrl));

            session = ServerFixture.Login(_client).SessionParameters;
            _client.KillSessionJSON(JsonConvert.SerializeObject(session));
            Assert.Throws<SSOUnexpectedErrorException>(() => _client.CreateForkToken(session, "app"));
            // Killing an already killed session fails too.
            Assert.Throws<SSOUnexpectedErrorException>(() => _client.KillSessionJSON(JsonConvert.SerializeObject(session)));
        }

        [Fact]
        public void InitTraceWritesTheClientLogToTheFile()
        {
            string log = Path.GetFullPath("trace.log");
            string config = Path.GetFullPath("trace.config");
            // The adapter is set to level ALL and writes to trace.log in the working folder.
            File.WriteAllText(config,
                "<configuration><common><logging>" +
                "<factoryAdapter type=\"Dalnerix.SSO.Client.Diagnostics.SimpleFileLogAdapter, Dalnerix.SSO.Client\">" +
                "<arg key=\"level\" value=\"ALL\" /><arg key=\"fileName\" value=\"" + log + "\" />" +
                "</factoryAdapter></logging></common></configuration>");

            _client.InitTrace(config);
            _client.InitAuthentication();

            // After InitTrace, each client call writes its result to the log file.
            Assert.Contains("InitAuthentication OK", File.ReadAllText(log));
            // GetVersion reports the version of the client assembly.
            Assert.Equal(typeof(SSOClient).Assembly.GetName().Version.ToString(), _client.GetVersion());
        }
    }
}
