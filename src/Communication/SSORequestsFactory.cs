using RestSharp;
using Dalnerix.SSO.Client.Communication.Requests.SSO;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using Newtonsoft.Json;

namespace Dalnerix.SSO.Client.Communication
{
    /// <summary>
    /// Creates calls to SSO
    /// </summary>
    internal class SSORequestsFactory : RequestsFactoryBase
    {
        /// <summary>
        /// Get request to authenticate via Autologon to obtain TGT_ALT ticket and with this ticket and provided rid execute pre-login request
        /// </summary>
        public IRestRequest CreateGetPreLoginAltRequest(string rid, string alt, string uuid)
        {
            // The rid, the alt token and the device uuid are sent together under
            // "authenticateData".
            var requestObject = new PreLoginAltAuthenticationDataRequest {
                PreLoginAltAuthenticateData = new PreLoginAltAuthenticateData {
                    Rid = rid,
                    Alt = alt,
                    Uuid = uuid
                }
            };

            var serializeObject = JsonConvert.SerializeObject(requestObject);

            // The path has no leading slash, unlike the CSM paths, so it is resolved against the
            // SSO base URL.
            return CreateRequest(SSOPaths.PreLoginAlt, RestSharp.Method.POST)
              .AddParameter("application/json", serializeObject, ParameterType.RequestBody);
        }

        /// <summary>
        /// Get request to login via Autologon to obtain TGT and UserHash used to create SSO session
        /// </summary>
        public IRestRequest CreateGetLoginAltRequest(AutoLogonToken oldToken, AutoLogonToken newToken, string rid, string machineSid, string platformType)
        {
            // The old token's alt and the new token's alt are both sent, and the device data
            // travels next to the credentials under "deviceData".
            var requestObject = new LoginAltAuthenticationDataRequest {
                LoginAltAuthenticateData = new LoginAltAuthenticateData {
                    Rid = rid,
                    OldAlt = oldToken.Alt,
                    Alt = newToken.Alt
                },
                LoginAltDeviceData = new LoginAltDeviceData {
                    Type = platformType,
                    Uuid = machineSid
                }
            };

            var serializeObject = JsonConvert.SerializeObject(requestObject);

            return CreateRequest(SSOPaths.LoginAlt, RestSharp.Method.POST)
              .AddParameter("application/json", serializeObject, ParameterType.RequestBody);
        }
    }
}
