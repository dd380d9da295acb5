/*
 * P/Invoke declaration for the Win32 LookupAccountName function in advapi32.dll, which resolves an
 * account name to its SID, domain name and account type.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Dalnerix.SSO.Client.Utils
{
    internal static class NativeMethods
    {
        /// <summary>
        /// SetLastError = true lets callers read the Win32 error through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "LookupAccountName", SetLastError = true)]
        public static extern int LookupAccountName(
            string serverName,
            string accountName,
            System.IntPtr sid,
            ref int sidSize,
            StringBuilder domainName,
            ref int domainNameSize,
            ref int sidUse);
    }
}
