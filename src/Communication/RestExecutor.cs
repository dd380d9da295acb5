/*
 * Sends RestSharp requests against one base URL and passes every response through a
 * TResponseValidator before returning it. The validator is built by reflection with the class
 * logger as its sole argument, so the validator type needs a public constructor that accepts an
 * ILog. The typed Execute returns the deserialized Data without logging anything. The untyped one
 * logs the request first and logs the response only after Validate returns.
 */
using System;
using Dalnerix.SSO.Client.Diagnostics;
using Common.Logging;
using RestSharp;

namespace Dalnerix.SSO.Client.Communication
{
	internal class RestExecutor<TResponseValidator> : IRestExecutor where TResponseValidator : IResponseValidator
	{
		private readonly RestClient _restClient;

		private readonly TResponseValidator _responseValidator;

		private static readonly ILog ClientLog = LogManager.GetLogger(typeof(RestExecutor<TResponseValidator>));

		public RestExecutor(Uri clientBaseUrl)
		{
			_responseValidator = (TResponseValidator) Activator.CreateInstance(typeof (TResponseValidator), new object[] {ClientLog});
			_restClient = new RestClient {BaseUrl = clientBaseUrl};	
		}

		public T Execute<T>(IRestRequest request) where T : new()
		{
			IRestResponse<T> response = _restClient.Execute<T>(request);
			_responseValidator.Validate(response);
			return response.Data;
		}

		public IRestResponse Execute(IRestRequest request)
		{
			LogRequest(request);
			IRestResponse response = _restClient.Execute(request);
			_responseValidator.Validate(response);
			LogResponse(response);
			return response;
		}

		private void LogRequest(IRestRequest request)
		{
			ClientLog.DebugFormat("REQ [Method = {0}, Resource = {1}]", request.Method, request.Resource);
			// Needs the request's JsonSerializer to be set, as CreateRequest does; only parameter
			// names and types are logged, not their values.
			ClientLog.DebugFormat("REQ [ContentType = {0}]", request.JsonSerializer.ContentType);
			foreach (Parameter parameter in request.Parameters)
			{
				ClientLog.DebugFormat("REQ [Parameter Name = {0}, Type = {1}]", parameter.Name, parameter.Type);
			}
		}

		private void LogResponse(IRestResponse response)
		{
			ClientLog.DebugFormat("RESP [ResponseCode = {0}]", response.StatusCode);
			ClientLog.DebugFormat("RESP [ResponseUrl = {0}]", response.ResponseUri);
		}
	}
}
