/*
 * Codes found in a CSM error body; CSMResponseValidator maps each one to an exception.
 */
namespace Dalnerix.SSO.Client
{
    public static class CSMResponseCodes
    {
        public const int UserNotFound = 3;
        public const int SessionExpired = 15;
        public const int InvalidFormat = 40;
        public const int UnexpectedError = 500;
    }
}
