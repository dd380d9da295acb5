/*
 * Root of the client's exceptions, derived from COMException so that each one carries a numeric
 * error code in ErrorCode. Constructors without a code use COMErrorCodes.GeneralError, and the one
 * taking an inner exception leaves the code at COMException's default. Error is set only by the
 * three-argument constructor and is null after any other.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using Dalnerix.SSO.Client.Communication.Responses;
using Dalnerix.SSO.Client.Properties;

namespace Dalnerix.SSO.Client.Exceptions
{
	[Serializable()]
	public abstract class ClientException : COMException
	{
		public Error Error { get; private set; }

		/// <summary>
		/// The system uses this constructor to de-serialize the object
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected ClientException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		protected ClientException(string message) : base(message, COMErrorCodes.GeneralError) 
		{
		}

		protected ClientException(string message, int errCode) : base(message, errCode)
		{
		}

		protected ClientException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected ClientException() : base(Resource.SSOExceptionMessage, COMErrorCodes.GeneralError)
		{
		}

		protected ClientException(string message, int errCode, Error error) : base(message, errCode)
		{
			Error = error;
		}
	}
}
