/*
 * Cryptographic helpers: random salts, a SHA-512 credential hash, and layered hybrid encryption
 * under certificates' RSA keys. Encrypt wraps the data once per certificate in collection order,
 * and Decrypt unwraps in reverse order, so both need the same collection in the same order. With
 * an empty collection, both return the input unchanged.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Principal;
using System.Text;

namespace Dalnerix.SSO.Client.Utils
{
    internal static class CryptoUtils
    {
        /// <summary>
        /// Fills the buffer from the cryptographic random generator; the default length is 20
        /// bytes.
        /// </summary>
        public static byte[] GenerateSalt(int length = 20)
        {
            byte[] result = new byte[length];

            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(result);
            }

            return result;
        }

        /// <summary>
        /// Result is SHA-512(salt || UTF-8 password || UTF-8 login), 64 bytes. Changing the feed
        /// order changes every stored credential.
        /// </summary>
        public static byte[] GenerateCredentials(char[] userLogin, char[] userPassword, byte[] rawSalt)
        {
            byte[] login = Encoding.UTF8.GetBytes(userLogin);
            byte[] password = Encoding.UTF8.GetBytes(userPassword);

            HashAlgorithm hashAlg = SHA512.Create();
            hashAlg.TransformBlock(rawSalt, 0, rawSalt.Length, rawSalt, 0);
            hashAlg.TransformBlock(password, 0, password.Length, password, 0);
            hashAlg.TransformFinalBlock(login, 0, login.Length);

            return hashAlg.Hash;
        }
        

        /// <summary>
        /// Each layer encrypts the current buffer under a fresh default symmetric key, then wraps
        /// that key with the certificate's RSA key using PKCS#1. The layer is wrapped key || IV ||
        /// ciphertext. Example: a 2048-bit key gives a 256-byte wrapped key, so with a 16-byte IV
        /// one layer adds 272 bytes plus padding.
        /// </summary>
        public static byte[] Encrypt(byte[] input, X509Certificate2Collection collection)
        {
            byte[] bufToEncrypt = input;

            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)enumerator.Current.PrivateKey;

                SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create();

                ICryptoTransform transform = algorithm.CreateEncryptor();
                byte[] encrypted = transform.TransformFinalBlock(bufToEncrypt, 0, bufToEncrypt.Length);

                byte[] rgbKey = new RSAPKCS1KeyExchangeFormatter(rsa).CreateKeyExchange(algorithm.Key);
                byte[] iv = algorithm.IV;

                byte[] result = new byte[rgbKey.Length + iv.Length + encrypted.Length];
                Buffer.BlockCopy(rgbKey, 0, result, 0, rgbKey.Length);
                Buffer.BlockCopy(iv, 0, result, rgbKey.Length, iv.Length);
                Buffer.BlockCopy(encrypted, 0, result, rgbKey.Length + iv.Length, encrypted.Length);

                bufToEncrypt = result;
            }

            return bufToEncrypt;
        }

        /// <summary>
        /// Every certificate needs an RSACryptoServiceProvider private key, or the cast throws.
        /// Each layer's first KeySize/8 bytes are the wrapped key, followed by an IV whose length
        /// matches the default algorithm's IV, with the rest being ciphertext.
        /// </summary>
        public static byte[] Decrypt(byte[] input, X509Certificate2Collection collection)
        {
            byte[] bufToDecrypt = input;

            foreach (X509Certificate2 item in collection.Cast<X509Certificate2>().Reverse())
            {
                RSACryptoServiceProvider rsa = (RSACryptoServiceProvider)item.PrivateKey;
                int keySize = rsa.KeySize / 8;

                byte[] encData = new byte[keySize];
                Buffer.BlockCopy(bufToDecrypt, 0, encData, 0, encData.Length);

                SymmetricAlgorithm algorithm = SymmetricAlgorithm.Create();

                RSAPKCS1KeyExchangeDeformatter deformatter = new RSAPKCS1KeyExchangeDeformatter(rsa);
                byte[] key = deformatter.DecryptKeyExchange(encData);

                byte[] iv = new byte[algorithm.IV.Length];
                Buffer.BlockCopy(bufToDecrypt, encData.Length, iv, 0, iv.Length);

                ICryptoTransform transform = algorithm.CreateDecryptor(key, iv);
                bufToDecrypt = transform.TransformFinalBlock(
                    bufToDecrypt,
                    encData.Length + iv.Length,
                    bufToDecrypt.Length - (encData.Length + iv.Length));
            }

            return bufToDecrypt;
        }

    }
}
