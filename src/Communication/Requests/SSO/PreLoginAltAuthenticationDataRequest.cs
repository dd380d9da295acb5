/*
 * Wraps the pre-login fields under authenticateData, which is the only key of that JSON body.
 */
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Requests.SSO
{
    [Obfuscation(Exclude = true)]
    internal class PreLoginAltAuthenticationDataRequest
    {
        [Newtonsoft.Json.JsonProperty("authenticateData")]
        public PreLoginAltAuthenticateData PreLoginAltAuthenticateData { get; set; }
    }
}
