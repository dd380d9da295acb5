/*
 * Packs and unpacks autologon tokens. A packed value is the Base64 of a two-byte version followed
 * by the token JSON, encrypted with the certificates from the CertDescription collection. Each
 * call builds an X509CertificateKeeper from that collection and disposes it when the call is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Dalnerix.SSO.Client.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    internal class AutoLogonTokenFactory
    {
        private readonly IEnumerable<CertDescription> _collection;
		
        public AutoLogonTokenFactory(IEnumerable<CertDescription> collection)
        {
            _collection = collection;
        }

        public AutoLogonToken CreateAutoLogonToken(String packedValue)
        {
            using (var certKeeper = new X509CertificateKeeper(_collection))
            {
                var bytes = Convert.FromBase64String(packedValue);
                // The first two bytes hold the version and the rest is ciphertext. For example, a
                // packed value starting with the bytes 01 00 reads as version 1 on a little-endian
                // machine.
                var version = BitConverter.ToUInt16(bytes, 0);
                var decrypted = CryptoUtils.Decrypt(bytes.Skip(2).ToArray(), certKeeper.CertCollection);
                var token = JsonConvert.DeserializeObject<AutoLogonToken>(Encoding.UTF8.GetString(decrypted));
                // The version and packed value come from the outer frame rather than the JSON,
                // because those properties are excluded from the JSON.
                return new AutoLogonToken(version, token.Alt, token.Credentials, token.Salt, packedValue);
            }
        }

        public AutoLogonToken CreateAutoLogonToken(String alt, string credentials, string salt)
        {
            using (var certKeeper = new X509CertificateKeeper(_collection))
            {
                var json = JsonConvert.SerializeObject(new AutoLogonToken(1, alt, credentials, salt));
                var encryptedJson = CryptoUtils.Encrypt(Encoding.UTF8.GetBytes(json), certKeeper.CertCollection);

                // Prepends version 1 as two bytes before the ciphertext, which is the frame the
                // unpacking overload reads back.
                encryptedJson = BitConverter.GetBytes((ushort)1).Concat(encryptedJson).ToArray();
                return new AutoLogonToken(1, alt, credentials, salt, Convert.ToBase64String(encryptedJson));
            }
        }

        public AutoLogonToken CreateAutoLogonToken(char[] userPassword, string userLogin, string alt)
        {
            // Makes a new 20-byte salt. The same bytes are stored Base64-encoded in the token, so
            // Verify can recompute the credentials from them.
            var salt = CryptoUtils.GenerateSalt(20);
            var encodedSalt = Convert.ToBase64String(salt);
            var encodedCreds = Convert.ToBase64String(CryptoUtils.GenerateCredentials(userLogin.ToCharArray(), userPassword, salt));

            return CreateAutoLogonToken(alt, encodedCreds, encodedSalt);
        }
    }
}
