/*
 * Contract for checking a RestSharp response; it returns no value.
 */
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
    internal interface IResponseValidator
    {
        void Validate(IRestResponse response);
    }
}
