using System;
using System.Linq;
using TelveVo.Licensor;
using Xunit;

namespace Security.Tests.Licensor
{
    public class MachineIdTests
    {
        /// <summary>
        /// The field initializer runs for each test, so each test composes its own factory.
        /// </summary>
        private readonly IMachineIdFactory _factory = LicensorHost.Compose().GetExportedValue<IMachineIdFactory>();

        [Fact]
        public void GeneratedIdParsesBackAndIsValid()
        {
            // Generate takes exactly 40 bytes; 39 throws, as the next test shows. The byte cast
            // wraps, so for i = 39 the value 39 * 7 + 3 = 276 becomes 20.
            byte[] data = Enumerable.Range(0, 40).Select(i => (byte)(i * 7 + 3)).ToArray();
            IMachineId id = _factory.Generate("host1", data);
            Assert.True(id.IsValid);

            IMachineId parsed = _factory.Parse(id.ToString());
            Assert.Equal(new[] { "host1", id.IdPart, id.Secret, id.Checksum }, new[] { parsed.HostName, parsed.IdPart, parsed.Secret, parsed.Checksum });
            Assert.True(parsed.IsValid);
            // The text form without the secret still parses, and the id part stays the same.
            Assert.True(_factory.TryParse(parsed.RemoveSecret().ToString(), out IMachineId withoutSecret));
            Assert.False(withoutSecret.HasSecret);
            Assert.Equal(id.IdPart, withoutSecret.IdPart);

            Assert.True(_factory.ThisMachine.IsValid);
            // ThisMachine returns the same instance on every read.
            Assert.Same(_factory.ThisMachine, _factory.ThisMachine);
        }

        [Fact]
        public void TamperedOrMalformedIdIsRefused()
        {
            IMachineId id = _factory.Generate(null, Enumerable.Range(0, 40).Select(i => (byte)i).ToArray());
            string text = id.ToString();
            // Another character of the id part's alphabet: the id decodes, but to other bytes.
            string tampered = (text[0] == 'C' ? 'D' : 'C') + text.Substring(1);
            // TryParse accepts the tampered text, so only IsValid catches the change.
            Assert.True(_factory.TryParse(tampered, out IMachineId parsed));
            Assert.False(parsed.IsValid);

            // A text of two colon-separated fields does not parse.
            Assert.False(_factory.TryParse("only:two", out _));
            Assert.Throws<ArgumentException>(() => _factory.Generate("host1", new byte[39]));
        }
    }
}
