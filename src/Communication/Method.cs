/*
 * Two HTTP verbs, POST and GET, declared separately from RestSharp's own Method enum.
 */
namespace Dalnerix.SSO.Client.Communication
{
    internal enum Method
    {
        Post, Get
    }
}
