using System;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Common.Logging;

namespace Dalnerix.SSO.Client.Communication
{
    internal class HTTPConnector
    {
        private static readonly ILog _connectorLog = LogManager.GetLogger(typeof (HTTPConnector));
        /// <summary>
        /// Sends one request and returns status, Location header and body as UTF-8 text. Connection
        /// failures are logged and rethrown as library exceptions, so callers never see a
        /// WebException. With readErrorResponse an HTTP error status that came with a response is
        /// returned like any other, so that the caller can read its body.
        /// </summary>
        public static HTTPResponse RequestHTTP(HTTPInvocationSignature invocationSignature, X509Certificate2Collection certCollection = null, bool readErrorResponse = false)
        {
            _connectorLog.DebugFormat("REQ [Method = {0}, Address = {1}]", invocationSignature.Method, invocationSignature.GetInvocationAddress());

            //get invocation address
            var req = (HttpWebRequest)WebRequest.Create(invocationSignature.GetInvocationAddress());

            //in jvm < 1.6 we get error: "Unexpected end of file from server"
            req.KeepAlive = false;
            // Keep-alive is off so each call opens a fresh connection instead of reusing a pooled
            // one.
            _connectorLog.DebugFormat("REQ [KeepAlive = {0}]", req.KeepAlive);

            //method POST or GET
            req.Method = invocationSignature.Method == Method.Post ? "POST" : "GET";

            //add content type
            req.ContentType = !string.IsNullOrEmpty(invocationSignature.ContentType)
                                  ? invocationSignature.ContentType
                                  : "application/x-www-form-urlencoded;charset=utf-8";
            // Form-urlencoded UTF-8 is the default when the signature names no content type.
            _connectorLog.DebugFormat("REQ [ContentType = {0}]", req.ContentType);

            //add client certificate(s)
            if(certCollection != null)
            {
                foreach(X509Certificate2 cert in certCollection)
                    _connectorLog.DebugFormat("REQ [ClientCert = {0}]", cert);

                // Client certificates are attached only when a collection is given; a null
                // collection sends none.
                req.ClientCertificates.AddRange(certCollection);
            }

            //disable auto redirect
            req.AllowAutoRedirect = false;
            // Redirects are not followed, so a 3xx reaches the caller with its Location header
            // intact for the SSO flow to read.
            _connectorLog.DebugFormat("REQ [AllowAutoRedirect = {0}]", req.AllowAutoRedirect);

            //convert parameter to bytes
            byte[] data;
            // A content type containing "json" sends the JSON body as UTF-8 bytes. All other
            // types send the prepared form body as it is.
            if (req.ContentType.Contains("json")) {
                var jsonBody = invocationSignature.GetJsonBody();
                data = Encoding.UTF8.GetBytes(jsonBody);
            } else {
                data = invocationSignature.GetBody();
            }

            //add content length header
            req.ContentLength = data.Length;

            // A zero-length body skips opening the request stream, so a GET with no body never
            // writes one.
            try
            {
                //write in HTTP body
                if (req.ContentLength != 0)
                {
                    using (Stream stream = req.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                        req.GetRequestStream().Flush();
                    }
                }

                //get response
                HttpWebResponse response;
                try
                {
                    response = (HttpWebResponse)req.GetResponse();
                }
                catch (WebException e)
                {
                    if (!readErrorResponse || e.Status != WebExceptionStatus.ProtocolError || e.Response == null)
                        throw;
                    response = (HttpWebResponse)e.Response;
                }

                using (var resp = response)
                {
                  HttpStatusCode responseCode = resp.StatusCode;
                  string responseRedirectUrl = resp.Headers["Location"];

                  _connectorLog.DebugFormat("RESP [ResponseCode = {0}]", resp.StatusCode);
                  _connectorLog.DebugFormat("RESP [ResponseUrl = {0}]", responseRedirectUrl);

                  //read body
                  using (var dataStream = new MemoryStream())
                  {
                    using (Stream stream = resp.GetResponseStream())
                    {
                      int read; 
                      // The body is read in 1 KB chunks into a memory buffer and decoded only
                      // after the whole stream has been read.
                      var buffer = new byte[1024];

                      //read a chunk - if <=0 then EOF
                      while ((read = stream.Read(buffer, 0, buffer.Length)) != -1)
                      {
                        // A zero-byte read is checked with one extra ReadByte. A result of -1 ends
                        // the loop, a null byte is dropped, and any other byte is kept ahead of
                        // the rest of the stream.
                        if (read == 0)
                        {
                          //read failed, check one more time to see if we are in fact at EOF.
                          //Usually, the Java server returns a 0-byte package, despite the official API
                          //where a -1 is returned. This is why we need to read one more time.
                          int next = stream.ReadByte();
                          if (next == -1) //OK, we are at the EOF.
                          {
                            break;
                          }
                          // filter out all the null-bytes
                          if (next == 0)
                            continue;
                          //found a legitime character, put back in the buffer,
                          dataStream.WriteByte( (byte)next );
                          // and back it into the stream - like it's supposed to be.
                        }
                        dataStream.Write(buffer, 0, read);
                      }
                    }

                    string responseBody = Encoding.UTF8.GetString(dataStream.ToArray());
                    _connectorLog.DebugFormat("RESP [ResponseBody = {0}]", responseBody);

                    return new HTTPResponse(responseCode, responseRedirectUrl, responseBody);
                  }
                }
            }
            catch (WebException e)
            {
                // A TLS failure maps to UnauthorizedOperationException. An error that came with a
                // server response, and is not read as one, maps to SSOUnexpectedErrorException.
                // Anything else becomes a ConnectionException carrying the WebException status.
                _connectorLog.Error("HTTP Error while executing query", e);
                if (e.Status == WebExceptionStatus.SecureChannelFailure)
                    throw new UnauthorizedOperationException();
                if (e.Response != null)
                    throw new SSOUnexpectedErrorException();
                throw new Exceptions.ConnectionException(e.Status);
            }
            catch (IOException e)
            {
                // Other I/O errors give a ConnectionException without a status, and any remaining
                // exception gives SSOUnexpectedErrorException.
                _connectorLog.Error("HTTP Error while executing query", e);
                throw new Exceptions.ConnectionException();
            }
            catch(Exception e)
            {
                _connectorLog.Error("HTTP Error while executing query", e);
                throw new SSOUnexpectedErrorException();
            }
        }

        /// <summary>
        /// Perform SSO http query
        /// </summary>
        /// <param name="invocationSignature"></param>
        /// <param name="cert"></param>
        /// <returns>response from server</returns>
        public static SSOResponse RequestSSO(HTTPInvocationSignature invocationSignature, X509Certificate2Collection cert = null)
        {
            // The body must be JSON with a "code" field; SSOResponse throws when the body is
            // empty. An HTTP error status is read too, so that its code is mapped below.
            HTTPResponse resp = RequestHTTP(invocationSignature, cert, true);
            var result = new SSOResponse(resp.ResponseCode, resp.RedirectUrl, resp.Body);
            // Code 0 is the only success. Codes 1 and 2, or HTTP 401 with any other code, mean
            // unauthorized; 17 means blocked, and 12 or 13 mean bad credentials. The 401 check
            // runs before these codes, so a 401 carrying code 17 is reported as unauthorized.
            switch (result.Code)
            {
                case SSOResponseCodes.SsoOk:
                    break;
                case SSOResponseCodes.UnauthorizedApp:
                    throw new UnauthorizedOperationException();
                case SSOResponseCodes.UnauthorizedLocation:
                    throw new UnauthorizedOperationException();
                default:
                    if (result.ResponseCode == HttpStatusCode.Unauthorized)
                        throw new UnauthorizedOperationException();
                    else if (result.Code == SSOResponseCodes.AccountTemporaryBlocked)
                        throw new AccountTemporaryBlockedException();
                    else if (result.Code == SSOResponseCodes.UserNotFound)
                        throw new InvalidCredentialsException();
                    else if (result.Code == SSOResponseCodes.InvalidPassword)
                        throw new InvalidCredentialsException();
                    else
                        throw new SSOUnexpectedErrorException(
                            String.Format("Unknown SSO error, code = {0}, message = {1}, httpResponse = {2}",
                                          result.Code, result.Message, resp.ResponseCode));
            }
            return result;
        }
    }
}
