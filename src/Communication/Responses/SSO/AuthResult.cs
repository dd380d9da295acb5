/*
 * Pairs an autologon token string with session parameters and exposes them to COM through
 * IAuthResult. Values are set through the internal constructor or the internal setters.
 */
using System.Runtime.InteropServices;
using Newtonsoft.Json;
using System;
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Responses.SSO
{
    [Guid("E2F6EB72-0739-45A6-AC17-A50DA4AC0E17")]
    [ComVisible(true)]
    [Obfuscation(Exclude = true)]
    internal class AuthResult : IAuthResult
    {
        public ISSOSessionParameters SessionParameters { get; internal set; }
        public string AutologonToken { get; internal set; }

        AuthResult()
        {
        }

        internal AuthResult(String autologonToken, ISSOSessionParameters sessionParameters)
        {
            AutologonToken = autologonToken;
            SessionParameters = sessionParameters;
        }

        public override string ToString()
        {
            // Serializes to compact JSON. Json.NET writes both public properties, AutologonToken
            // and SessionParameters.
            return JsonConvert.SerializeObject(this, Formatting.None);
        }
    }
}
