/*
 * Authenticate part of the JSON body for login by autologon. SSORequestsFactory fills rid with the
 * request id, oldAlt with the old token's Alt and alt with the new token's Alt.
 */
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Requests.SSO
{
    [Obfuscation(Exclude = true)]
    internal class LoginAltAuthenticateData
    {
        [Newtonsoft.Json.JsonProperty("rid")]
        public string Rid { get; set;}

        [Newtonsoft.Json.JsonProperty("oldAlt")]
        public string OldAlt { get; set;}

        [Newtonsoft.Json.JsonProperty ("alt")]
        public string Alt { get; set;}
    }
}
