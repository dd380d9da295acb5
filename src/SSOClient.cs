/*
 * Client for an SSO server that can be used from managed code and from COM. It can get a request
 * id ("rid") from the certificate-secured endpoint, log a user in with e-mail and password or with
 * auto-logon tokens, end sessions, build redirect URLs and create fork tokens. Almost every public
 * call runs inside the shared exception recorder, which logs a failure, stores its code and
 * message for GetLastErrorCode and GetLastErrorMessage, and rethrows it. The constructors run
 * InitClient, which creates the addresses, REST executor, request factory and token factory, and
 * many calls check that flag through AssertInitialized. Methods without the Ex suffix first call
 * InitAuthentication for a fresh rid and then delegate to their Ex variant. JSON variants convert
 * to and from text around them, and Mem variants read their input from unmanaged memory addresses
 * passed as ints.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Dalnerix.SSO.Client.Communication;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Dalnerix.SSO.Client.Properties;
using Dalnerix.SSO.Client.Utils;
using Common.Logging;
using Newtonsoft.Json;
using RestSharp;
using Method = Dalnerix.SSO.Client.Communication.Method;
using Resource = Dalnerix.SSO.Client.Properties.Resource;

namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// The fixed Guid is the class id COM callers use to create this class, so changing it breaks
    /// existing registrations.
    /// </summary>
    [ComVisible(true)]
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E14")]
    public class SSOClient : ISSOClient
    {
        /// <summary>
        /// Not readonly because InitTrace replaces it, and being static that change applies to
        /// every instance; the recorder keeps the logger it was given at construction.
        /// </summary>
        private static ILog _clientLog = LogManager.GetLogger(typeof (SSOClient));

        /// <summary>
        /// Set only at the end of InitClient; AssertInitialized throws InvalidOperationException
        /// while it is false.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Sent only as the "lang" parameter of InitAuthentication.
        /// </summary>
        private string _language = "pl";
        /// <summary>
        /// Entries are only appended, and each is kept only after the whole list, including the new
        /// entry, loads without error. The same list instance is handed to AutoLogonTokenFactory in
        /// InitClient.
        /// </summary>
        private readonly List<CertDescription> _clientCerts = new List<CertDescription>();
        /// <summary>
        /// Built from the environment flag and supplies every endpoint base URI used below.
        /// </summary>
        private SSOAddresses _addresses;

        /// <summary>
        /// Holds the last recorded error for this instance; a later failure overwrites it and a
        /// successful call does not clear it.
        /// </summary>
        private ExceptionRecorder<SSOClientException, SSOUnexpectedErrorException> _exRecorder;
        private AutoLogonTokenFactory _tokenFactory;
        private IRestExecutor _restExecutor;
        private SSORequestsFactory _requestsFactory;

        /// <summary>
        /// InitClient's parameter defaults to true, so this constructor targets the production
        /// environment.
        /// </summary>
        public SSOClient()
        {
            InitClient();
        }

        public SSOClient(bool isProductionEnvironment)
        {
            InitClient(isProductionEnvironment);
        }

        #region ISSOClient

        /// <summary>
        /// Needs no initialization and does not validate the value; it affects only later
        /// InitAuthentication calls.
        /// </summary>
        public void SetLanguage(string lang)
        {
            _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("SetLanguage [ lang = {0} ]", lang);

                _language = lang;
            });
        }

        /// <summary>
        /// Dodanie certyfikatu klienta w formacie PFX.
        /// </summary>
        public void AddRawAppCertificate(byte[] certFile, char[] password)
        {
            // A null certFile fails at the log call, and the recorder turns that
            // NullReferenceException into an SSOUnexpectedErrorException.
            _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("AddAppCertificate [ len = {0} ]", certFile.Length);

                AssertInitialized();

                try
                {
                    // The certificate joins the list only after the check, so one that fails to
                    // load, or is a duplicate, leaves the list as it was.
                    CertDescription cert = new CertDescription(certFile, StringUtils.CreateSecureString(password));
                    List<CertDescription> certs = new List<CertDescription>(_clientCerts) { cert };

                    // Building the keeper loads every certificate in the trial list. A wrong
                    // password or a duplicate serial number or thumbprint throws here, and
                    // disposing at once resets the loaded certificates.
                    using (X509CertificateKeeper tmp = new X509CertificateKeeper(certs))
                    {
                        ;
                    }

                    _clientCerts.Add(cert);
                }
                catch (System.Security.Cryptography.CryptographicException e)
                {
                    _clientLog.Error(e);

                    // Any CryptographicException raised in this block is reported with the
                    // certificate-password message.
                    throw new CertificateConfigurationException(Resource.CertificatePasswordException);
                }
            });
        }

        /// <summary>
        /// Both addresses arrive as int values and are wrapped in IntPtr. Each read runs in its own
        /// recorder call, so a memory-read failure is recorded before AddRawAppCertificate is
        /// reached.
        /// </summary>
        public void AddRawAppCertificateMem(int certFilePtr, int certLength, int passwordPtr)
        {
            _clientLog.InfoFormat("AddRawAppCertificateMem [ certFilePtr = {0}, certLength = {1}, passwordPtr = {2} ]", certFilePtr, certLength, passwordPtr);
            
            byte[] certFile = _exRecorder.ByPassExceptions(() =>
            {
                // A negative certLength makes this allocation throw, which the recorder reports as
                // an unexpected error.
                byte[] result = new byte[certLength];

                IntPtr ptr = new IntPtr(certFilePtr);
                for (int i = 0; i < certLength; i++)
                {
                    result[i] = Marshal.ReadByte(ptr, i);
                }

                return result;
            });

            // The password ends at the first all-zero UTF-16 code unit; see
            // StringUtils.ReadCharArray.
            char[] certPassword = _exRecorder.ByPassExceptions(() => StringUtils.ReadCharArray(passwordPtr));

            AddRawAppCertificate(certFile, certPassword);
        }

        /// <summary>
        /// Jak wyzej, ale przyjmuje sciezke pliku.
        /// </summary>
        public void AddAppCertificate(string filePath, char[] password)
        {
            // Initialization is checked before the file is read, and a missing file surfaces as an
            // SSOUnexpectedErrorException.
            _clientLog.InfoFormat("AddAppCertificate [ filePath = {0} ]", filePath);

            byte[] certFile = _exRecorder.ByPassExceptions(() =>
            {
                AssertInitialized();

                return File.ReadAllBytes(filePath);
            });

            AddRawAppCertificate(certFile, password);
        }

        /// <summary>
        /// Posts "lang" to the secured base while presenting every added client certificate, and
        /// returns the server's "rid". With no certificates added, the collection is empty.
        /// </summary>
        public string InitAuthentication()
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("InitAuthentication");
                AssertInitialized();

                // Certificates are loaded fresh for each call, and the keeper resets them once the
                // request completes.
                using (X509CertificateKeeper keeper = new X509CertificateKeeper(_clientCerts))
                {
                    HTTPInvocationSignature requestSignature = new HTTPInvocationSignature(
                                                                                Method.Post,
                                                                                new Uri(_addresses.SecuredBase, SSOPaths.GetRid),
                                                                                new HTTPParameter("lang", _language, false));

                    SSOResponse response = HTTPConnector.RequestSSO(requestSignature, keeper.CertCollection);
                    // A response without "rid" raises SSOUnexpectedErrorException, which is a
                    // client exception, so the recorder records it and rethrows it unchanged.
                    if (response.Parameters.ContainsKey("rid"))
                    {
                        _clientLog.InfoFormat("InitAuthentication OK");
                        _clientLog.DebugFormat("InitAuthentication [Rid={0}]", response.Parameters["rid"]);

                        return response.Parameters["rid"];
                    }
                    else
                    {
                        throw new SSOUnexpectedErrorException("Rid is not present.");
                    }
                }
            });
        }

        /// <summary>
        /// Authentication failures are recorded inside Authenticate; the Json.NET serialization
        /// runs outside the recorder.
        /// </summary>
        public string AuthenticateJSON(string username, char[] password)
        {
            return JsonConvert.SerializeObject(Authenticate(username, password));
        }

        public string AuthenticateJSONMem(string username, int passwordPtr)
        {
            _clientLog.InfoFormat("AuthenticateJSONMem [ username = {0}, passwordPtr = {1} ]", username, passwordPtr);

            char[] password = _exRecorder.ByPassExceptions(() => StringUtils.ReadCharArray(passwordPtr));
            return AuthenticateJSON(username, password);
        }

        /// <summary>
        /// Posts rid, e-mail, machine SID, UTF-8 password bytes and type "user" to the login path.
        /// It reads tgt, alt and userhash from the response, then packs an auto-logon token from
        /// password, username and alt. The result pairs that packed token with session parameters
        /// (tgt, userhash, rid).
        /// </summary>
        public IAuthResult AuthenticateEx(string initValue, string username, char[] password)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("AuthenticateEx [ initValue = {0} ]", initValue);
                AssertInitialized();

                HTTPInvocationSignature requestSignature =
                    new HTTPInvocationSignature(
                            Method.Post,
                            new Uri(_addresses.Base, SSOPaths.Login),
                            new HTTPParameter("rid", initValue),
                            new HTTPParameter("e-mail", username, true),
                            new HTTPParameter("devId", WindowsPrincipalHelper.MachineSid),
                            new HTTPParameter("password", Encoding.UTF8.GetBytes(password), true),
                            new HTTPParameter("type", "user")
                            );

                // Unlike InitAuthentication, this request is sent without a client certificate
                // collection.
                SSOResponse response = HTTPConnector.RequestSSO(requestSignature);
                string tgt = response["tgt"];
                string alt = response["alt"];
                string uid = response["userhash"];

                AutoLogonToken token = _tokenFactory.CreateAutoLogonToken(password, username, alt);

                return new AuthResult(token.PackedValue, new SSOSessionParameters(tgt, uid, initValue));
            });
        }

        public string AuthenticateExJSON(string initValue, string username, char[] password)
        {
            return JsonConvert.SerializeObject(AuthenticateEx(initValue, username, password));
        }

        /// <summary>
        /// Makes two round trips, and if getting the rid fails the login is not attempted.
        /// </summary>
        public IAuthResult Authenticate(string username, char[] password)
        {
            string initVal = InitAuthentication();

            return AuthenticateEx(initVal, username, password);
        }

        /// <summary>
        /// Unpacks the given token and sends its alt with the rid and machine SID through the REST
        /// executor. It then repacks the server's new alt with the original token's credentials and
        /// salt, so local verification data carries over.
        /// </summary>
        public string PreAuthenticateFromTokenEx(string initValue, string username, string autoLogonToken)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("PreAuthenticateFromTokenEx [initValue = {0}]", initValue);

                AssertInitialized();
                AutoLogonToken token = _tokenFactory.CreateAutoLogonToken(autoLogonToken);

                IRestRequest request = _requestsFactory.CreateGetPreLoginAltRequest(initValue, token.Alt, WindowsPrincipalHelper.MachineSid);
                AutoLogonToken newToken = _restExecutor.Execute<AutoLogonToken>(request);

                return _tokenFactory.CreateAutoLogonToken(newToken.Alt, token.Credentials, token.Salt).PackedValue;
            });
        }

        public string PreAuthenticateFromToken(string username, string autoLogonToken)
        {
            string initValue = InitAuthentication();
            return PreAuthenticateFromTokenEx(initValue, username, autoLogonToken);
        }

        public IAuthResult AuthenticateFromToken(string oldAutoLogonToken, string autoLoginToken)
        {
            string initValue = InitAuthentication();
            return AuthenticateFromTokenEx(initValue, oldAutoLogonToken, autoLoginToken);
        }

        public string AuthenticateFromTokenJSON(string oldAutologonToken, string autoLoginToken)
        {
            string initValue = InitAuthentication();
            return AuthenticateFromTokenExJSON(initValue, oldAutologonToken, autoLoginToken);
        }

        /// <summary>
        /// Unlike AuthenticateExJSON, the text comes from AuthResult.ToString rather than Json.NET.
        /// Only that call runs in the recorder here, because AuthenticateFromTokenEx records its
        /// own failures.
        /// </summary>
        public string AuthenticateFromTokenExJSON(string initValue, string oldAutologonToken, string autologonToken)
        {
            IAuthResult res = AuthenticateFromTokenEx(initValue, oldAutologonToken, autologonToken);
            return _exRecorder.ByPassExceptions(() => res.ToString());
        }

        /// <summary>
        /// Both packed tokens are unpacked, and the login-alt request carries both, the rid, the
        /// machine SID and the client type "DESKTOP". Tgt and userhash come from the SSOSession
        /// response, and the returned token is repacked from the new token's alt, credentials and
        /// salt.
        /// </summary>
        public IAuthResult AuthenticateFromTokenEx(string initValue, string oldAutologonToken, string autologonToken)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                AutoLogonToken oldToken = _tokenFactory.CreateAutoLogonToken(oldAutologonToken);
                AutoLogonToken newToken = _tokenFactory.CreateAutoLogonToken(autologonToken);

                IRestRequest request = _requestsFactory.CreateGetLoginAltRequest(oldToken, newToken, initValue, WindowsPrincipalHelper.MachineSid, "DESKTOP");
                SSOSession response = _restExecutor.Execute<SSOSession>(request);

                return new AuthResult(
                    _tokenFactory.CreateAutoLogonToken(newToken.Alt, newToken.Credentials, newToken.Salt).PackedValue,
                    new SSOSessionParameters(response.Tgt, response.UserHash, initValue)
                    );
            });
        }

        /// <summary>
        /// No request is built here; the answer comes from token.Verify on the unpacked auto-logon
        /// token.
        /// </summary>
        public bool AuthenticateLocally(string username, char[] password, string autoLogonToken)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("AuthenticateLocally [username = {0}]", username);

                AssertInitialized();

                AutoLogonToken token = _tokenFactory.CreateAutoLogonToken(autoLogonToken);
                return token.Verify(username, password);
            });
        }

        /// <summary>
        /// Posts the tgt to the logout path and ignores the response body. A null sessionParameters
        /// surfaces as an unexpected error.
        /// </summary>
        public void KillSession(ISSOSessionParameters sessionParameters)
        {
            _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("KillSession");

                AssertInitialized();

                HTTPInvocationSignature requestSignature = new HTTPInvocationSignature(
                    Method.Post,
                    new Uri(_addresses.Base, SSOPaths.Logout),
                    new HTTPParameter("tgt", sessionParameters.Tgt));

                HTTPConnector.RequestSSO(requestSignature);
            });
        }

        public void KillSessionJSON(string jsonSessionParameters)
        {
            // If deserialization fails, the recorder records it and throws, so KillSession is not
            // reached.
            ISSOSessionParameters param = _exRecorder.ByPassExceptions(() =>
            {
                AssertInitialized();

                return JsonConvert.DeserializeObject<SSOSessionParameters>(jsonSessionParameters);
            });

            KillSession(param);
        }

        /// <summary>
        /// Runs outside the recorder and needs no initialization.
        /// </summary>
        public string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Fetches a fresh rid on every call.
        /// </summary>
        public string GetRedirectionUrl(ISSOSessionParameters sessionParameters, string redirectUrl)
        {
            string initValue = InitAuthentication();
            return GetRedirectionUrlEx(initValue, sessionParameters, redirectUrl);
        }

        public string GetRedirectionUrlJSON(string packedSessionParameters, string redirectUrl)
        {
            ISSOSessionParameters param = _exRecorder.ByPassExceptions(() =>
            {
                AssertInitialized();

                return JsonConvert.DeserializeObject<SSOSessionParameters>(packedSessionParameters);
            });

            return GetRedirectionUrl(param, redirectUrl);
        }

        /// <summary>
        /// Posts rid, tgt and redirect_url to the public auth base and returns the server's
        /// "redirect_url" value.
        /// </summary>
        public string GetRedirectionUrlEx(string initValue, ISSOSessionParameters sessionParameters, string redirectUrl)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                HTTPInvocationSignature requestSignature = new HTTPInvocationSignature(
                                                                                    Method.Post,
                                                                                    new Uri(_addresses.PublicAuthBase, SSOPaths.GotoWWW),
                                                                                    new HTTPParameter("rid", initValue),
                                                                                    new HTTPParameter("tgt", sessionParameters.Tgt),
                                                                                    new HTTPParameter("redirect_url", redirectUrl, true));

                SSOResponse response = HTTPConnector.RequestSSO(requestSignature);
                return response["redirect_url"];
            });
        }

        /// <summary>
        /// Asks the server to fork the session's tgt for an application tag. The returned alt is
        /// packed with empty credentials and salt, so the fork token holds no local password data.
        /// </summary>
        public string CreateForkToken(ISSOSessionParameters sessionParameters, string applicationTag)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                HTTPInvocationSignature requestSignature = new HTTPInvocationSignature(
                                                                                  Method.Post,
                                                                                  new Uri(_addresses.PublicAuthBase, SSOPaths.ForkTgt),
                                                                                  new HTTPParameter("tgt", sessionParameters.Tgt),
                                                                                  new HTTPParameter("applicationTag", applicationTag));


                SSOResponse response = HTTPConnector.RequestSSO(requestSignature);

                return _tokenFactory.CreateAutoLogonToken(response["alt"], string.Empty, string.Empty).PackedValue;
            });}

        /// <summary>
        /// Sent as JSON through RequestHTTP, and the response is not read. A new parameters object
        /// with the same tgt and userhash and the given rid is returned, and the input object is
        /// left as it is.
        /// </summary>
        public ISSOSessionParameters AttachRidToSession(ISSOSessionParameters sessionParameters, string rid)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                HTTPInvocationSignature requestSignature = new HTTPInvocationSignature(
                    Method.Post,
                    new Uri(_addresses.PublicBase, SSOPaths.AttachRid),
                    "application/json",
                    new HTTPParameter("rid", rid),
                    new HTTPParameter("tgt", sessionParameters.Tgt)
                );

                HTTPConnector.RequestHTTP(requestSignature);

                return new SSOSessionParameters(sessionParameters.Tgt, sessionParameters.UserHash, rid);
            });
        }

        /// <summary>
        /// Code of the most recent recorded failure; it keeps that value after later successful
        /// calls.
        /// </summary>
        public int GetLastErrorCode()
        {
            return _exRecorder.ErrorCode;
        }

        public string GetLastErrorMessage()
        {
            return _exRecorder.ErrorMessage;
        }

        /// <summary>
        /// The file is read once first, so a missing or unreadable file fails before logging is
        /// reset. The static logger is then replaced for all instances, while the recorder keeps
        /// its earlier logger.
        /// </summary>
        public void InitTrace(string configFile)
        {
            _exRecorder.ByPassExceptions(() =>
            {
                File.ReadAllText(configFile);
                LogManager.Reset(new FileConfigurationReader(configFile));
               _clientLog = LogManager.GetLogger<SSOClient>();
            });
        }

        #endregion

        #region Private

        private void AssertInitialized()
        {
            if (!_isInitialized)
            {
                throw new InvalidOperationException(Resource.ClientNotInitialized);
            }
        }

        /// <summary>
        /// The recorder must exist before ByPassExceptions can be used, so it is built outside the
        /// wrapper.
        /// </summary>
        private void InitClient(bool isProductionEnvironment = true)
        {
            _exRecorder = new ExceptionRecorder<SSOClientException, SSOUnexpectedErrorException>(_clientLog);

            _exRecorder.ByPassExceptions(() =>
            {
                _addresses = new SSOAddresses(isProductionEnvironment);

                _clientLog.InfoFormat(
                    "Dalnerix SSO Client Init, v. {0}",
                    Assembly.GetExecutingAssembly().GetName().Version);

                _clientLog.InfoFormat("[RemoteAddress = {0}]", _addresses.Base);

                // Token-based requests built by SSORequestsFactory run through this executor
                // against the public auth base.
                _restExecutor = new RestExecutor<SSOResponseValidator>(_addresses.PublicAuthBase);
                _requestsFactory = new SSORequestsFactory();

                if (_isInitialized)
                {
                    throw new InvalidOperationException(Resource.ClientAlreadyInitialized);
                }
                // Receives the same certificate list instance that AddRawAppCertificate appends
                // to.
                _tokenFactory = new AutoLogonTokenFactory(_clientCerts);
                _isInitialized = true;
            });
        }

        #endregion
    }
}
