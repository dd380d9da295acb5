using System;
using System.Collections.Generic;
using System.Net;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    /// <summary>
    /// Response object aggregating standard response properties.
    /// </summary>
    internal class SSOResponse: HTTPResponse
    {
        /// <summary>
        /// Response operation code
        /// </summary>
        public int Code { get; private set; }

        /// <summary>
        /// Response output message
        /// </summary>
        public string Message { get; private set; }

        /// <summary>
        /// Response parameters collection
        /// </summary>
        public Dictionary < string, string > Parameters { get; private set; }

        /// <summary>
        /// The body is parsed as JSON. "code" and "message" are read, and every property of
        /// "params" is copied as a string.
        /// </summary>
        public SSOResponse(HttpStatusCode responseCode, string redirectUrl, string body) : base(responseCode, redirectUrl, body)
        {
            if (String.IsNullOrEmpty(body))
            {
                throw new ArgumentException("body");
            }

            var result = JObject.Parse(body);
            Code = result.Value<int>("code");
            Message = result.Value<string>("message");

            // A body with no "params" object, such as a plain error reply, gives no parameters.
            var parameters = result.Value< JObject >("params") ?? new JObject();

            Parameters = new Dictionary<string, string>();
            foreach (var obj in parameters.Children())
            {
                if (obj.Type != JTokenType.Property)
                    continue;
                
                var jproperty = (JProperty)obj;
                // Values are stored as their JSON text, so nested objects are kept as serialized
                // JSON. A repeated name throws from Add.
                Parameters.Add(jproperty.Name, jproperty.Value.ToString());    
            }
        }

        /// <summary>
        /// Response parameters indexer
        /// </summary>
        /// <param name="paramName"></param>
        public string this[string paramName] { get { return Parameters[paramName]; } }
    }
}
