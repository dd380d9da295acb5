/*
 * Session data from SSO. RestSharp fills UserHash from the JSON key ssoHash.
 */
using RestSharp.Deserializers;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    public class SSOSession
    {
        public string Tgt { get; set; }

        [DeserializeAs(Name = "ssoHash")]
        public string UserHash { get; set; }
    }
}
