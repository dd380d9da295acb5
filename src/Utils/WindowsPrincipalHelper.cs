using System;
using System.Linq;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using Common.Logging;

namespace Dalnerix.SSO.Client.Utils
{
    /// <summary>
    /// Resolves the machine SID once per process; every later read of MachineSid returns that same
    /// cached string.
    /// </summary>
    internal static class WindowsPrincipalHelper
    {
        private static readonly string _machineSid;
        private static readonly ILog _helperLog;

        /// <summary>
        /// The logger is assigned first because RetrieveMachineSid logs through it while the
        /// static constructor is still running.
        /// </summary>
        static WindowsPrincipalHelper()
        {
            _helperLog = LogManager.GetLogger(typeof(WindowsPrincipalHelper));
            _machineSid = RetrieveMachineSid();
        }

        /// <summary>
        /// Gets the SecurityIdentifier of the local machine
        /// </summary>
        public static string MachineSid
        {
            get
            {
                return _machineSid;
            }
        }

        /// <summary>
        /// Obtains the machine SID, trying several methods in turn
        /// </summary>
        private static string RetrieveMachineSid()
        {
            // Starts empty so each fallback below can test whether an earlier step produced a SID;
            // if all three fail, the result stays empty.
            string machineSid = string.Empty;

            try
            {
                string strDomainName;
                int accountType;

                // Passing the machine name as the account name returns the SID of the machine
                // account itself.
                LookupAccountName(Environment.MachineName, Environment.MachineName, out machineSid, out strDomainName, out accountType);
                _helperLog.DebugFormat("LookupAccountName( {0}, {1} ) MachineSid = {2}",
                        Environment.MachineName, Environment.MachineName, machineSid);
            }
            catch (Exception ex)
            {
                _helperLog.Error("Cannot get the Machine Identifier using LookupAccountName", ex);
            }

            // Second attempt: find the member of the local Administrators group whose SID ends in
            // -500, then keep only its domain part.
            if (string.IsNullOrEmpty(machineSid))
            {
                // Look for the built-in Administrator (RID 500) among the members of the local Administrators group
                try
                {
                    SecurityIdentifier localGroupSID = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
                    GroupPrincipal groupPrincipal = GroupPrincipal.FindByIdentity(new PrincipalContext(ContextType.Machine), localGroupSID.Value);

                    PrincipalCollection members = groupPrincipal.Members;
                    // First throws when no member matches, which sends control to the catch and
                    // leaves the value empty.
                    machineSid = members.First(p => Regex.IsMatch(p.Sid.ToString(), "[a-zA-Z0-9-]-500$", RegexOptions.IgnoreCase)).Sid.AccountDomainSid.ToString();
                }
                catch (Exception ex)
                {
                    _helperLog.Error("Cannot get the Machine Identifier using LookupAccountName", ex);
                }
            }

            // Third attempt, reached only when both earlier ones left the value empty; it also
            // depends on the built-in account still being named Administrator.
            if (machineSid.Length < 1)
            {
                // Translate the local Administrator account name to its SID
                string localAdminAccount = Environment.MachineName + @"\Administrator";
                try
                {
                    // AccountDomainSid drops the final RID, so S-1-5-21-1-2-3-500 becomes
                    // S-1-5-21-1-2-3.
                    machineSid = GetAccountSid(localAdminAccount).AccountDomainSid.ToString();
                    _helperLog.DebugFormat("GetAccountSid( {0} ) MachineSid = {1}", localAdminAccount, machineSid);
                }
                catch (Exception ex)
                {
                    _helperLog.Error("Can not get the Machine Identifier using 'Administrator Sid'", ex);
                }
            }

            return machineSid;
        }

        /// <summary>
        /// Retrieves the SecurityIdentifier associated with an account name
        /// </summary>
        /// <param name="localAdminAccount">Administrator Account if local Admin account can get Machine SID by [\\machineName]\Administrator</param>
        /// <returns>SecurityIdentifier associated with an account, e.g. "myDomain\user1"</returns>
        private static SecurityIdentifier GetAccountSid(string localAdminAccount)
        {
            return (SecurityIdentifier)new NTAccount(localAdminAccount).Translate(typeof(SecurityIdentifier));
        }

        /// <summary>
        /// Calls the LookupAccountName Win32 API method to obtain the SID of an account
        /// </summary>
        /// <param name="strServer">Server account that the user wants to validate</param>
        /// <param name="strAccountName">An account name on either the domain server or in the local SAM database</param>
        /// <param name="accountSid">Output var that receive SID on an account, i.e. S-1-5-21-3359371323-1890732337-1304664493-500</param>
        /// <param name="strDomainName">Output var that receive the account domain name</param>
        /// <param name="accountType">Whether account type</param>
        private static void LookupAccountName(string strServer, string strAccountName, out string accountSid, out string strDomainName, out int accountType)
        {
            const int DOMAIN_SIZE = 256;

            accountSid = "";
            strDomainName = "";
            accountType = 0;

            int sidSize = 0;
            int referencedDomainNameSize = DOMAIN_SIZE;

            IntPtr pSID = IntPtr.Zero;
            // The first call passes a null buffer and a zero size so that Windows fails with
            // ERROR_INSUFFICIENT_BUFFER and reports the sizes it needs.
            bool success = NativeMethods.LookupAccountName(strServer, strAccountName, pSID, ref sidSize, null, ref referencedDomainNameSize, ref accountType) != 0;

            if (!success)
            {
                // Reading the last error here relies on the native declaration setting
                // SetLastError; any call in between could overwrite the value.
                int retCode = Marshal.GetLastWin32Error();

                // 122 = The data area passed to a system call is too small
                if (122 == retCode) // ERROR_INSUFFICIENT_BUFFER = 122
                {
                    StringBuilder strReferencedDomainName = new StringBuilder(referencedDomainNameSize);

                    // The SID buffer is allocated using the size written back by the first call.
                    pSID = Marshal.AllocHGlobal(sidSize);
                    success = NativeMethods.LookupAccountName(strServer, strAccountName, pSID, ref sidSize, strReferencedDomainName, ref referencedDomainNameSize, ref accountType) != 0;

                    if (success)
                    {
                        byte[] accountSIDinBytes = new byte[sidSize];
                        strDomainName = strReferencedDomainName.ToString();
                        Marshal.Copy(pSID, accountSIDinBytes, 0, sidSize);
                        SecurityIdentifier sid = new SecurityIdentifier(accountSIDinBytes, 0);
                        accountSid = sid.ToString();
                    }
                }
                else
                {
                    _helperLog.Error(retCode);
                }
            }

            // Runs on every path, including the one where pSID is still IntPtr.Zero; freeing a
            // zero pointer does nothing.
            Marshal.FreeHGlobal(pSID);
        }
    }
}
