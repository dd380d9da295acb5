namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// Paths of the CSM calls that CSMRequestsFactory builds, relative to the CSM base address.
    /// </summary>
    internal static class CSMPaths
    {
        public const string Rid = "/authenticate/rid";
        public const string Profile = "/profile/";
        public const string Avatar = "/avatar/";
        /// <summary>
        /// The placeholder names must match the AddUrlSegment keys "ssoHash" and "size".
        /// </summary>
        public const string GetAvatar = "/avatar/{ssoHash}/{size}/";
    }
}
