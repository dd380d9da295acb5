/*
 * Builds COM HRESULT values: severity in bit 31, interface facility (4) from bit 16 up, and the
 * code in the low bits.
 */
namespace Dalnerix.SSO.Client.Utils
{
    internal static class COMUtils
    {
        public static uint SeverityOK = 0x00;
        public static uint SeverityError = 0x01;
        public static uint FacilityItf = 0x04;

        /// <summary>
        /// Example: MakeHR(SeverityError, 0x200) gives 0x80000000 | 0x00040000 | 0x200 =
        /// 0x80040200. Code must fit in 16 bits, or higher bits spill into the facility field.
        /// </summary>
        public static uint MakeHR(uint sev, uint code)
        {
            return (sev << 31) | (FacilityItf << 16) | code;
        }
    }
}
