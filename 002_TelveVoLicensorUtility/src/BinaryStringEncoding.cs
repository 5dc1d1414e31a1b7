using System.Text;

namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// An abstract base class for binary string encoding classes.<br/>
    /// Subclasses encode arbitrary binary data into character strings actually used in licensing,
    /// and decode valid code strings back into the original data bytes.
    /// </summary>
    public abstract class BinaryStringEncoding
    {
        /// <summary>
        /// Encodes binary data.
        /// </summary>
        /// <param name="data">Data bytes</param>
        /// <returns>Encoded string</returns>
        public abstract string Encode(byte[] data);
        /// <summary>
        /// Decodes a binary code string.
        /// </summary>
        /// <param name="data">Encoded string</param>
        /// <returns>Decoded data, or null for invalid code</returns>
        public abstract byte[] Decode(string data);
        /// <summary>
        /// Encodes unicode string encoded as UTF-8.
        /// </summary>
        /// <param name="dataString">Binary data</param>
        /// <returns>Encoded string</returns>
        public string EncodeString(string dataString)
        {
            // The string is turned into UTF-8 bytes before the subclass encodes them. A null
            // string makes GetBytes throw.
            byte[] bytes = new UTF8Encoding().GetBytes(dataString);
            return Encode(bytes);
        }
        /// <summary>
        /// Decodes a code string decoded as UTF-8.
        /// </summary>
        /// <param name="codeString">Code string</param>
        /// <returns>Decoded string, or null for invalid code</returns>
        public string DecodeString(string codeString)
        {
            UTF8Encoding utf8 = new UTF8Encoding();
            byte[] data = Decode(codeString);
            // Null from Decode marks an invalid code and is passed on as null rather than decoded.
            if (data == null)
            {
                return null;
            }
            else
            {
                // Invalid UTF-8 sequences are replaced with U+FFFD, not reported as errors.
                return utf8.GetString(data);
            }
        }
        /// Nothing for subclasses to construct.
        protected BinaryStringEncoding()
        {
        }
    }
}
