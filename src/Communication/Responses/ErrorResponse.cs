/*
 * Shape of an error body. Both response validators deserialize into ErrorResponse, treat a
 * non-null Error as a failure and switch on its Code.
 */
using System;
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Responses
{
    [Obfuscation(Exclude = true)]
    public class ErrorResponse
    {
        public Error Error { get; set; }
    }

    [Obfuscation(Exclude = true)]
    public class Error
    {
        public int Code { get; set; }

        public string Message { get; set; }
        
        public String Uuid { get; set; }
    }
}
