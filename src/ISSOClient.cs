/*
 * COM-visible entry point of the SSO client. It sets up tracing, language and application
 * certificates, then authenticates with a password or an autologon token, and afterwards acts on
 * the resulting session by killing it, building a redirection URL, creating a fork token or
 * attaching a rid. Several operations come in pairs: one uses the IAuthResult or
 * ISSOSessionParameters interfaces, and the other takes or returns JSON strings. Variants ending
 * in Ex take an extra initValue string. A last error code and message are exposed through two
 * getters.
 */
using Dalnerix.SSO.Client.Communication.Responses.SSO;
using System.Runtime.InteropServices;

namespace Dalnerix.SSO.Client
{
    [ComVisible(true)]
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E13")]
    public interface ISSOClient
    {
        void InitTrace(
            string configFile);

        void SetLanguage(string lang);

        /// <summary>
        /// The certificate arrives as bytes, with its password as a char array rather than a
        /// string.
        /// </summary>
        void AddRawAppCertificate(
            byte[] certFile,
            char[] password);

        /// <summary>
        /// Memory variant: the certificate and password are given as int addresses, so they fit
        /// 32-bit pointers. Only the certificate gets a length.
        /// </summary>
        void AddRawAppCertificateMem(
            int certFilePtr,
            int certLength,
            int passwordPtr);


        void AddAppCertificate(
            string filePath,
            char[] password);

        string InitAuthentication();

        IAuthResult Authenticate(
            string username,
            char[] password);

        string AuthenticateJSON(
            string username,
            char[] password);


        /// <summary>
        /// The password is given as an int address with no length, instead of as a char array.
        /// </summary>
        string AuthenticateJSONMem(
            string username,
            int passwordPtr);


        IAuthResult AuthenticateEx(
            string initValue,
            string username,
            char[] password);

        string AuthenticateExJSON(
            string initValue,
            string username,
            char[] password);

        string PreAuthenticateFromTokenEx(
            string initValue,
            string username,
            string autoLogonToken);

        string PreAuthenticateFromToken(
            string username,
            string autoLogonToken);

        string AuthenticateFromTokenExJSON(
            string initValue,
            string oldAutologonToken,
            string autoLoginToken);

        IAuthResult AuthenticateFromTokenEx(
            string initValue,
            string oldAutoLogonToken,
            string autoLoginToken);

        string AuthenticateFromTokenJSON(
            string oldAutologonToken,
            string autoLoginToken);

        IAuthResult AuthenticateFromToken(
            string oldAutoLogonToken,
            string autoLoginToken);

        /// <summary>
        /// Returns only a bool, not an IAuthResult, and takes an autologon token alongside the
        /// credentials.
        /// </summary>
        bool AuthenticateLocally(
            string username,
            char[] password,
            string autoLogonToken);

        void KillSession(
           ISSOSessionParameters sessionParameters);

        /// <summary>
        /// Takes the session parameters packed as a JSON string instead of an ISSOSessionParameters
        /// object.
        /// </summary>
        void KillSessionJSON(
           string packedSessionParameters);

        string GetVersion();

        string GetRedirectionUrl(
            ISSOSessionParameters sessionParameters,
            string redirectUrl);

        string GetRedirectionUrlJSON(
            string packedSessionParameters,
            string redirectUrl);

        string GetRedirectionUrlEx(
            string initValue,
            ISSOSessionParameters sessionParameters,
            string redirectUrl);

        string CreateForkToken(
            ISSOSessionParameters sessionParameters,
            string applicationTag);

        /// <summary>
        /// Returns an ISSOSessionParameters value for the given session and rid.
        /// </summary>
        ISSOSessionParameters AttachRidToSession(
            ISSOSessionParameters sessionParameters,
            string rid);

        int GetLastErrorCode();
        string GetLastErrorMessage();
    }
}
