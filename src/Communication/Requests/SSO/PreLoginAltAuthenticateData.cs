/*
 * Fields of the autologon pre-login JSON body: the request id, the autologon token string and the
 * device uuid, written under the keys rid, alt and uuid.
 */
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Requests.SSO
{
    [Obfuscation(Exclude = true)]
    internal class PreLoginAltAuthenticateData
    {
        [Newtonsoft.Json.JsonProperty("rid")]
        public string Rid { get; set; }

        [Newtonsoft.Json.JsonProperty("alt")]
        public string Alt { get; set; }

        [Newtonsoft.Json.JsonProperty("uuid")]
        public string Uuid { get; set; }
    }
}
