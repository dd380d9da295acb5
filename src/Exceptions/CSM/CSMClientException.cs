/*
 * Exceptions for failures of the CSM service, each passing a fixed code from COMErrorCodes up to
 * ClientException. Where a constructor takes the server's Error object, it passes that up too.
 * Only the constructors with an Error argument populate ClientException.Error; the others leave it
 * null.
 */
using System;
using System.Linq;
using Dalnerix.SSO.Client.Communication.Responses;
using Dalnerix.SSO.Client.Properties;

namespace Dalnerix.SSO.Client.Exceptions.CSM
{
	[Serializable()]
	public abstract class CSMClientException : ClientException
	{
		protected CSMClientException(string message, int errCode) : base(message, errCode)
		{
		}

		protected CSMClientException(string message, int errCode, Error error) : base(message, errCode, error)
		{
		}
	}

	[Serializable()]
	public class SessionExpiredException : CSMClientException
	{
		public SessionExpiredException(string message) : base(message, COMErrorCodes.CSMSessionExpiredError)
		{
		}
	}

	[Serializable()]
	public class CSMUnexpectedErrorException : CSMClientException
	{
		/// <summary>
		/// Public and parameterless, so that ExceptionRecorder can create it for any unexpected
		/// failure.
		/// </summary>
		public CSMUnexpectedErrorException() : base(Resource.CSMExceptionMessage, COMErrorCodes.CSMUnexpectedError)
		{
		}

		/// <summary>
		/// Uses the same code as the parameterless form but keeps the caller's message and the
		/// server's Error.
		/// </summary>
		public CSMUnexpectedErrorException(string message, Error error) : base(message, COMErrorCodes.CSMUnexpectedError, error)
		{
		}
	}

	[Serializable()]
	public class InvalidAvatarException : CSMClientException
	{
		public InvalidAvatarException(string message) : base(message, COMErrorCodes.CSMInvalidAvatarError) 
		{
		}

		public InvalidAvatarException(string message, Error error) : base(message, COMErrorCodes.CSMInvalidAvatarError, error)
		{
		}
	}

	[Serializable()]
	public class InvalidAvatarSizeException : CSMClientException
	{
		/// <summary>
		/// The default message ends with the supported sizes from CSMConstants.AvatarSizes joined
		/// by ", ", so sizes 32 and 64 end it with ": 32, 64".
		/// </summary>
		public InvalidAvatarSizeException() : base(
			string.Format("Niepoprawny rozmiar. Wspierane rozmiary to: {0}",
			string.Join(", ", CSMConstants.AvatarSizes.Select(x => x.ToString()).ToArray())),
			COMErrorCodes.CSMInvalidAvatarSizeError)
		{
		}

		public InvalidAvatarSizeException(string message) : base(message, COMErrorCodes.CSMInvalidAvatarSizeError)
		{
		}

		public InvalidAvatarSizeException(string message, Error error) : base(message, COMErrorCodes.CSMInvalidAvatarSizeError, error)
		{
		}
	}

	[Serializable()]
	public class UserNotFoundException : CSMClientException
	{
		/// <summary>
		/// Always built with the server's Error, so Error is set for every missing-user failure.
		/// </summary>
		public UserNotFoundException(string message, Error error) : base(message, COMErrorCodes.CSMUserNotFoundError, error) 
		{
		}
	}
}
