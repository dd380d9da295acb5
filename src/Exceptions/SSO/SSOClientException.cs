/*
 * Defines the exceptions that SSO calls raise. An abstract base passes a message, an HRESULT and
 * an optional service Error object to ClientException. Each subclass fixes its code from
 * COMErrorCodes, and most of them also fix their message from resources.
 */
using System;
using Dalnerix.SSO.Client.Communication.Responses;
using Dalnerix.SSO.Client.Properties;

namespace Dalnerix.SSO.Client.Exceptions.SSO
{
	[Serializable()]
	public abstract class SSOClientException : ClientException
	{
		/// <summary>
		/// Protected, so only the subclasses below choose the code.
		/// </summary>
		protected SSOClientException(string message, int errCode) : base(message, errCode)
		{
		}

		/// <summary>
		/// Keeps the Error object parsed from the service reply alongside the message and code.
		/// </summary>
		protected SSOClientException(string message, int errCode, Error error) : base(message, errCode, error)
		{
		}
	}

	[Serializable()]
	public class SSOUnexpectedErrorException : SSOClientException
	{
		/// <summary>
		/// Public and parameterless, so that ExceptionRecorder can create it for any unexpected
		/// failure.
		/// </summary>
		public SSOUnexpectedErrorException() : base(Resource.UnexpectedErrorExceptionMessage, COMErrorCodes.UnexpectedError)
		{
		}

		/// <summary>
		/// Every constructor of this type reports UnexpectedError, whatever message or Error it is
		/// given.
		/// </summary>
		public SSOUnexpectedErrorException(string message) : base(message, COMErrorCodes.UnexpectedError)
		{
		}

		public SSOUnexpectedErrorException(string message, Error error) : base(message, COMErrorCodes.UnexpectedError, error)
		{
		}
	}

	[Serializable()]
	public class CertificateConfigurationException : SSOClientException
	{
		/// <summary>
		/// The only type here whose message comes from the caller, paired with a fixed code.
		/// </summary>
		public CertificateConfigurationException(string message) : base(message, COMErrorCodes.CertificateConfigurationError)
		{
		}
	}

	[Serializable()]
	public class UnauthorizedOperationException : SSOClientException
	{
		public UnauthorizedOperationException() : base(Resource.UnauthorizedOperationExceptionMessage, COMErrorCodes.UnauthorizedOperationError)
		{
		}
	}

	[Serializable()]
	public class InvalidCredentialsException : SSOClientException
	{
		public InvalidCredentialsException() : base(Resource.InvalidCredentialsExceptionMessage, COMErrorCodes.InvalidCredentialsError)
		{
		}
	}

	[Serializable()]
	public class AccountTemporaryBlockedException : SSOClientException
	{
		public AccountTemporaryBlockedException() : base(Resource.AccountTemporaryBlockedMessage, COMErrorCodes.AccountTemporaryBlockedError)
		{
		}
	}
}
