/*
 * COM-visible profile made of group, user and partner objects plus an avatar update timestamp.
 */
using RestSharp.Deserializers;
using System.Runtime.InteropServices;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [ComVisible(true)]
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E25")]
    public interface IProfile
    {
        Group Group { get; set; }
        User User { get; set; }
        Partner Partner { get; set; }

        /// <summary>
        /// Maps this property from the JSON key avatarUpdateTimestamp when RestSharp deserializes
        /// the response.
        /// </summary>
        [DeserializeAs(Name = "avatarUpdateTimestamp")]
        long AvatarUpdateTimestamp { get; set; }
    }
}
