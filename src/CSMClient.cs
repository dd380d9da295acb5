/*
 * Wraps the CSM profile and avatar calls for COM callers. Each public method builds a request with
 * CSMRequestsFactory, sends it through a RestExecutor checked by CSMResponseValidator, and maps
 * the reply to a result. Every call, and the constructor's setup, runs inside one
 * ExceptionRecorder, and GetLastErrorCode and GetLastErrorMessage read the last error from it.
 * Profile and avatar changes carry the session's tgt and a rid, while avatar reads need only the
 * user hash.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using Dalnerix.SSO.Client.Communication;
using Dalnerix.SSO.Client.Communication.Responses.CSM;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Dalnerix.SSO.Client.Exceptions.CSM;
using Dalnerix.SSO.Client.Utils;
using Common.Logging;
using RestSharp;

namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// COM-visible client of the CSM profile and avatar service. Profile and avatar changes take
    /// an SSO session with a rid from GetRid attached to it (SSOClient.AttachRidToSession).
    /// </summary>
    [ComVisible(true)]
    [Guid(GUIDConstants.CSMClientGuidStr)]
    public class CSMClient : ICSMClient
    {
        private static readonly ILog _clientLog = LogManager.GetLogger(typeof(CSMClient));

        /// <summary>
        /// Every public operation runs its body through this one instance, and the two error
        /// getters read from it, so both must share it.
        /// </summary>
        private readonly ExceptionRecorder<CSMClientException, CSMUnexpectedErrorException> _exRecorder;
        private readonly CSMRequestsFactory _requestsFactory = new CSMRequestsFactory();
        /// <summary>
        /// Not readonly because it is assigned inside a lambda, which C# forbids for readonly
        /// fields. It stays null when building the address throws before the assignment.
        /// </summary>
        private IRestExecutor _restExecutor;

        /// <summary>
        /// Defaults to the production environment.
        /// </summary>
        public CSMClient() : this(true)
        {
        }

        public CSMClient(bool isProductionEnvironment)
        {
            // Created first, because the rest of the constructor runs through it.
            _exRecorder = new ExceptionRecorder<CSMClientException, CSMUnexpectedErrorException>(_clientLog);

            _exRecorder.ByPassExceptions(() =>
            {
                // The root comes from DALNERIX_SSO_URL when that variable is set, and otherwise
                // from the environment flag; CSM calls go to that root plus "csm/".
                Uri baseAddress = new SSOAddresses(isProductionEnvironment).CSMBase;
                _clientLog.InfoFormat("[CSMRemoteAddress = {0}]", baseAddress);

                _restExecutor = new RestExecutor<CSMResponseValidator>(baseAddress);
            });
        }

        #region ICSMClient

        public string GetRid()
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("GetRid");

                // Only the Rid field of the typed reply is returned.
                return _restExecutor.Execute<CSMRid>(_requestsFactory.CreateRidRequest()).Rid;
            });
        }

        public IProfile GetProfile(ISSOSessionParameters sessionParameters, string rid)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("GetProfile [ rid = {0} ]", rid);

                return _restExecutor.Execute<Profile>(_requestsFactory.CreateGetProfileRequest(sessionParameters.Tgt, rid));
            });
        }

        public IAvatar GetAvatar(string ssoUserHash, int avatarSize)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("GetAvatar [ avatarSize = {0} ]", avatarSize);
                // The size is checked before any request, so only 32 and 64 reach the service.
                AssertAvatarSize(avatarSize);

                // The untyped Execute returns the raw IRestResponse, so ToAvatar can read its
                // status code, headers and bytes.
                return ToAvatar(_restExecutor.Execute(_requestsFactory.CreateGetAvatarRequest(ssoUserHash, avatarSize)));
            });
        }

        public IAvatar GetAvatar(string ssoUserHash, int avatarSize, DateTime lastModified)
        {
            return _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("GetAvatar [ avatarSize = {0}, lastModified = {1} ]", avatarSize, lastModified);
                AssertAvatarSize(avatarSize);

                // Passing lastModified lets the service answer 304, which ToAvatar turns into
                // null.
                return ToAvatar(_restExecutor.Execute(_requestsFactory.CreateGetAvatarRequest(ssoUserHash, avatarSize, lastModified)));
            });
        }

        public IAvatar GetAvatar(ISSOSessionParameters sessionParameters, int avatarSize)
        {
            // The session overloads use only its UserHash, so no rid or tgt is needed to read an
            // avatar.
            return GetAvatar(sessionParameters.UserHash, avatarSize);
        }

        public IAvatar GetAvatar(ISSOSessionParameters sessionParameters, int avatarSize, DateTime lastModified)
        {
            return GetAvatar(sessionParameters.UserHash, avatarSize, lastModified);
        }

        public void SetAvatar(ISSOSessionParameters sessionParameters, string rid, byte[] avatar)
        {
            _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("SetAvatar [ rid = {0}, len = {1} ]", rid, avatar.Length);

                // The reply body is not read; the call succeeds unless the executor throws.
                _restExecutor.Execute(_requestsFactory.CreatePostAvatarRequest(sessionParameters.Tgt, rid, avatar));
            });
        }

        public void DeleteAvatar(ISSOSessionParameters sessionParameters, string rid)
        {
            _exRecorder.ByPassExceptions(() =>
            {
                _clientLog.InfoFormat("DeleteAvatar [ rid = {0} ]", rid);

                _restExecutor.Execute(_requestsFactory.CreateDeleteAvatarRequest(sessionParameters.Tgt, rid));
            });
        }

        public int GetLastErrorCode()
        {
            return _exRecorder.ErrorCode;
        }

        public string GetLastErrorMessage()
        {
            return _exRecorder.ErrorMessage;
        }

        #endregion

        #region Private

        private static void AssertAvatarSize(int avatarSize)
        {
            // Linq Contains over the fixed array, so a new size must be added to
            // CSMConstants.AvatarSizes.
            if (!CSMConstants.AvatarSizes.Contains(avatarSize))
            {
                throw new InvalidAvatarSizeException();
            }
        }

        /// <summary>
        /// 304 (not modified since lastModified) gives null; 204 (the user has no avatar) gives an
        /// avatar with no data.
        /// </summary>
        private static IAvatar ToAvatar(IRestResponse response)
        {
            if (response.StatusCode == HttpStatusCode.NotModified)
            {
                return null;
            }

            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                // DateTime.MinValue stands for no modification time, next to null data.
                return new Avatar(null, DateTime.MinValue);
            }

            // Header names are compared without case, as HTTP allows. First throws
            // InvalidOperationException when no Last-Modified header is present.
            Parameter lastModified = response.Headers.First(h => string.Equals(h.Name, "Last-Modified", StringComparison.OrdinalIgnoreCase));
            // DateTime.Parse converts a time marked GMT to local time, so a caller who wants UTC
            // converts it back, as the example does.
            return new Avatar(response.RawBytes, DateTime.Parse((string)lastModified.Value, CultureInfo.InvariantCulture));
        }

        #endregion
    }
}
