using System;
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
    internal abstract class RequestsFactoryBase
    {
        protected IRestRequest CreateRequest(string path, Method method = RestSharp.Method.GET)
        {
            // The path must be relative; it is resolved against the RestClient BaseUrl when the
            // request runs.
            return new RestRequest(new Uri(path, UriKind.Relative), method);
        }
    }
}
