using System;
using RestSharp;
using RestSharp.Serialization.Json;

namespace Dalnerix.SSO.Client.Communication
{
    internal abstract class RequestsFactoryBase
    {
        protected IRestRequest CreateRequest(string path, RestSharp.Method method = RestSharp.Method.GET)
        {
            // The path must be relative; it is resolved against the RestClient BaseUrl when the
            // request runs. The serializer is set because RestExecutor logs its content type.
            return new RestRequest(new Uri(path, UriKind.Relative), method) { JsonSerializer = new JsonSerializer() };
        }
    }
}
