/*
 * Helpers for password and byte data: hex text, SecureString copies, and reading a zero-terminated
 * UTF-16 string from an unmanaged address.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using Common.Logging;

namespace Dalnerix.SSO.Client.Utils
{
    internal static class StringUtils
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(StringUtils));

        /// <summary>
        /// Lowercase hex; for example {0x0A, 0xFF} becomes "0aff".
        /// </summary>
        public static string ByteArrayToString(byte[] buffer)
        {
            // Each byte is written as two digits, so the text is twice the buffer length.
            return buffer.Select(b => string.Format("{0:x2}", b)).Aggregate(new StringBuilder(), (builder, current) => builder.Append(current)).ToString();
        }

        /// <summary>
        /// Copies each character in order; an empty array yields an empty SecureString.
        /// </summary>
        public static SecureString CreateSecureString(char[] buffer)
        {
            SecureString result = new SecureString();

            foreach (char c in buffer)
            {
                result.AppendChar(c);
            }

            return result;
        }

        /// <summary>
        /// Reads two bytes at a time and stops at the first pair where both bytes are zero, which
        /// is not included, then decodes as little-endian UTF-16. Example: 61 00 62 00 00 00 reads
        /// 4 bytes and gives "ab".
        /// </summary>
        public static char[] ReadCharArray(int memoryPtr)
        {
            _log.DebugFormat("ReadCharArray {0}", memoryPtr);

            IntPtr ptr = new IntPtr(memoryPtr);
            List<byte> buffer = new List<byte>();

            int i = 0;
            while (true)
            {
                byte b1 = Marshal.ReadByte(ptr, i);
                byte b2 = Marshal.ReadByte(ptr, i + 1);

                if (b1 == 0  && b2 == 0)
                {
                    break;
                }

                buffer.Add(b1);
                buffer.Add(b2);

                i += 2;
            }

            _log.DebugFormat("Read {0} bytes.", buffer.Count);

            return Encoding.Unicode.GetChars(buffer.ToArray());
        }
    }
}
