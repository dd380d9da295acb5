/*
 * Holds a single Rid string from CSM.
 */
using System;
using System.Web;
using System.Reflection;

namespace Dalnerix.SSO.Client.Communication.Responses.CSM
{
    [Obfuscation(Exclude = true)]
    public class CSMRid
    {
        public String Rid { get; set; }
    }
}
