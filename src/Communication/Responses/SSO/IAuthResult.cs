/*
 * COM-visible authentication result that holds SSO session parameters and an autologon token, with
 * ToString redeclared for COM callers.
 */
using System.Runtime.InteropServices;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    [ComVisible(true)]
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E18")]
    public interface IAuthResult
    {
        ISSOSessionParameters SessionParameters { get; }
        string AutologonToken { get; }
        string ToString();
    }
}
