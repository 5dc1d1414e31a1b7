using VcLicenseServerData;
using Xunit;

namespace Security.Tests.ServerData
{
    public class AddressTests
    {
        [Fact]
        public void AddressesParseIntoNumbersOfTheirKind()
        {
            // Each octet fills one byte, first octet highest: 10, 0, 1, 2 give 0x0A000102.
            Assert.Equal(AddressType.IPv4, AddressHelper.ParseAddress("10.0.1.2", out ulong[] v4));
            Assert.Equal(new ulong[] { 0x0A000102 }, v4);
            // An IPv6 address fills two ulongs, the high 64 bits first; the "::" run is zeros.
            Assert.Equal(AddressType.IPv6, AddressHelper.ParseAddress("2001:db8::1", out ulong[] v6));
            Assert.Equal(new ulong[] { 0x20010DB800000000, 1 }, v6);
            // Recognized kinds rank at or above ParseResult.Valid, so one comparison tells a
            // usable result from a failed one.
            Assert.True((int)AddressType.IPv6 >= (int)AddressHelper.ParseResult.Valid);

            // Blank input has no numbers at all, so the array is null.
            Assert.Equal(AddressType.Empty, AddressHelper.ParseAddress(" ", out ulong[] none));
            Assert.Null(none);
            Assert.Equal(AddressType.Unrecognized, AddressHelper.ParseAddress("no address", out none));
            Assert.True((int)AddressType.Unrecognized < (int)AddressHelper.ParseResult.Valid);
            // The one-argument overload gives null for an address with too few parts.
            Assert.Null(AddressHelper.ParseAddress("10.1"));
        }

        [Fact]
        public void RangesHoldTheAddressesBetweenTheirEnds()
        {
            var first = AddressHelper.ParseAddress("192.168.1.10");
            var last = AddressHelper.ParseAddress("192.168.2.9");
            // Both ends count as inside, and the range may span more than one third octet.
            Assert.True(AddressHelper.IsInsideAddressRange(AddressHelper.ParseAddress("192.168.1.255"), first, last));
            Assert.True(AddressHelper.IsInsideAddressRange(last, first, last));
            Assert.False(AddressHelper.IsInsideAddressRange(AddressHelper.ParseAddress("192.168.2.10"), first, last));
            // An address of another kind never falls inside the range, nor does null.
            Assert.False(AddressHelper.IsInsideAddressRange(AddressHelper.ParseAddress("::1"), first, last));
            Assert.False(AddressHelper.IsInsideAddressRange(null, first, last));

            // Ends are inclusive: 246 addresses to the end of the first block plus 10 in the next
            // make 256.
            Assert.Equal(256, AddressHelper.EstimateAddressCount(first, last));
            // Reversed ends give a negative count, not an error.
            Assert.True(AddressHelper.EstimateAddressCount(last, first) < 0);
            // The span carries from the low ulong into the high one: 0x10000 addresses before the
            // carry and 0x10000 after make 131072.
            Assert.Equal(131072, AddressHelper.EstimateAddressCount(AddressHelper.ParseAddress("fe80::ffff:ffff:ffff:0"),
                AddressHelper.ParseAddress("fe80::1:0:0:0:ffff")));
        }

        [Fact]
        public void UsageNamesTheFewestProductsCoveringTheUsedFeatures()
        {
            // Suite covers features 1 and 2 and so makes Viewer needless; Tools adds 4; Other
            // covers nothing that was used.
            var used = UsageCalculator.CalcUsage(new[] { 1, 2, 4 }, new[] { "Viewer", "Suite", "Tools", "Other" },
                new[] { new[] { 1 }, new[] { 1, 2, 3 }, new[] { 4 }, new[] { 5 } });
            Assert.Equal(new[] { "Suite", "Tools" }, used);
        }
    }
}
