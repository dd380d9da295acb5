/*
 * Device part of the autologon login body. SSORequestsFactory fills uuid from the machine SID and
 * type from the platform type.
 */
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Requests.SSO
{
    [Obfuscation(Exclude = true)]
    internal class LoginAltDeviceData
    {
        [Newtonsoft.Json.JsonProperty("uuid")]
        public string Uuid { get; set; }

        [Newtonsoft.Json.JsonProperty("type")]
        public string Type { get; set; }
    }
}
