using System;
using System.Collections.Generic;
using System.Text;

namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Encodes and decodes strings using a custom alphabet from which characters are chosen
    /// such that they are recognizable also when written by hand.
    /// </summary>
    public class K30 : BinaryStringEncoding
    {
        /// <summary>
        /// I24 is XORed into each packed block value before it is split into base-30 digits, and
        /// the same XOR in Decode undoes it. I32 is used by LicenseKey.MakeKey.
        /// </summary>
        internal const int I32 = 0x06A61043;
        internal const int I24 = 0x00F326E5;

        /// <summary>
        /// Combines a block value and its byte count (1 to 3) into one number, so Decode can tell
        /// how many bytes the block held. Values below 0x100 take three slots, values below 0x10000
        /// take two, and larger ones take one. Example: code 0x41 with length 1 gives 65 * 3 + 0 =
        /// 0xC3.
        /// </summary>
        private static bool PackCodePoint(int code, int length, out int point)
        {
            if (code < 0x100)
            {
                if (length < 1 || length > 3)
                {
                    point = 0;
                    // Lengths that cannot hold the value are rejected. Encode never hits this
                    // case, because n bytes always make a value below 256^n.
                    return false;
                }
                point = code * 3 + (length - 1);
            }
            else if (code < 0x10000)
            {
                if (length < 2 || length > 3)
                {
                    point = 0;
                    return false;
                }
                point = 0x300 + (code - 0x100) * 2 + (length - 2);
            }
            else
            {
                if (length != 3)
                {
                    point = 0;
                    return false;
                }
                point = 0x20100 + (code - 0x10000);
            }
            return true;
        }

        /// <summary>
        /// Inverse of PackCodePoint. Example: 0xC3 gives code 65 and length 1.
        /// </summary>
        private static bool UnpackCodePoint(int point, out int code, out int length)
        {
            if (point < 0x300)
            {
                code = point / 3;
                length = point % 3 + 1;
                return true;
            }
            if (point < 0x20100)
            {
                int p = point - 0x300;
                code = p / 2 + 0x100;
                length = p % 2 + 2;
                return true;
            }
            // The largest packed value is 0x10100FF, from three 0xFF bytes, which lies just below
            // this bound.
            if (point < 0x1010100)
            {
                code = point - 0x20100 + 0x10000;
                length = 3;
                return true;
            }
            else
            {
                code = 0;
                length = 0;
                return false;
            }
        }

        /// <summary>
        /// Encodes the data bytes into an alphanumeric string.
        /// </summary>
        /// <param name="data">Data bytes</param>
        /// <returns>Encoded string</returns>
        public override string Encode(byte[] data)
        {
            // Empty input gives an empty string with no checksum character. Null input is not
            // accepted here, unlike Base64.
            if (data.Length == 0)
            {
                return "";
            }

            StringBuilder output = new StringBuilder();
            int inputPtr = 0;
            int d = 0;
            int u = 0;
            int c = 0;
            int checkSum = 0;

            int fullBlocks = data.Length / 3;
            for (int i = 0; i < fullBlocks; i++)
            {
                // Bytes are packed little-endian: the first byte is the low 8 bits.
                d = data[inputPtr++];
                d |= data[inputPtr++] << 8;
                d |= data[inputPtr++] << 16;

                PackCodePoint(d, 3, out u);
                u = u ^ I24;
                // Each block becomes five base-30 digits, least significant first. Each digit also
                // adds digit * P35[j] to the checksum.
                for (int j = 0; j < 5; j++)
                {
                    c = u % 30;
                    output.Append(Map.Encode(c));
                    checkSum += c * P35[j];
                    u /= 30;
                }
                // Every block, including a short last one, is followed by '-'. Three bytes
                // therefore give "DDDDD-C", five digits plus the checksum character.
                output.Append('-');
            }

            int remaining = data.Length - inputPtr;
            if (remaining > 0)
            {
                d = data[inputPtr++];
                if (remaining > 1)
                {
                    d |= data[inputPtr++] << 8;
                }
                PackCodePoint(d, remaining, out u);
                u = u ^ I24;
                for (int j = 0; j < 5; j++)
                {
                    c = u % 30;
                    output.Append(Map.Encode(c));
                    checkSum += c * P35[j];
                    u /= 30;
                }
                output.Append('-');
            }
            // The single trailing checksum character is the weighted digit sum mod 30.
            output.Append(Map.Encode(checkSum % 30));
            return output.ToString();
        }

        /// <summary>
        /// Decodes the alphanumeric encoded string into an array of bytes.
        /// </summary>
        /// <param name="data">Alphanumeric string</param>
        /// <returns>Decoded data bytes, or null for invalid code</returns>
        public override byte[] Decode(string data)
        {
            // Hyphens and other characters outside the alphabet are dropped, and look-alike
            // letters are mapped, before any length check.
            string code = FilterKey(data);
            if (code.Length == 0)
            {
                return new byte[0];
            }

            int blocks = (code.Length - 1) / 5;
            List<byte> outputBytes = new List<byte>(3 * blocks);
            int inputPtr = 0;
            int d = 0;
            int codePoint;
            int sum = 0;

            // A valid code is five characters per block plus one checksum character; any other
            // length is rejected.
            if ((code.Length - 1) % 5 != 0)
            {
                return null;
            }

            for (int i = 0; i < blocks; i++)
            {
                // Digits are read from position 4 down to 0, rebuilding the value most significant
                // first. This mirrors the least-significant-first order of Encode.
                d = Map.Decode(code[inputPtr + 4]);
                if (d < 0)
                {
                    return null;
                }
                codePoint = d;
                codePoint *= 30;
                sum += d * P35[4];
                d = Map.Decode(code[inputPtr + 3]);
                if (d < 0)
                {
                    return null;
                }
                codePoint += d;
                codePoint *= 30;
                sum += d * P35[3];
                d = Map.Decode(code[inputPtr + 2]);
                if (d < 0)
                {
                    return null;
                }
                codePoint += d;
                codePoint *= 30;
                sum += d * P35[2];
                d = Map.Decode(code[inputPtr + 1]);
                if (d < 0)
                {
                    return null;
                }
                codePoint += d;
                codePoint *= 30;
                sum += d * P35[1];
                d = Map.Decode(code[inputPtr]);
                if (d < 0)
                {
                    return null;
                }
                codePoint += d;
                sum += d * P35[0];

                codePoint = codePoint ^ I24;

                int output;
                int length;

                UnpackCodePoint(codePoint, out output, out length);
                // The unpacked length restores a short last block to one or two bytes instead of
                // three.
                outputBytes.Add((byte)(output & 0xFF));
                if (length > 1)
                {
                    outputBytes.Add((byte)((output & 0xFF00) >> 8));
                    if (length > 2)
                    {
                        outputBytes.Add((byte)((output & 0xFF0000) >> 16));
                    }
                }
                inputPtr += 5;
            }

            // The checksum is only compared after all blocks have decoded; a mismatch rejects the
            // whole code.
            if ((sum % 30) != Map.Decode(code[code.Length - 1]))
            {
                return null;
            }
            return outputBytes.ToArray();
        }

        /// <summary>
        /// Filters the key string allowing only valid code characters and replacing alternative characters.
        /// </summary>
        /// <param name="key">Key string to be filtered.</param>
        /// <returns>Filtered key string.</returns>
        public static string FilterKey(string key)
        {
            // The alphabet has no G, I, J, O, S or Z. These are mapped to 6, 1, 1, 0, 5 and 2, and
            // everything else not in the alphabet, spaces and hyphens included, is dropped.
            StringBuilder filtered = new StringBuilder(key.Length);
            string upper = key.ToUpperInvariant();

            for (int i = 0; i < key.Length; i++)
            {
                char c = upper[i];
                if (c == 'I' || c == 'J')
                {
                    filtered.Append('1');
                }
                else if (c == 'O')
                {
                    filtered.Append('0');
                }
                else if (c == 'Z')
                {
                    filtered.Append('2');
                }
                else if (c == 'S')
                {
                    filtered.Append('5');
                }
                else if (c == 'G')
                {
                    filtered.Append('6');
                }
                else if (Map.Decode(c) >= 0)
                {
                    filtered.Append(c);
                }
            }
            return filtered.ToString();
        }

        /// <summary>
        /// Filters an individual character as in <see cref="FilterKey"/>
        /// but without checking whether the character is otherwise allowed.
        /// </summary>
        /// <param name="c">Character to be filtered</param>
        /// <returns>Filtered character</returns>
        public static char FilterChar(char c)
        {
            // Unlike FilterKey, characters outside the alphabet are returned upper-cased, not
            // dropped. Callers must check the result themselves.
            char uc = Char.ToUpperInvariant(c);
            if (uc == 'I' || uc == 'J')
            {
                return '1';
            }
            if (uc == 'O')
            {
                return '0';
            }
            if (uc == 'Z')
            {
                return '2';
            }
            if (uc == 'S')
            {
                return '5';
            }
            if (uc == 'G')
            {
                return '6';
            }
            return uc;
        }

        /// <summary>
        /// Tests the given character if it would pass through the key string filtering of <see cref="FilterKey"/>.
        /// </summary>
        /// <param name="c">Character to test</param>
        /// <returns>True if character is ok</returns>
        public static bool IsRecognizableCodeChar(char c)
        {
            return IsStrictCodeChar(FilterChar(c));
        }

        /// <summary>
        /// Tests the given character if it is a valid code string character.
        /// </summary>
        /// <param name="c">Character to test</param>
        /// <returns>True if character is ok</returns>
        public static bool IsStrictCodeChar(char c)
        {
            return Map.Decode(c) >= 0;
        }

        /// <summary>
        /// Formats the key string in a presentable form.
        /// </summary>
        /// <param name="key">Key string to format</param>
        /// <returns>Modified key string</returns>
        public static string FormatKey(string key)
        {
            if (key.Length == 0)
            {
                return "";
            }
            StringBuilder formatted = new StringBuilder(key.Length);
            int count = 0;
            string upper = key.ToUpperInvariant();
            for (int i = 0; i < key.Length; i++)
            {
                char c = upper[i];
                // Look-alike letters are kept here unconverted. A hyphen goes after every five
                // kept characters, so "abcdefgh" becomes "ABCDE-FGH".
                if (Map.Decode(c) >= 0 ||
                    c == 'I' || c == 'J' ||
                    c == 'O' ||
                    c == 'Z' ||
                    c == 'S' ||
                    c == 'G')
                {
                    if (count > 0 && count % 5 == 0)
                    {
                        formatted.Append('-');
                    }
                    formatted.Append(c);
                    count++;
                }
            }
            return formatted.ToString();
        }

        /// <summary>
        /// Instantiates a K30 encoder/decoder.
        /// </summary>
        public K30()
        {
        }
        /// <summary>
        /// The index of a character in this 30-character alphabet is its digit value.
        /// </summary>
        internal static readonly CharMap Map = new CharMap(
            "0123456789ABCDEFHKLMNPQRTUVWXY");

        /// <summary>
        /// Weights for digit positions 0 to 4 within a block. Encode, Decode and Checksum must use
        /// the same weights, or existing keys stop validating.
        /// </summary>
        internal static readonly int[] P35 = new int[] { 1, 3, 5, 7, 11 };

        /// <summary>
        /// Accumulates the checksum for the K30 encoded key.
        /// </summary>
        public class Checksum
        {
            /// <summary>
            /// Long, so long runs of codes do not overflow the running sum.
            /// </summary>
            private long sum;
            private int index;

            /// <summary>
            /// Initializes the checksum.
            /// </summary>
            public Checksum()
            {
                this.sum = 0;
                this.index = 0;
            }

            /// <summary>
            /// Adds value to checksum.
            /// </summary>
            /// <param name="code">Numerical value of the character in K30 map</param>
            public void AddCode(int code)
            {
                this.sum += code * P35[this.index];
                // Weights cycle every five codes. Feeding a block's digits in order therefore
                // matches the sum Encode builds.
                this.index = (this.index + 1) % 5;
            }

            /// <summary>
            /// Adds character to checksum which must be in K30 map.
            /// </summary>
            /// <param name="c">Character in K30 map</param>
            public void AddChar(char c)
            {
                int val = Map.Decode(c);
                // Characters outside the map, such as '-', are skipped and do not advance the
                // weight index.
                if (val != -1)
                {
                    this.AddCode(val);
                }
            }

            /// <summary>
            /// Reads the checksum character.
            /// </summary>
            public char ChecksumChar
            {
                get
                {
                    return Map.Encode((int)(sum % 30L));
                }
            }

            /// <summary>
            /// Reads the internal checksum sum value.
            /// </summary>
            public long Sum
            {
                get
                {
                    return this.sum;
                }
            }
        }
    }
}
