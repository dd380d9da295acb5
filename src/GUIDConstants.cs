/*
 * COM GUID strings for the public interfaces and classes. The values for Avatar, Profile,
 * AuthResult and SSOSessionParameters are also written as literals in those classes' Guid
 * attributes. Changing a value here alone therefore leaves the COM identity of those four classes
 * unchanged.
 */
namespace Dalnerix.SSO.Client
{
    internal static class GUIDConstants
    {
        public const string ISSOClientGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E13";
        public const string SSOClientGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E14";
        public const string AuthResponseGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E17";
        public const string IAuthResponseGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E18";
        public const string SSOSessionParametersGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E19";
        public const string ISSOSessionParametersGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E20";
        
        public const string ICSMClientGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E21";
        public const string CSMClientGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E22";
        public const string IAvatarGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E23";
        public const string AvatarGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E24";
        public const string IProfileGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E25";
        public const string ProfileGuidStr = "E2F6EB72-0739-45A6-AC17-A50DA4AC0E26";
    }
}
