/*
 * User, group and partner data of a profile, exposed to COM through IProfile. RestSharp maps the
 * JSON keys userData, groupData and partnerData onto User, Group and Partner.
 */
using System.Runtime.InteropServices;
using RestSharp.Deserializers;
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E26")]
    [ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public class Profile : IProfile
    {
        [DeserializeAs(Name = "userData")]
        public User User { get; set; }

        [DeserializeAs(Name = "groupData")]
        public Group Group { get; set; }

        [DeserializeAs(Name = "partnerData")]
        public Partner Partner { get; set; }
      
        /// <summary>
        /// This property has no DeserializeAs, so RestSharp matches it by its own name.
        /// </summary>
        public long AvatarUpdateTimestamp { get; set; }
    }
}
