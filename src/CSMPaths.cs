namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// These paths repeat the literals in CSMRequestsFactory; change both together.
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
