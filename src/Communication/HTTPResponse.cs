/*
 * Immutable record of an HTTP reply holding the status code, redirect URL and body, all fixed by
 * the constructor.
 */
using System.Net;

namespace Dalnerix.SSO.Client.Communication
{
	internal class HTTPResponse
	{
		public HTTPResponse(HttpStatusCode responseCode, string redirectUrl, string body)
		{
			ResponseCode = responseCode;
			RedirectUrl = redirectUrl;
			Body = body;
		}

		public HttpStatusCode ResponseCode { get; private set; }

		public string RedirectUrl { get; private set; }

		public string Body { get; private set; }
	}
}
