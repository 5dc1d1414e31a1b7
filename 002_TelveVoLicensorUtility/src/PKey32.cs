/*
 * Encodes bytes at 5 bits per character over a 32-character alphabet. It puts a hyphen after every
 * fifth character and appends a weighted checksum character. Decode reverses this and returns null
 * for unknown characters or a wrong checksum. Both directions follow an 8-character cycle that
 * spans 5 bytes. ShiftMask places each character's bits in a 16-bit window over two adjacent
 * bytes, and CheckMask weights each position.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Encodes and decodes strings using a custom alphabet from which characters are chosen
    /// such that they are recognizable also when written by hand.
    /// </summary>
    public class PKey32 : BinaryStringEncoding
    {
        private static readonly CharMap Map = new CharMap("0123456789ACDEFGHJKLMNPQRSTUVWXY");
        private static readonly int[] CheckMask = new int[]
        {
            1, 3, 5, 7, 1, 3, 5, 7
        };

        /// <summary>
        /// A shift of 11 takes the top 5 bits of the first byte. A shift of 0 takes the low 5 bits
        /// of the fifth byte.
        /// </summary>
        private static readonly int[] ShiftMask = new int[]
        {
            11, 6, 9, 4, 7, 10, 5, 0
        };

        /// <summary>
        /// Returns the map value of the character before the checksum character, or -1 if that
        /// character is not in the map.
        /// </summary>
        private static int GetSeed(string code)
        {
            return Map.Decode(code[code.Length - 2]);
        }

        /// <summary>
        /// Encodes the data bytes into a cipher string.
        /// </summary>
        /// <param name="data">Data bytes</param>
        /// <returns>Encoded string</returns>
        public override string Encode(byte[] data)
        {
            if (data.Length == 0)
            {
                return "";
            }

            // The data character count is 8 bits per byte over 5, rounded up; for example, 3 bytes
            // give (24 + 4) / 5 = 5. Room is added for hyphens and the checksum.
            int capacity = ((data.Length << 3) + 4) / 5;
            StringBuilder output = new StringBuilder(
                capacity + capacity / 5 + 1);

            int sourceLength = data.Length * 8;
            int i = 0;
            int j = 0;
            int k = 0;
            int c = 0;
            int sum = 0;
            int p = 0;

            int z;
            if (p >= (data.Length - 1))
            {
                z = 0;
            }
            else
            {
                z = data[p + 1];
            }
            uint window = (uint)((data[p] << 8) | z);

            for (i = k = 0; i < sourceLength; i += 5, k = (k + 1) & 7)
            {
                j = ShiftMask[k];

                // i grows by 5 bits per character, so each multiple of 25 falls after a fifth
                // character.
                if (i != 0 && (i % 25) == 0)
                {
                    output.Append('-');
                }
                c = ((int)(window >> j)) & 31;
                output.Append(Map.Encode(c));
                sum += c * CheckMask[k];
                // The window moves one byte after positions 1, 3 and 4, and two bytes after
                // position 7. That way 8 characters use exactly 5 bytes, and bytes past the end
                // read as zero.
                if ((k & 5) == 1 || k == 4 || k == 7)
                {
                    p++;
                    if (k == 7)
                    {
                        p++;
                    }
                    int v;
                    if (p >= data.Length)
                    {
                        v = 0;
                    }
                    else
                    {
                        v = data[p];
                    }
                    int y;
                    if (p >= (data.Length - 1))
                    {
                        y = 0;
                    }
                    else
                    {
                        y = data[p + 1];
                    }
                    window = (uint)((v << 8) | y);
                }
            }
            output.Append(Map.Encode(sum % 32));
            return output.ToString();
        }

        /// <summary>
        /// Decodes the alphanumeric encoded string into an array of bytes.
        /// </summary>
        /// <param name="data">Alphanumeric string</param>
        /// <returns>Decoded data bytes, or null for invalid code</returns>
        public override byte[] Decode(string data)
        {
            if (data.Length == 0)
            {
                return new byte[0];
            }
            string query = data.ToUpperInvariant();
            Regex hyphen = new Regex("-");
            string filtered = hyphen.Replace(query, "");
            int j = filtered.Length - 1;
            int sum = 0;
            // j counts the data characters, since the last one is the checksum. The buffer holds j
            // * 5 bits rounded up to whole bytes.
            byte[] rawData = new byte[((j * 5) + 7) >> 3];
            int datum = 0;
            ushort val = 0;
            int shift = 11;
            int inPtr = 0;
            int cmPtr = 0;
            int c;
                
            while (inPtr < j)
            {
                c = Map.Decode(filtered[inPtr++]);
                if (c < 0)
                {
                    return null;
                }
                sum += c * CheckMask[cmPtr++];
                cmPtr &= 7;
                val |= ((ushort)(c << shift));
                // Once a character lands at shift 8 or below, the high byte of val is full. It is
                // written out and val moves up one byte.
                if (shift < 9)
                {
                    rawData[datum++] = (byte)((val & 0xff00) >> 8);
                    val <<= 8;
                    shift += 8;
                }
                shift -= 5;
            }
            // Bits left after the last full byte are written as one more byte.
            if (shift < 11)
            {
                rawData[datum++] = (byte)((val & 0xff00) >> 8);
            }
            int f = Map.Decode(filtered[j]);
            // For the non-negative sum, sum & 31 equals the encoder's sum % 32.
            if (f < 0 || f != (sum & 31))
            {
                return null;
            }
            return rawData;
        }

        /// <summary>
        /// Instantiates a PKey32 encoder/decoder.
        /// </summary>
        public PKey32()
        {
        }
    }
}
