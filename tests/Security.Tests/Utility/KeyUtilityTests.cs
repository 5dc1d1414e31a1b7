using System.Collections.Generic;
using TelveVo.Licensor.Utility;
using Xunit;

namespace Security.Tests.Utility
{
    public class KeyUtilityTests
    {
        [Fact]
        public void ProductKeyIsFilteredFormattedAndValidated()
        {
            string key = K30.FilterKey(LicenseKey.MakeKey(123456u));
            Assert.Equal(16, key.Length);

            // Imitates a hand-typed key: dashes kept, lower case, and 0 and 1 swapped for o and i.
            // Filtering must give back the same 16 characters.
            string typed = K30.FormatKey(key).ToLowerInvariant().Replace('0', 'o').Replace('1', 'i');
            Assert.Equal(key, K30.FilterKey(typed));
            // 19 = 16 characters plus 3 dashes, and the first dash follows the fifth character.
            Assert.Equal(19, K30.FormatKey(key).Length);
            Assert.Equal('-', K30.FormatKey(key)[5]);
            Assert.NotNull(new K30().Decode(typed));

            char last = key[15];
            // Only the last character changes, always to a different value, and that alone must
            // make Decode return null.
            string wrongCheck = key.Substring(0, 15) + (last == '0' ? '1' : '0');
            Assert.Null(new K30().Decode(wrongCheck));
            Assert.Null(new K30().Decode(key.Substring(0, 14)));
        }

        [Fact]
        public void MachineIdEncodingsGiveBackWhatTheyEncoded()
        {
            byte[] id = new byte[20];
            for (int i = 0; i < id.Length; i++)
            {
                // The values wrap past 255, e.g. i = 7 gives 270, stored as 14.
                id[i] = (byte)(i * 37 + 11);
            }
            byte[] decoded = new PKey32().Decode(new PKey32().Encode(id));
            Assert.Equal(id, decoded);
            Assert.Equal(id, new Base64().Decode(new Base64().Encode(id)));
        }

        [Fact]
        public void StringMapKeepsSpacesPercentAndCommas()
        {
            var filter = new SfntStringFilter();
            var map = new Dictionary<string, string>
            {
                { "product", "Vector Suite, 100% edition" },
                { "activeKey", "a=b" },
            };
            string encoded = filter.EncodeStringMap(map);
            // Exactly one comma is left, the separator between the two entries, so the comma
            // inside the product value must be encoded.
            Assert.Equal(1, encoded.Split(',').Length - 1);
            Assert.Equal(map, filter.DecodeStringMap(encoded));
        }

        [Fact]
        public void TokenIsReadBack()
        {
            byte[] nonce = { 1, 2, 3, 4, 5, 6, 7, 8 };
            string token = LicenseKey.MakeToken(4711, nonce);
            Assert.Equal(4711, LicenseKey.ReadToken(token, out byte[] readNonce));
            Assert.Equal(nonce, readNonce);

            // Unreadable input gives 0 and a null nonce instead of throwing.
            Assert.Equal(0, LicenseKey.ReadToken("not a token", out readNonce));
            Assert.Null(readNonce);
        }
    }
}
