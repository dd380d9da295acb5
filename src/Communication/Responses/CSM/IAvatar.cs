/*
 * COM-visible read-only avatar image, made of raw bytes and the time they last changed.
 */
using System;
using System.Runtime.InteropServices;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [ComVisible(true)]
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E23")]
    public interface IAvatar
    {
        byte[] Data { get; }
        DateTime LastModified { get; }
    }
}
