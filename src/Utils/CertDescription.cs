/*
 * Holds a PFX certificate's raw bytes and its password as a SecureString until
 * X509CertificateKeeper loads them.
 */
using System.Security;

namespace Dalnerix.SSO.Client.Utils
{
    internal class CertDescription
    {
        public byte[] CertContent { get; private set; }
        public SecureString Password { get; private set; }

        public CertDescription(byte[] certContent, SecureString password)
        {
            CertContent = certContent;
            Password = password;
        }
    }
}
