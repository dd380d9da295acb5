// Stand-in for System.DirectoryServices.AccountManagement, which Mono does not ship. It holds
// only the members that WindowsPrincipalHelper calls. A machine under Mono has no Windows
// security groups, so no group is ever found by its identity.
using System.Collections.Generic;
using System.Security.Principal;

namespace System.DirectoryServices.AccountManagement
{
    public enum ContextType
    {
        Machine
    }

    public class PrincipalContext
    {
        public PrincipalContext(ContextType contextType)
        {
        }
    }

    public abstract class Principal
    {
        public SecurityIdentifier Sid { get; protected set; }
    }

    public class PrincipalCollection : List<Principal>
    {
    }

    public class GroupPrincipal : Principal
    {
        public PrincipalCollection Members { get; private set; }

        /// <summary>
        /// Returns null, as the real method does for an identity it cannot find: this machine has
        /// no local Windows groups.
        /// </summary>
        public static GroupPrincipal FindByIdentity(PrincipalContext context, string identityValue)
        {
            return null;
        }
    }
}
