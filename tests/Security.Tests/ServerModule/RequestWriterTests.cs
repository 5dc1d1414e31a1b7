using System;
using System.Configuration;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Configuration;
using VcLicenseServerModule;
using Xunit;

namespace Security.Tests.ServerModule
{
    public class RequestWriterTests
    {
        /// <summary>
        /// Moves the configured endpoints (the renewal program's app.config, which point at
        /// 127.0.0.1) to the port of this test's stand-in. Mono leaves the loaded section writable.
        /// </summary>
        internal static void UsePort(int port)
        {
            var section = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            foreach (ChannelEndpointElement endpoint in section.Endpoints)
            {
                Assert.Equal("127.0.0.1", endpoint.Address.Host);
                endpoint.Address = new UriBuilder(endpoint.Address) { Port = port }.Uri;
            }
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void RequestReachesTheServiceInChunksAndComesBackWhole()
        {
            int port = FreePort();
            UsePort(port);
            // 5000 characters cycling a to z, so a lost, repeated or reordered chunk shows up when
            // the chunks are joined again.
            string text = new string(Enumerable.Range(0, 5000).Select(i => (char)('a' + i % 26)).ToArray());
            var service = new ActivationService.ClientService();
            RequestWriter writer;
            // The chunks are checked only after the writer and the service are both disposed, so
            // everything written must have arrived by then.
            using (ActivationService.Program.Start(port, service))
            using (writer = new RequestWriter("computer"))
            {
                writer.Write(text);
            }

            // Failed and Error are read after Dispose, so both must keep their values; Error
            // becomes the assertion message.
            Assert.False(writer.Failed, writer.Error);
            string[] chunks = service.GetChunks(writer.RequestId);
            // 5000 characters in 2048-character chunks: 2048 + 2048 + 904 = 5000.
            Assert.Equal(new[] { 2048, 2048, 904 }, chunks.Select(c => c.Length));
            Assert.Equal(text, string.Concat(chunks));

            // With the service gone, the writer reports the network error instead of throwing.
            using (writer = new RequestWriter("computer"))
            {
                writer.Write('x');
            }
            Assert.True(writer.Failed);
            // Only the numeric prefix of the error is fixed; the text after it is not checked.
            Assert.StartsWith("5751:", writer.Error);
        }
    }
}
