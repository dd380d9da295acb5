/*
 * Loads each CertDescription into an X509Certificate2Collection and rejects certificates that
 * repeat a serial number or thumbprint. CryptographicException from a wrong password or bad data
 * becomes CertificateConfigurationException. Dispose resets each loaded certificate, so
 * CertCollection is meant for use only inside a using block.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Dalnerix.SSO.Client.Properties;
using Common.Logging;

namespace Dalnerix.SSO.Client.Utils
{
    ///
    /// X509CertificateCollection::Dispose is required ( after change of the cert collection ). 
    ///
    internal class X509CertificateKeeper : IDisposable
    {
        /// <summary>
        /// Uses the SSOClient logger name, so these errors appear with the client's log entries.
        /// </summary>
        private static readonly ILog _clientLog = LogManager.GetLogger(typeof(SSOClient));

        public X509Certificate2Collection CertCollection { get; private set; }

        public X509CertificateKeeper(System.Collections.Generic.IEnumerable<CertDescription> rawCerts)
        {
            X509Certificate2Collection col = new X509Certificate2Collection();

            try
            {
                foreach(CertDescription rawCert in rawCerts)
                {
                    // MachineKeySet places the private key in the local computer key store instead
                    // of the current user's.
                    X509Certificate2 newCert = new X509Certificate2(
                        rawCert.CertContent,
                        rawCert.Password,
                        X509KeyStorageFlags.MachineKeySet
                        );

                    // Compares only against certificates loaded earlier in this same call, so the
                    // later of two matching entries is the one rejected.
                    if (col.Cast<X509Certificate2>().Any(f => f.SerialNumber == newCert.SerialNumber || f.Thumbprint == newCert.Thumbprint))
                    {
                        // This is not a CryptographicException, so it passes through the catch
                        // below unchanged.
                        throw new CertificateConfigurationException(Resource.CertificateAlreadyAddedExceptionMessage);
                    }

                    col.Add(newCert);
                }

                CertCollection = col;
            }
            catch (System.Security.Cryptography.CryptographicException e)
            {
                _clientLog.Error(e);

                throw new CertificateConfigurationException(Resource.CertificatePasswordException);
            }
        }

        /// <summary>
        /// Reset releases each certificate's resources; with an empty list there is nothing to
        /// reset.
        /// </summary>
        public void Dispose()
        {
            var enumerator = CertCollection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                enumerator.Current.Reset();
            }
        }
    }
}
