/*
 * Top-level JSON body of the autologon login request, serialized by SSORequestsFactory under the
 * keys authenticateData and deviceData.
 */
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Requests.SSO
{
    [Obfuscation(Exclude = true)]
    internal class LoginAltAuthenticationDataRequest
    {
        [Newtonsoft.Json.JsonProperty("authenticateData")]
        public LoginAltAuthenticateData LoginAltAuthenticateData { get; set; }

        [Newtonsoft.Json.JsonProperty("deviceData")]
        public LoginAltDeviceData LoginAltDeviceData { get; set; }
    }
}
