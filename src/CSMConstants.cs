namespace Dalnerix.SSO.Client
{
    /// <summary>
    /// Avatar sizes in px that the CSM service serves.
    /// </summary>
    internal static class CSMConstants
    {
        public static readonly int[] AvatarSizes = { 32, 64 };
    }
}
