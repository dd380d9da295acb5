/*
 * Partner data of a profile. RestSharp fills CompanyName from nameAndLastname and PartnerEmail
 * from partnerNotificationEmail.
 */
using System.Reflection;
using RestSharp.Deserializers;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [Obfuscation(Exclude = true)]
    public class Partner
    {
        [DeserializeAs(Name = "nameAndLastname")]
        public string CompanyName { get; set; }

        [DeserializeAs(Name = "partnerNotificationEmail")]
        public string PartnerEmail { get; set; }
    }
}
