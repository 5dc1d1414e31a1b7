using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace TelveVo.Licensor.Utility
{
    /// <summary>
    /// Provides utility methods for generating and processing license keys.
    /// </summary>
    /// <remarks>
    /// This only contains stateless functionality, for tools handling license keys.<br/>
    /// License key validation is not here, because too much of it has
    /// to be protected from snooping.
    /// </remarks>
    public static class LicenseKey
    {
        /// <summary>
        /// primes and primeLog are parallel arrays indexed together, so they must keep the same
        /// length and order. The selection loop in GenerateKey walks primeLog down from its last
        /// entry.
        /// </summary>
        private static readonly int[] primes =
        {
            11,
            17,
            37,
            59,
            101,
            211,
            577,
            1087,
            2081,
            3251,
            6653,
            21871,
            41507,
            83047,
            145391,
            200807,
            476507,
            1076501,
            1566739,
            5264449,
            11741357,
            19935287,
            36658129,
            68394817,
            98178607,
            286890277,
            532232453,
            1202396947,
        };

        private static readonly int[] primeLog =
        {
            181,
            214,
            272,
            307,
            348,
            403,
            479,
            527,
            576,
            609,
            663,
            753,
            801,
            853,
            895,
            920,
            985,
            1046,
            1074,
            1165,
            1226,
            1266,
            1311,
            1358,
            1386,
            1466,
            1513,
            1574,
        };
        /// <summary>
        /// Literal characters a template may contain besides K30 digits and look-alikes, such as
        /// space, '-' and ':'. Letters 'n', 'c', 'x' and 'p' are the specifiers.
        /// </summary>
        private static CharMap templateChars = new CharMap("0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ -:ncxp");

        /// <summary>
        /// Generate a random session token for a license key query.
        /// </summary>
        /// <param name="session">License database session number</param>
        /// <param name="nonce">Returns random nonce value used in token</param>
        /// <returns>License query session token</returns>
        public static string GenerateToken(int session, out byte[] nonce)
        {
            // Eight bytes from a cryptographic generator; MakeToken reads exactly eight.
            nonce = new byte[8];
            RandomNumberGenerator rng = RandomNumberGenerator.Create();
            rng.GetBytes(nonce);
            return MakeToken(session, nonce);
        }

        /// <summary>
        /// Generate a license request token.
        /// </summary>
        /// <param name="session">License database session number</param>
        /// <returns>License query session token</returns>
        public static string GenerateToken(int session)
        {
            byte[] useless;
            // The nonce is discarded here.
            return GenerateToken(session, out useless);
        }

        /// <summary>
        /// Makes a license request token.
        /// </summary>
        /// <param name="session">License database session number</param>
        /// <param name="nonce">Nonce value for token</param>
        /// <returns>License request token</returns>
        public static string MakeToken(int session, byte[] nonce)
        {
            // Layout: bytes 0 to 7 are the nonce, bytes 8 to 11 the session little-endian. Twelve
            // bytes give four K30 blocks, 25 characters in all.
            byte[] tokenData = new byte[4 + 8];
            K30 c30 = new K30();
            for (int i = 0; i < 8; ++i)
            {
                tokenData[i] = nonce[i];
            }
            tokenData[8] = (byte)(session & 0xFF);
            tokenData[9] = (byte)((session & 0xFF00) >> 8);
            tokenData[10] = (byte)((session & 0xFF0000) >> 16);
            // The unsigned mask widens the expression to long, so the top byte of a negative
            // session is taken without sign extension.
            tokenData[11] = (byte)((session & 0xFF000000u) >> 24);
            return c30.Encode(tokenData);
        }

        /// <summary>
        /// Decodes a session token to session number.
        /// </summary>
        /// <param name="token">Session token string</param>
        /// <param name="nonce">Returns random nonce value in token</param>
        /// <returns>License session number for token, or zero on error</returns>
        public static int ReadToken(string token, out byte[] nonce)
        {
            K30 c30 = new K30();
            byte[] tokenData = c30.Decode(token);
            // A failed decode or any length other than 12 returns 0 with a null nonce. Session 0
            // therefore looks the same as an error.
            if (tokenData == null || tokenData.Length != 12)
            {
                nonce = null;
                return 0;
            }
            else
            {
                int session;
                session = tokenData[8];
                session |= tokenData[9] << 8;
                session |= tokenData[10] << 16;
                // Shifting byte 11 into the top bits restores the sign, so negative sessions
                // round-trip.
                session |= tokenData[11] << 24;
                nonce = new byte[8];
                for (int i = 0; i < 8; ++i)
                {
                    nonce[i] = tokenData[i];
                }
                return session;
            }
        }

        /// <summary>
        /// Creates a licence key with 64-bit signature.
        /// </summary>
        /// <param name="n">Unsigned 32-bit license code number</param>
        /// <returns>License key string</returns>
        public static string MakeKey(uint n)
        {
            // The uint-int XOR is done in long and then stored as ulong. Each multiply or divide
            // by a power of two below is a shift that moves the masked bits.
            ulong encrypted = n ^ K30.I32;
            byte[] databytes = new byte[8];
            ulong tmp;

            tmp =  (encrypted & 0x08211058) * 0x100000000;
            tmp |= (encrypted & 0x0000A000);
            tmp |= (encrypted & 0x82110404) * 0x00000002;
            tmp |= (encrypted & 0x90022080) * 0x04000000;
            tmp |= (encrypted & 0x008AA907) / 0x00000008;
            // Bits shifted past bit 63 are discarded. Only the low three bits of 0x008AA907
            // survive, landing in bits 61 to 63, while the line above also places the whole mask
            // shifted down by 3.
            tmp |= (encrypted & 0x008AA907) * 0x2000000000000000;
            tmp |= (encrypted & 0x67000308) / 0x00000004;
            tmp |= (encrypted & 0x40440000) / 0x40000000;
            tmp |= (encrypted & 0x40440000) * 0x0000000400000000;
            tmp |= (encrypted & 0x0C304E20) * 0x00000100000;
            tmp |= (encrypted & 0x01C48400) * 0x08000000;
            tmp |= (encrypted & 0x30085052) / 0x00000400;
            tmp |= (encrypted & 0x30085052) * 0x40000000000000;

            // Little-endian byte order. Eight bytes encode to three K30 blocks plus a checksum, 19
            // characters.
            for (int i = 0; i < 8; ++i)
            {
                databytes[i] = (byte)(tmp & 0xff);
                tmp >>= 8;
            }
            return new K30().Encode(databytes);
        }
        /// <summary>
        /// Creates a one-way hash for a user password.
        /// </summary>
        /// <param name="passwd">User entered password</param>
        /// <returns>Database compatible hash for password</returns>
        public static string MakePasswordHash(string passwd)
        {
            // The result must match hashes already stored, so the hash, the text encoding and the
            // K30 output must stay as they are. Sixteen bytes give six blocks, 37 characters.
            HashAlgorithm md5 = MD5.Create();
            UTF8Encoding utf8 = new UTF8Encoding();
            K30 c30 = new K30();
            byte[] bytes = utf8.GetBytes(passwd);
            return c30.Encode(md5.ComputeHash(bytes));
        }
        /// <summary>
        /// Generates a new license key string according to the given template.
        /// </summary>
        /// <param name="template">License key template specifier</param>
        /// <param name="prefix">Product prefix if template contains prefix specifier</param>
        /// <param name="seed">License database seed value if template contains one</param>
        /// <returns>Generated license key string</returns>
        /// <remarks>
        /// License key template specifier is a string containing any number of the following characters:<br/>
        /// <list type="table">
        /// <item><term>n</term>
        /// <description>Numeric value from the counter portion of key.</description></item>
        /// <item><term>c</term>
        /// <description>Checksum value</description></item>
        /// <item><term>x</term>
        /// <description>Random K30 digit for obfuscation</description></item>
        /// <item><term>p</term>
        /// <description>Next letter of the product prefix, or zero if prefix too short</description></item>
        /// </list>
        /// <para>Other characters in the template are used as such, except that an upper case Latin alphabet
        /// and digits are interpreted as a counter value in the key for database synchronisation.<br/>
        /// The key template must also specify the checksum with either a checksum character or
        /// a counter character one more than needed for database synchronisation, i.e.
        /// one more than prime rooted key limit.</para>
        /// <para>The template is written with digits to to the far left, prime rooted counter is to
        /// the right. Digits are placed in order of significance assigning left-most digits to the
        /// prime rooted counter.</para>
        /// <para>License key database must generate a set of keys with a seed value, and
        /// distribute them to the admins who will use the key generation utility.</para>
        /// <para>Values of k30 digit obfuscation characters will be drawn from a cryptographically
        /// secure random number generator.</para>
        /// <para>Some examples:</para>
        /// <list type="table">
        /// <listheader><term>Template</term><description>Purpose</description></listheader>
        /// <item><term>ncc</term>
        /// <description>Standard key. Three digits, the last one a checksum.</description></item>
        /// <item><term>nc0c-1c2c-3c4c</term>
        /// <description>Basic serial key (illustration only, no database synchronisation).</description></item>
        /// <item><term>nc0c-1c2c-xxxx-xc3c-4c</term>
        /// <description>Serial key with obfuscation backdoor hidden in product name.</description></item>
        /// <item><term>ncc</term>
        /// <description>Authentication override unlock code: 000-449 for full accounts, 450-499 for timeout.</description></item>
        /// </list>
        /// </remarks>
        /// <exception cref="ArgumentException">On invalid template specifier</exception>
        public static string GenerateKey(string template, string prefix, int seed)
        {
            // The template is read twice. The first pass counts 'n' positions and folds literal
            // digits into a base-30 counter; the second pass emits the key.
            int counterSpace = 0;
            int counterDigits = 0;
            int prefixIndex = 0;
            int checksumDigits = 0;
            long counter = 0;

            StringBuilder key = new StringBuilder();

            // The last 'c' outputs the checksum over every K30 character before it.
            if (!template.EndsWith("c"))
            {
                throw new ArgumentException(
                    "Template must contain a checksum specifier as the last character.");
            }

            // Parse the key template to the counter and extra checksum related values.
            foreach (char c0 in template)
            {
                int c = K30.Map.Decode(K30.FilterChar(c0));
                if (c0 == 'n')
                {
                    counterSpace++;
                    // At most 12 'n' digits: 30^12 is about 5.3e17, which still fits in a long.
                    if (counterSpace > 12)
                    {
                        throw new ArgumentException(
                            "Template numeric specifier is too large (maximum is 12).");
                    }
                }
                else if (c0 == 'x')
                {
                    checksumDigits++;
                }
                else if (c0 == 'p')
                {
                    int v;
                    if (prefixIndex < prefix.Length)
                    {
                        v = K30.Map.Decode(K30.FilterChar(prefix[prefixIndex]));
                        ++prefixIndex;
                    }
                    else
                    {
                        v = K30.Map.Decode('0');
                    }
                    // After look-alike mapping, a prefix character must be a K30 digit or the
                    // template is rejected. Positions past the end of the prefix count as '0'.
                    if (v != -1)
                    {
                        if (counterDigits < 13)
                        {
                            counterDigits++;
                            counter *= 30;
                            counter += c;
                        }
                    }
                    else
                    {
                        throw new ArgumentException(
                            "Invalid character in prefix string.");
                    }
                }
                else if (c0 == 'c')
                {
                    // Nothing to do.
                }
                else
                {
                    // Literal K30 digits, after look-alike mapping, become counter digits,
                    // leftmost most significant. Only the first 13 are used, and other literals
                    // must appear in templateChars.
                    if (c != -1)
                    {
                        if (counterDigits < 13)
                        {
                            counterDigits++;
                            counter *= 30;
                            counter += c;
                        }
                    }
                    else
                    {
                        if (templateChars.Decode(c0) == -1)
                        {
                            throw new ArgumentException(
                                "Invalid character in template string.");
                        }
                    }
                }
            }
            #region Mathematical magic
            // Scale counter digits according to template and add the multiplier,
            // and have enough room for the counter multiplier.
            long counterd;
            if (counterSpace == counterDigits)
            {
                counterd = counter;
            }
            else
            {
                // Shifts the counter left by the unused 'n' places. Example: counter 7, three 'n'
                // and one digit give 7 * 30^2 = 6300.
                counterd = (long)(counter * Math.Pow(30, counterSpace - counterDigits));
            }

            int randomDigits = 0;
            long random_obfuscation = 0;
            long mult = 1;
            long temp = counter;

            //Select primes
            int sum = 256 * counterSpace;
            int k = primeLog.Length - 1;
            int csum = 0;
            int prefixOutIndex = 0;
            byte[] ran = new byte[8];
            while (sum > 0)
            {
                //reduce
                while (k > csum && (sum - primeLog[k] < 0))
                    k--;

                if (k > csum)
                {
                    //decompose
                    int start = 1 + (k - csum) / 2;
                    // The counter value in temp picks the next index, which is never below the
                    // previous one, so indices never decrease.
                    int which = csum + (int)(temp % start);
                    temp /= start;
                    sum -= primeLog[which];
                    mult *= primes[which];
                    csum = which;
                }
                else
                    break;
            }
            counterd += mult * seed;
            K30.Checksum chs = new K30.Checksum();
            // Every emitted character feeds the checksum. A 'c' emits the checksum of everything
            // before it and then feeds into later checksums itself.
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                foreach (char c0 in template)
                {
                    char ncv;
                    if (c0 == 'c')
                    {
                        ncv = chs.ChecksumChar;
                    }
                    else if (c0 == 'n')
                    {
                        // 'n' positions emit counterd least significant digit first, from left to
                        // right.
                        ncv = K30.Map.Encode((int)(counterd % 30));
                        counterd /= 30;
                    }
                    else if (c0 == 'x')
                    {
                        if (randomDigits == 0)
                        {
                            // One 64-bit random draw supplies six 'x' digits, using 30^6 =
                            // 729,000,000 of its range.
                            rng.GetBytes(ran);
                            random_obfuscation = BitConverter.ToInt64(ran, 0);
                            if (random_obfuscation < 0)
                            {
                                random_obfuscation = -random_obfuscation;
                            }
                            randomDigits = 6;
                        }
                        ncv = K30.Map.Encode((int)(random_obfuscation % 30));
                        random_obfuscation /= 30;
                        randomDigits--;
                    }
                    else if (c0 == 'p')
                    {
                        if (prefixOutIndex < prefix.Length)
                        {
                            // Prefix characters are emitted after look-alike mapping. The first
                            // pass has already rejected any that are not K30 digits.
                            ncv = K30.FilterChar(prefix[prefixOutIndex]);
                            ++prefixOutIndex;
                        }
                        else
                        {
                            ncv = '0';
                        }
                    }
                    else
                    {
                        // Literals are upper-cased and look-alikes mapped. Characters such as '-'
                        // or ' ' pass through and are skipped by the checksum.
                        ncv = K30.FilterChar(c0);
                    }
                    chs.AddChar(ncv);
                    key.Append(ncv);
                }
            }

            #endregion
            return key.ToString();
        }

        /// <summary>
        /// Makes a product tag compatible with serial key database.
        /// </summary>
        /// <param name="productName">VLP product name</param>
        /// <param name="length">Maximum length of product tag to generate</param>
        /// <returns>Chosen letters concatenated as string.</returns>
        public static string MakeProductTag(string productName, int length)
        {
            // A word is a run of upper-case ASCII letters or digits followed by lower-case
            // letters, so "SuperTool 2021" gives "Super", "Tool" and "2021".
            Regex wordfinder = new Regex("[0-9A-Z]+[a-z]*", RegexOptions.CultureInvariant);
            // Four-digit words from 2000 to 2099 count as years and are ranked from their last
            // digit.
            Regex yearfinder = new Regex("^20[0-9][0-9]$", RegexOptions.CultureInvariant);
            MatchCollection words = wordfinder.Matches(productName);
            List<CharEntry> entries = new List<CharEntry>();
            int windex = 0;
            int idx = 0;
            int wordsCount = words.Count;
            // Collect all words in product name together with positions
            // of all original characters in the product name.
            foreach (Match w in words)
            {
                int wordsize = w.Value.Length;
                idx = 0;
                bool isYear = yearfinder.IsMatch(w.Value);
                // Build a collection of all characters with index info.
                foreach (char x in w.Value)
                {
                    CharEntry e;
                    e.Char = x;
                    e.SourceIndex = windex;
                    e.SourceSize = wordsize;
                    e.Index = idx;
                    e.IsYear = isYear;
                    entries.Add(e);
                    idx++;
                }
                windex++;
            }
            // Sort the characters by informational value.
            entries.Sort();

            // Reconstruct entries in shorten tag forms picking the chars from the info-sorted array
            // with indexes adjusted to preserve original word spacing consistently.
            StringBuilder shorttag = new StringBuilder();
            // adjusted[w] is where the next character from word w is inserted. An insert shifts
            // the positions of all later words.
            int[] adjusted = new int[wordsCount];
            for (int i = 0; i < length; i++)
            {
                if (entries.Count > i)
                {
                    int index = entries[i].SourceIndex;
                    shorttag.Insert(adjusted[index], entries[i].Char);
                    if (!entries[i].IsYear)
                    {
                        // Year digits are picked from the end but inserted at the same spot, so
                        // they keep their order. Two digits of "2021" give "21".
                        adjusted[index]++;
                    }
                    for (int j = index + 1; j < wordsCount; j++)
                    {
                        adjusted[j]++;
                    }
                }
                else
                {
                    // A name with too few characters is padded with '0' up to length.
                    shorttag.Append('0');
                }
            }
            // Every matched character is an ASCII letter or digit, and FilterKey keeps or maps all
            // of them, so the tag has exactly length characters.
            return K30.FilterKey(shorttag.ToString());
        }

        /// <summary>
        /// Relative positions Index/SourceSize are compared by cross-multiplying. Example: the
        /// second letter of a 4-letter word (2) ranks after the first letter of a 2-letter word
        /// (0).
        /// </summary>
        private struct CharEntry : IComparable<CharEntry>
        {
            public int SourceSize;
            public int SourceIndex;
            public int Index;
            public char Char;
            public bool IsYear;

            public int CompareTo(CharEntry other)
            {
                int f1;
                int f2;

                if (IsYear)
                {
                    f1 = (SourceSize - Index - 1) * other.SourceSize;
                }
                else
                {
                    f1 = (Index) * other.SourceSize;
                }
                if (other.IsYear)
                {
                    f2 = (other.SourceSize - other.Index - 1) * SourceSize;
                }
                else
                {
                    f2 = (other.Index) * SourceSize;
                }

                if (f1 < f2)
                {
                    return -1;
                }
                if (f1 > f2)
                {
                    return 1;
                }
                if (Char.IsDigit(Char))
                {
                    if (!Char.IsDigit(other.Char))
                    {
                        return -1;
                    }
                }
                else
                if (Char.IsUpper(Char))
                {
                    if (Char.IsDigit(other.Char))
                    {
                        return 1;
                    }
                    if (!Char.IsUpper(other.Char))
                    {
                        return -1;
                    }
                }
                else
                {
                    if (Char.IsDigit(other.Char) || Char.IsUpper(other.Char))
                    {
                        return 1;
                    }
                }
                return SourceIndex - other.SourceIndex;
            }
        }
    }
}
