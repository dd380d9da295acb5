/*
 * Relative endpoint paths for SSO server calls. GetRid is the only path under secured/, and
 * AttachRid is the only one ending with a slash.
 */
namespace Dalnerix.SSO.Client
{
    internal static class SSOPaths
    {
        public const string GetRid = "secured/get-rid";
        public const string AttachRid = "authenticate/attach-rid/";
        public const string PreLoginAlt = "pre-login-alt";
        public const string ForkTgt = "fork-tgt";
        public const string LoginAlt = "login-alt";
        public const string GotoWWW = "get-gtw";
        public const string Logout = "logout";
        public const string Login = "login";
    }
}
