using System;
using System.Net;
using System.Net.Sockets;

namespace VcLicenseServerData
{
    /// <summary>
    /// IP addresses as numbers for range tests: an IPv4 address is one ulong, an IPv6 address two
    /// (high half first).
    /// </summary>
    public static class AddressHelper
    {
        public enum ParseResult
        {
            /// <summary>Every AddressType from this value on is a valid address.</summary>
            Valid = AddressType.IPv4
        }

        /// <summary>Null when the text is empty or no IP address.</summary>
        public static ulong[] ParseAddress(string address)
        {
            ParseAddress(address, out ulong[] number);
            return number;
        }

        public static AddressType ParseAddress(string address, out ulong[] number)
        {
            number = null;
            if (string.IsNullOrWhiteSpace(address))
            {
                return AddressType.Empty;
            }
            address = address.Trim();
            // IPAddress also takes short IPv4 forms such as "10.1" or "167772161"; only dotted quads count here.
            if (!IPAddress.TryParse(address, out IPAddress ip) ||
                (ip.AddressFamily == AddressFamily.InterNetwork && address.Split('.').Length != 4))
            {
                return AddressType.Unrecognized;
            }
            byte[] bytes = ip.GetAddressBytes();
            number = new ulong[(bytes.Length + 7) / 8];
            for (int i = 0; i < bytes.Length; i++)
            {
                number[i / 8] = number[i / 8] << 8 | bytes[i];
            }
            return ip.AddressFamily == AddressFamily.InterNetwork ? AddressType.IPv4 : AddressType.IPv6;
        }

        /// <summary>False when any of the three is missing or the kinds differ.</summary>
        public static bool IsInsideAddressRange(ulong[] address, ulong[] first, ulong[] last)
        {
            if (address == null || first == null || last == null ||
                address.Length != first.Length || address.Length != last.Length)
            {
                return false;
            }
            return Compare(first, address) <= 0 && Compare(address, last) <= 0;
        }

        /// <summary>
        /// About how many addresses the range holds, both ends included; negative when first is
        /// above last.
        /// </summary>
        public static double EstimateAddressCount(ulong[] first, ulong[] last)
        {
            if (Compare(first, last) > 0)
            {
                return -EstimateAddressCount(last, first);
            }
            // Subtracts part by part from the low end, with a borrow, so that the low parts stay
            // exact; the high parts of nearby IPv6 addresses would round to one value as doubles.
            double count = 1;
            double scale = 1;
            ulong borrow = 0;
            for (int i = first.Length - 1; i >= 0; i--)
            {
                ulong part = last[i] - first[i] - borrow;
                borrow = last[i] < first[i] || (last[i] == first[i] && borrow == 1) ? 1UL : 0UL;
                count += part * scale;
                scale *= Math.Pow(2, 64);
            }
            return count;
        }

        private static int Compare(ulong[] a, ulong[] b)
        {
            for (int i = 0; i < a.Length; i++)
            {
                if (a[i] != b[i])
                {
                    return a[i] < b[i] ? -1 : 1;
                }
            }
            return 0;
        }
    }
}
