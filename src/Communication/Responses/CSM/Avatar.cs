/*
 * Holds avatar image bytes and their last-modified time, and exposes them to COM through IAvatar.
 * Both properties are set only in the constructor, and the Guid equals AvatarGuidStr in
 * GUIDConstants.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E24")]
    [ComVisible(true)]
    [Obfuscation(Exclude = true)]
    public class Avatar : IAvatar
    {
        public byte[] Data { get; private set; }
        public DateTime LastModified { get; private set; }

        public Avatar(byte[] data, DateTime lastModified)
        {
            Data = data;
            LastModified = lastModified;
        }
    }
}
