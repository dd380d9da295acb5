/*
 * Builds one error HRESULT for each client exception kind by passing 0x200 plus a fixed index to
 * COMUtils.MakeHR. For example, CSMUserNotFoundError uses 0x200 + 11 = 0x20B. A new code must take
 * the next unused index so that existing values stay the same.
 */
using Dalnerix.SSO.Client.Utils;

namespace Dalnerix.SSO.Client.Exceptions
{
	/// <summary>
	/// HRESULTs of the client exceptions, one for each type, so that GetLastErrorCode tells them
	/// apart.
	/// </summary>
	public static class COMErrorCodes
	{
		public static readonly int GeneralError = MakeError(0);
		public static readonly int ConnectionError = MakeError(1);
		public static readonly int UnexpectedError = MakeError(2);
		public static readonly int CertificateConfigurationError = MakeError(3);
		public static readonly int UnauthorizedOperationError = MakeError(4);
		public static readonly int InvalidCredentialsError = MakeError(5);
		public static readonly int AccountTemporaryBlockedError = MakeError(6);
		public static readonly int CSMUnexpectedError = MakeError(7);
		public static readonly int CSMSessionExpiredError = MakeError(8);
		public static readonly int CSMInvalidAvatarError = MakeError(9);
		public static readonly int CSMInvalidAvatarSizeError = MakeError(10);
		public static readonly int CSMUserNotFoundError = MakeError(11);

		private static int MakeError(uint n)
		{
			// unchecked lets a uint above int.MaxValue, as an HRESULT with its severity bit set
			// is, wrap to a negative int instead of throwing.
			return unchecked((int)COMUtils.MakeHR(COMUtils.SeverityError, 0x200 + n));
		}
	}
}
