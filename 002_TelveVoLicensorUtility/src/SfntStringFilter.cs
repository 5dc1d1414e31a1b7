using System;
using System.Collections.Generic;

using System.Text;

namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Percent-style escaping: safe bytes stay as they are, space becomes '+', '%' becomes "%%",
    /// and other bytes become "%XX" in upper-case hex. "A B%" encodes as "A+B%%".
    /// </summary>
    public class SfntStringFilter : BinaryStringEncoding
    {
        /// <summary>
        /// '+', '%', '=', ',' and space must stay out of this set. They are the escape markers and
        /// the separators of string maps.
        /// </summary>
        private static readonly CharMap SafeChars = new CharMap(
            "()*-./0123456789:;<>@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_" +
            "abcdefghijklmnopqrstuvwxyz{|}~");

        private static readonly CharMap HexChars = new CharMap(
            "0123456789ABCDEF");

        /// <summary>
        /// Converts the raw SFNT string bytes into a displayable, printable and safe string.
        /// </summary>
        /// <remarks>
        /// The SFNT string properly handles unicode, and the filtering handles categorizing
        /// other bytes casually interpreting them for display.
        /// </remarks>
        /// <param name="data">SFNT bytes as string</param>
        /// <returns>Encoded escaped string</returns>
        public override string Encode(byte[] data)
        {
            StringBuilder output = new StringBuilder();

            foreach (byte b in data)
            {
                // Each byte is read as a code point from 0 to 255. Bytes 0x80 and above are never
                // in the safe set, so they are always escaped.
                char c = (char)b;
                if (SafeChars.Decode(c) > -1)
                {
                    output.Append(c);
                }
                else
                {
                    if (c == ' ')
                    {
                        output.Append('+');
                    }
                    else if(c == '%')
                    {
                        output.Append("%%");
                    }
                    else
                    {
                        output.AppendFormat("%{0:X2}", b);
                    }
                }
            }
            string str = output.ToString();
            // Avoid words that Windows Installer has trouble handling.
            if (str == "Ni") { return "%4Ei"; }
            if (str == "NiL") { return "%4EiL"; }
            return str;
        }

        /// <summary>
        /// Decodes the escaped string into an array of bytes of SFNT code.
        /// </summary>
        /// <param name="data">Escaped string</param>
        /// <returns>Decoded SFNT bytes as string</returns>
        public override byte[] Decode(string data)
        {
            List<byte> bytes = new List<byte>();
            // State: 0 is normal text, 1 follows '%', 2 follows the first hex digit.
            int percent = 0;
            int c = 0;

            foreach (char x in data)
            {
                if (percent == 0)
                {
                    if (x == '+')
                    {
                        bytes.Add((byte) ' ');
                    }
                    else if (x == '%')
                    {
                        percent = 1;
                        c = 0;
                    }
                    else if (SafeChars.Decode(x) > -1
                            || x == '=' || x == ',')
                    {
                        bytes.Add((byte)x);
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (percent == 1)
                {
                    if (x == '%')
                    {
                        bytes.Add((byte)'%');
                        percent = 0;
                    }
                    else
                    {
                        // Hex digits may be in either case.
                        char c1 = Char.ToUpperInvariant(x);
                        int v = HexChars.Decode(c1);
                        if (v < 0)
                        {
                            return null;
                        }
                        c = (v << 4);
                        percent = 2;
                    }
                }
                else
                {
                    char c1 = Char.ToUpperInvariant(x);
                    int v = HexChars.Decode(c1);
                    if (v < 0)
                    {
                        return null;
                    }
                    c |= v;
                    bytes.Add((byte)c);
                    percent = 0;
                }
            }
            // Input that ends inside an escape drops the partial escape without error.
            return bytes.ToArray();
        }

        /// <summary>
        /// Decodes the escaped and comma separated string of
        /// variable=escaped_string pairs.
        /// </summary>
        /// <param name="data">Escaped and comma separated string</param>
        /// <returns>Map class containing variable string pairs</returns>
        public Dictionary<string, string> DecodeStringMap(string data)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            // Pairs split on ',' and on the first '='. A pair without '=' gets an empty value, an
            // invalid escape gives null, and a repeated key keeps the last value. "a=x+y,b" gives
            // a = "x y" and b = "".
            string[] pairs = data.Split(new char[] { ',' });
            foreach (string pair in pairs)
            {
                string[] kv = pair.Split(new char[] { '=' }, 2);
                string key = kv[0].Trim();
                string value = ""; 
                if (kv.Length == 2)
                {
                    value = DecodeString(kv[1].Trim());
                }
                map[key] = value;
            }
            return map;
        }

        /// <summary>
        /// Encodes comma separated pairs of escaped variable=string pairs.
        /// </summary>
        /// <param name="data">Map class containing variable=string pairs</param>
        /// <returns>Escaped and comma separated variable string</returns>
        public string EncodeStringMap(Dictionary<string, string> data)
        {
            StringBuilder b = new StringBuilder();
            foreach (KeyValuePair<string, string> f in data)
            {
                // Each pair gets a leading comma, and the first is removed at the end. An empty
                // value is written as a bare key, which DecodeStringMap reads back as "".
                b.Append(',');
                b.Append(f.Key); // Keep it safe.
                if (f.Value.Length > 0)
                {
                    b.Append('=');
                    b.Append(EncodeString(f.Value));
                }
            }
            if (b.Length > 0)
            {
                b.Remove(0, 1);
            }
            return b.ToString();
        }
        /// <summary>
        /// Examines SFNT filtered string, whether it has any characters that
        /// would be filtered in some way in the parsing process.
        /// </summary>
        /// <param name="str">SFNT filtered string</param>
        /// <returns>True if the string can be sent as such</returns>
        public bool IsStringSafe(string str)
        {
            foreach (char c in str)
            {
                // True only when Encode would leave every character as it is.
                if (SafeChars.Decode(c) < 0)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Does nothing.
        /// </summary>
        public SfntStringFilter()
        {
        }
    }
}
