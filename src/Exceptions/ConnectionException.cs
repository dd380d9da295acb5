/*
 * Connection failure with code COMErrorCodes.ConnectionError and a message that is either given,
 * taken from the resources, or formatted from a resource string with the WebExceptionStatus.
 */
using System;
using System.Net;
using Dalnerix.SSO.Client.Properties;

namespace Dalnerix.SSO.Client.Exceptions
{
	[Serializable()]
	public class ConnectionException : ClientException
	{
		public ConnectionException(string message) : base(message, COMErrorCodes.ConnectionError)
		{
		}

		public ConnectionException() : base(Resource.SSOConnectionException, COMErrorCodes.ConnectionError)
		{
		}

		public ConnectionException(WebExceptionStatus status) : base(string.Format(Resource.SSOConnectionException1, status), COMErrorCodes.ConnectionError)
		{
		}
	}
}
