using System;
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
    /// <summary>
    /// Creates calls to CSM
    /// </summary>
    internal class CSMRequestsFactory : RequestsFactoryBase
    {
        /// <summary>
        /// Get request to pre-login request to create anonymous session for checking existence of user
        /// </summary>
        public IRestRequest CreateRidRequest()
        {
            // Needs no session; the returned rid is later sent together with the tgt on profile
            // and avatar calls.
            return CreateRequest(CSMPaths.Rid, RestSharp.Method.GET);
        }

        /// <summary>
        /// Get request to get profile of user to display in portal e.g. returns name and surname, email, phone number etc.
        /// </summary>
        public IRestRequest CreateGetProfileRequest(string tgt, string rid)
        {
            // The tgt and rid travel as query parameters, so they appear in the request URL.
            return CreateRequest(CSMPaths.Profile, RestSharp.Method.GET).AddQueryParameter("tgt", tgt).AddQueryParameter("rid", rid);
        }

        /// <summary>
        /// Get request for returning avatar of user/admin. Returns or avatar image data or information that this user had no avatar
        /// </summary>
        public IRestRequest CreateGetAvatarRequest(string ssoHash, int avatarSize)
        {
            // This path has no session parameters; the user is identified only by the hash in the
            // URL.
            return CreateRequest(CSMPaths.GetAvatar, RestSharp.Method.GET)
                .AddUrlSegment("ssoHash", ssoHash)
                .AddUrlSegment("size", avatarSize.ToString());
        }

        /// <summary>
        /// Request avatar as raw byte[], but with a HTTP 'If-Modified-Since:' header not bound to a user-session.
        /// </summary>
        public IRestRequest CreateGetAvatarRequest(string userHash, int avatarSize, DateTime lastModified)
        {
            // The date is converted to UTC and written in RFC 1123 form ("r"), the format HTTP
            // requires, e.g. "Tue, 01 Jan 2019 10:00:00 GMT".
            return CreateRequest(CSMPaths.GetAvatar, RestSharp.Method.GET)
                .AddUrlSegment("ssoHash", userHash)
                .AddUrlSegment("size", avatarSize.ToString())
                .AddHeader("If-Modified-Since", lastModified.ToUniversalTime().ToString("r"));
        }

        /// <summary>
        /// Post request for setting avatar to user/admin. Returns rsult info that setting of avatar sucess or failed
        /// </summary>
        public IRestRequest CreatePostAvatarRequest(string tgt, string rid, byte[] avatar)
        {
            // The Content-Type header is set by hand on top of AlwaysMultipartFormData, which
            // makes RestSharp send the request as multipart even with a single part.
            IRestRequest restRequest = CreateRequest(CSMPaths.Avatar, RestSharp.Method.POST)
                .AddQueryParameter("tgt", tgt)
                .AddQueryParameter("rid", rid)
                .AddHeader("Content-Type", "multipart/form-data");
            restRequest.AlwaysMultipartFormData = true;
            // The file is always named avatar.jpeg and labelled image/jpeg, whatever image format
            // the bytes are in.
            restRequest.AddFile("file", avatar, "avatar.jpeg", "image/jpeg");
            return restRequest;
        }

        /// <summary>
        /// Delete request for deleteing avatar of user/admin. Returns rsult info that deleteing of avatar sucess or failed
        /// </summary>
        public IRestRequest CreateDeleteAvatarRequest(string tgt, string rid)
        {
            return CreateRequest(CSMPaths.Avatar, RestSharp.Method.DELETE).AddQueryParameter("tgt", tgt).AddQueryParameter("rid", rid);
        }
    }
}
