/*
 * Converts bytes to text with the standard 64-character alphabet and back, using a shared CharMap
 * for 6-bit values. Encode packs every 3 bytes into 4 characters and writes no '=' padding, so a
 * 1- or 2-byte tail becomes 2 or 3 characters. Decode accepts exactly those lengths and works out
 * the tail size from the length modulo 4.
 */
using System.Text;

namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Encodes and decodes strings using Base64 encoding.
    /// </summary>
    public class Base64 : BinaryStringEncoding
    {
        /// <summary>
        /// Encodes the data bytes into a Base64 string.
        /// </summary>
        /// <param name="data">Data bytes</param>
        /// <returns>Base64 encoded string</returns>
        public override string Encode(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return "";
            }

            // Example: 5 bytes give blockCount 1, so the loop writes 4 characters and the 2-byte
            // tail adds 3 more. The +3 covers the longest tail.
            int blockCount = data.Length / 3;
            StringBuilder output = new StringBuilder(blockCount * 4 + 3);
            int inputPtr = 0;
            for (int i = 0; i < blockCount; i++)
            {
                byte byte1 = data[inputPtr++];
                int byte2 = data[inputPtr++];
                int byte3 = data[inputPtr++];

                // Each 3-byte block is split into four 6-bit indexes, most significant bits first.
                int index = (byte1 & 0xFC) >> 2;
                output.Append(Map.Encode(index));
                index = ((byte1 & 0x03) << 4) | ((byte2 & 0xF0) >> 4);
                output.Append(Map.Encode(index));
                index = ((byte2 & 0x0F) << 2) | ((byte3 & 0xC0) >> 6);
                output.Append(Map.Encode(index));
                index = byte3 & 0x3F;
                output.Append(Map.Encode(index));
            }

            int remaining = data.Length - inputPtr;
            if (remaining > 0)
            {
                int byte1 = data[inputPtr];
                // A lone tail byte 0x4D gives index 19 ('T') here and (0x4D & 3) << 4 = 16 ('Q')
                // below, so it encodes as "TQ".
                output.Append(Map.Encode(byte1 >> 2));
                if (remaining > 1)
                {
                    int byte2 = data[inputPtr + 1];
                    output.Append(Map.Encode(((byte1 & 0x03) << 4) | (byte2 >> 4)));
                    output.Append(Map.Encode((byte2 & 0x0f) << 2));
                }
                else
                {
                    output.Append(Map.Encode((byte1 & 0x03) << 4));
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// Decodes the Base64 encoded string into an array of bytes.
        /// </summary>
        /// <param name="data">Base64 string</param>
        /// <returns>Decoded data bytes, or null for invalid code</returns>
        public override byte[] Decode(string data)
        {
            if (data == null || data.Length == 0)
            {
                return new byte[0];
            }

            // Every 4 characters form one 3-byte block; rem holds the 0-3 characters left over.
            int nBlocks = data.Length >> 2;
            int rem = data.Length & 0x3;

            // One leftover character holds only 6 bits, less than a byte. Encode never produces
            // this length.
            if (rem == 1)
            {
                return null;
            }

            int charIndex = 0;
            int dataIndex = 0;
            byte[] outdata;
            if (rem == 0)
            {
                outdata = new byte[3 * nBlocks];
            }
            else
            {
                // A 2-character tail yields 1 byte and a 3-character tail yields 2. For example,
                // length 6 gives 3 * 1 + 2 - 1 = 4 bytes.
                outdata = new byte[3 * nBlocks + rem - 1];
            }
            for (int b = 0; b < nBlocks; b++)
            {
                int val1 = Map.Decode(data[charIndex++]);
                int val2 = Map.Decode(data[charIndex++]);
                int val3 = Map.Decode(data[charIndex++]);
                int val4 = Map.Decode(data[charIndex++]);

                outdata[dataIndex++] = (byte)((val1 << 2) | (val2 >> 4));
                outdata[dataIndex++] = (byte)(((val2 & 0x0f) << 4) | (val3 >> 2));
                outdata[dataIndex++] = (byte)(((val3 & 0x03) << 6) | val4);
            }
            if (rem > 0)
            {
                int val1 = Map.Decode(data[charIndex++]);
                int val2 = Map.Decode(data[charIndex++]);
                // Only tail bits that make whole bytes are kept; the low bits of the last
                // character are dropped.
                outdata[dataIndex++] = (byte)((val1 << 2) | (val2 >> 4));
                if (rem > 2)
                {
                    int val3 = Map.Decode(data[charIndex++]);
                    outdata[dataIndex++] = (byte)(((val2 & 0x0f) << 4) | (val3 >> 2));
                }
            }
            return outdata;
        }
        /// <summary>
        /// Instantiates a Base64 encoder/decoder.
        /// </summary>
        public Base64()
        {
        }
        /// <summary>
        /// Position in this string is the 6-bit value: 'A' is 0 and '/' is 63.
        /// </summary>
        private static readonly CharMap Map = new CharMap(
            "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/");
    }
}
