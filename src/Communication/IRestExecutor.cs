/*
 * Sends RestSharp requests and returns the raw response or a deserialized T.
 */
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
    internal interface IRestExecutor
    {
        IRestResponse Execute(IRestRequest request);
        T Execute<T>(IRestRequest request) where T : new();
    }
}
