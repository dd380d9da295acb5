/*
 * Numeric SSO result codes, where zero means success and the other values name why access was
 * refused.
 */
namespace Dalnerix.SSO.Client
{
    internal static class SSOResponseCodes
    {
        public const int SsoOk = 0;
        public const int UnauthorizedLocation = 1;
        public const int UnauthorizedApp = 2;
        public const int UserNotFound = 12;
        public const int AccountTemporaryBlocked = 17;
        public const int InvalidPassword = 13;
    }
}
