/*
 * Converts between MAC address text and a 64-bit integer. The integer form is used to build the
 * control service address for a camera's grabber process.
 */
using System;
using System.Text;
using System.ServiceModel;

namespace qualelia.Capture.GigE
{
    public class MacAddressHelper
    {
        /// <summary>
        /// Strips '-' and ':' and parses the rest as hex, so "00-11-22-33-44-55" gives
        /// 0x1122334455. Text that cannot be parsed gives 0. A null argument throws.
        /// </summary>
        public static long MACStringToInt64(string inMacAddress)
        {
            string string_mac = inMacAddress.Replace("-", "");
            string_mac = string_mac.Replace(":", "");
            long Result = 0;
            long.TryParse(string_mac, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out Result);
            return Result; 
        } 

        public static string Int64ToMACString(long macAsInt)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            long mask = 0xFF0000000000;
            // Walks a byte mask from bits 47..40 down to 7..0, using shifts 40, 32, 24, 16, 8 and
            // 0, for six bytes. A colon is added after each byte except the last, so 0x1122334455
            // gives "00:11:22:33:44:55".
            for (int i = 6, shift = 32+8; shift > -8; shift -= 8)
            {
                long x = (mask & macAsInt)>>shift;
                sb.Append(x.ToString("X2"));
                mask = mask >> 8;
                if (i != 1)
                    sb.Append(":");
                --i;
            }

            return sb.ToString();
        }
    }
}
