using Dalnerix.SSO.Client.Communication.Responses.CSM;
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using System;
using System.Runtime.InteropServices;

namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// COM visible wrapper around CSM requests interface
    /// </summary>
    [ComVisible(true)]
    [Guid(GUIDConstants.ICSMClientGuidStr)]
    public interface ICSMClient
    {
        /// <summary>
        /// Get rid
        /// </summary>
        /// <returns>Rid string</returns>
        String GetRid();

        /// <summary>
        /// Check session and gets logged in user's profile if possible.
        /// </summary>
        /// <param name="sessionParameters"></param>
        /// <param name="rid"></param>
        /// <returns></returns>
        /// <exception cref="UnauthorizedOperationException"></exception>
        /// <exception cref="InvalidCredentialsException"></exception>
        /// <exception cref="SSOUnexpectedErrorException"></exception>
        /// <exception cref="ConnectionException"></exception>
        /// <exception cref="CSMUnexpectedErrorException"></exception>
        IProfile GetProfile(ISSOSessionParameters sessionParameters, String rid);

        /// <summary>
        /// Gets avatar for specified user
        /// </summary>
        /// <param name="ssoUserHash">User</param>
        /// <param name="avatarSize">Size of avatar in px</param>
        /// <returns>Avatar of specified size with user's data or information that user has not got one</returns>
        /// <exception cref="UnavaliableAvatarException"></exception>
        /// <exception cref="CSMUnexpectedErrorException"></exception>
        /// <exception cref="ConnectionException"></exception>
        IAvatar GetAvatar(String ssoUserHash, int avatarSize);

        /// <summary>
        /// Gets avatar for specified user
        /// </summary>
        /// <param name="ssoUserHash">User</param>
        /// <param name="avatarSize">Size of avatar in px</param>
        /// <param name="lastModified">Check user's avatar record's last modification date</param>
        /// <returns>Avatar of specified size with user's data or information that user has not got one</returns>
        /// <exception cref="UnavaliableAvatarException"></exception>
        /// <exception cref="CSMUnexpectedErrorException"></exception>
        /// <exception cref="ConnectionException"></exception>
        IAvatar GetAvatar(String ssoUserHash, int avatarSize, DateTime lastModified);

        /// <summary>
        /// Gets avatar for logged in user
        /// </summary>
        /// <param name="sessionParameters"></param>
        /// <param name="avatarSize">Size of avatar in px</param>
        /// <returns>Avatar of specified size with user's data or information that user has not got one</returns>
        /// <exception cref="UnauthorizedOperationException"></exception>
        /// <exception cref="InvalidCredentialsException"></exception>
        /// <exception cref="SSOUnexpectedErrorException"></exception>
        /// <exception cref="UnavaliableAvatarException"></exception>
        /// <exception cref="CSMUnexpectedErrorException"></exception>
        /// <exception cref="ConnectionException"></exception>
        IAvatar GetAvatar(ISSOSessionParameters sessionParameters, int avatarSize);

        /// <summary>
        /// Gets avatar for logged in user
        /// </summary>
        /// <param name="sessionParameters"></param>
        /// <param name="avatarSize">Size of avatar in px</param>
        /// <param name="lastModified">Check user's avatar record's last modification date</param>
        /// <returns>Avatar of specified size, null: avatar not modified (lastModified &lt;= ctime(user's avatar record))</returns>
        /// <exception cref="UnavaliableAvatarException"></exception>
        /// <exception cref="CSMUnexpectedErrorException"></exception>
        /// <exception cref="ConnectionException"></exception>
        IAvatar GetAvatar(ISSOSessionParameters sessionParameters, int avatarSize, DateTime lastModified);
      
        /// <summary>
        /// Uploads the bytes as a multipart "file" part; the server rejects bad images with
        /// InvalidFormat.
        /// </summary>
        void SetAvatar(ISSOSessionParameters sessionParameters, String rid, byte[] avatar);
        
        void DeleteAvatar(ISSOSessionParameters sessionParameters, String rid);

        /// <summary>
        /// Gives COM callers error details that they cannot read from .NET exceptions.
        /// </summary>
        Int32 GetLastErrorCode();

        String GetLastErrorMessage();
    }
}
