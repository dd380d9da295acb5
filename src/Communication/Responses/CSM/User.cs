/*
 * User part of a profile. RestSharp reads NameAndSurname from nameAndLastname and PartnerEmail
 * from partnerNotificationEmail, and the other properties by their own names.
 */
using System.Reflection;
using RestSharp.Deserializers;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [Obfuscation(Exclude = true)]
    public class User
    {
        [DeserializeAs(Name = "nameAndLastname")]
        public string NameAndSurname { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        [DeserializeAs(Name = "partnerNotificationEmail")]
        public string PartnerEmail { get; set; }
        
        public bool ReceiveEmailFromClients { get; set; }
    }
}
