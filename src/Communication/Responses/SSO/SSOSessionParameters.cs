/*
 * Tgt, user hash and rid of an SSO session, exposed to COM through ISSOSessionParameters. Outside
 * this class the values are set only through the internal constructor.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Newtonsoft.Json;
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E19")]
    [ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public class SSOSessionParameters : ISSOSessionParameters
    {
        SSOSessionParameters()
        {
        }

        internal SSOSessionParameters(String tgt, String userHash, String rid)
        {
            Tgt = tgt;
            UserHash = userHash;
            Rid = rid;
        }

        [JsonProperty]
        public String Tgt { get; private set; }

        [JsonProperty]
        public String UserHash { get; private set; }

        [JsonProperty]
        public String Rid { get; private set; }
        
        public override String ToString()
        {
            // Packs the values as the Base64 of compact UTF-8 JSON holding Tgt, UserHash and Rid,
            // so the result is a single opaque string.
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(this, Formatting.None)));
        }
    }
}
