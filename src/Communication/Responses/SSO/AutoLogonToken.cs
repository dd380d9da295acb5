/*
 * Autologon token. Alt, Credentials and Salt form the JSON that is encrypted inside the packed
 * value, while Version and PackedValue are kept outside that JSON. AutoLogonTokenFactory builds
 * tokens with a version and a packed value. ToString returns the packed form, and Verify checks a
 * login and password against the stored credentials.
 */
using System;
using System.Reflection;
using Dalnerix.SSO.Client.Exceptions.SSO;
using Dalnerix.SSO.Client.Utils;
using Newtonsoft.Json;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    [Obfuscation(Exclude = true)]
    public class AutoLogonToken
    {
        [JsonIgnore]
        public UInt16 Version { get; private set; }
        
        [JsonProperty]
        public String Alt { get; private set; }
        
        [JsonProperty]
        public String Credentials { get; private set; }
        
        [JsonProperty]
        public String Salt { get; private set; }
        
        [JsonIgnore]
        public String PackedValue { get; private set ; }

        public AutoLogonToken() {}

        public AutoLogonToken(UInt16 version, String alt, String credentials, String salt)
        {
            Version = version;
            Alt = alt;
            Credentials = credentials;
            Salt = salt;
        }

        public AutoLogonToken(UInt16 version, String alt, String credentials, String salt, String packedValue) : this(version, alt, credentials, salt)
        {
            PackedValue = packedValue;
        }
        
        public override String ToString()
        {
            return PackedValue;
        }

        /// <summary>
        /// Verify recomputes the credentials from the username, the password and the decoded Salt,
        /// then compares their Base64 with Credentials. Only version 1 is accepted. A token made by
        /// the parameterless constructor has version 0 and throws.
        /// </summary>
        public Boolean Verify(String username, char[] password)
        {
            if (Version != 1)
              throw new SSOUnexpectedErrorException("Unknown ALT version.");

            var credentials = CryptoUtils.GenerateCredentials(username.ToCharArray(), password, Convert.FromBase64String(Salt));
            return Convert.ToBase64String(credentials) == Credentials;
        }
    }
}
