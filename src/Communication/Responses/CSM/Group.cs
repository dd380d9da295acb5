/*
 * Company data from a profile's groupData object. DeserializeAs maps the JSON keys companyName and
 * address onto Company and Street. The remaining properties use RestSharp's default name matching.
 */
using System.Reflection;
using RestSharp.Deserializers;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [Obfuscation(Exclude = true)]
    public class Group
    {
        [DeserializeAs(Name = "companyName")]
        public string Company { get; set; }

        public string Nip { get; set; }

        public string Phone { get; set; }

        [DeserializeAs(Name = "address")]
        public string Street { get; set; }

        public string City { get; set; }

        public string PostalCode { get; set; }

        public string Area { get; set; }

        public string Country { get; set; }
    }
}
