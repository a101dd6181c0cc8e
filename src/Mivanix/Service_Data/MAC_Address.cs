using System;
using System.Globalization;

namespace Mivanix.Service_Data
{
    /// <summary>
    /// A 48-bit MAC address. Int64 is the key of EBSDiscovery.DiscoveredList; a default address is 0.
    /// </summary>
    public class MAC_Address
    {
        public UInt64 Int64 { get; private set; }

        public MAC_Address() { }

        /// <summary>
        /// Reads "00:12:34:00:01:F4", "00-12-34-00-01-F4" or "0012340001F4".
        /// </summary>
        public MAC_Address(string mac)
        {
            Int64 = UInt64.Parse(mac.Replace(":", "").Replace("-", ""), NumberStyles.HexNumber);
        }

        /// <summary>
        /// The 48-bit address as 12 hex digits, e.g. "0012340001F4".
        /// </summary>
        public string ToHex48String()
        {
            return Int64.ToString("X12");
        }

        /// <summary>
        /// The address in hex without leading zeros, e.g. "12340001F4".
        /// </summary>
        public override string ToString()
        {
            return Int64.ToString("X");
        }
    }
}
