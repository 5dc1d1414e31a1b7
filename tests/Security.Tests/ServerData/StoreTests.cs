using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TelveVo.Licensor;
using VcLicenseServerData;
using Xunit;

namespace Security.Tests.ServerData
{
    /// <summary>
    /// Each test points the store at a folder of its own through the data-folder variable.
    /// </summary>
    public class StoreTests : IDisposable
    {
        /// <summary>
        /// A new folder per test instance, so stores from earlier runs are never read back.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ServerData" + Guid.NewGuid().ToString("N"));

        public StoreTests()
        {
            // The variable is set before any AccessContext is created, so every store file,
            // including the data file replaced later, lands in this folder.
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, _folder);
        }

        public void Dispose()
        {
            // The variable is cleared before the folder goes, so later code cannot resolve paths
            // into a deleted folder.
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void DataWrittenThroughOneContextIsReadBackByANewOne()
        {
            var granted = new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc);
            byte[] storedHash;
            using (var writer = new AccessContext(AccessType.WriteAccess))
            {
                writer.WriteDataOrThrow(data =>
                {
                    var product = data.Products.AddProductsRow("Suite");
                    var feature = data.Features.AddFeaturesRow("Editor", "1.0", 0, true, 5, 0);
                    data.ProductFeatures.AddProductFeaturesRow(product, feature);
                    var key = data.ProductKeys.AddProductKeysRow("KEY", product, 3, granted, false, false, "", granted, granted, granted,
                        granted, granted, 0, granted, granted);
                    // LicenseServer is left null on purpose; the read-back checks that null
                    // survives the round trip.
                    key.SetLicenseServerNull();
                    var client = data.Clients.AddClientsRow("HOST", "machine", "10.0.0.5", true, "", granted, "machine");
                    data.ClientFeatures.AddClientFeaturesRow(client, feature, granted, 60, granted).SetReleaseDateNull();
                    data.ClientAssignedProductKeys.AddClientAssignedProductKeysRow(client, key, granted);
                });
                // These settings are set on the context, outside the data callback; the empty
                // write after them yields the hash that a fresh reader must report.
                writer.ServerPort = 6000;
                writer.Tracing = TraceLevels.Error | TraceLevels.Information;
                writer.IsGroupAccessControlEnabled = true;
                (_, storedHash, _) = writer.WriteData(data => { });
            }

            using (var reader = new AccessContext(AccessType.Read))
            {
                var (data, hash, error) = reader.ReadData();
                // Success is reported as an empty error string, not null.
                Assert.Equal("", error);
                Assert.Equal(storedHash, hash);

                var product = data.Products.Single();
                // Ids start at 1.
                var client = data.Clients.FindById(1);
                var feature = product.GetProductFeaturesRows().Single().FeaturesRow;
                Assert.Equal(("Editor", "1.0", 5), (feature.Name, feature.Version, feature.TotalCount));
                var clientFeature = client.GetClientFeaturesRows().Single();
                Assert.Same(feature, clientFeature.FeaturesRow);
                Assert.Equal(granted, clientFeature.GrantDate);
                Assert.True(clientFeature.IsReleaseDateNull());
                var key = client.GetClientAssignedProductKeysRows().Single().ProductKeysRow;
                Assert.Same(product, key.ProductsRow);
                Assert.True(key.IsLicenseServerNull());
                Assert.Equal("HOST", client.HostName);

                Assert.Equal(6000, reader.ServerPort);
                Assert.Equal(TraceLevels.Error | TraceLevels.Information, reader.Tracing);
                Assert.True(reader.IsGroupAccessControlEnabled);
                // A setting that was never written reads back as -1.
                Assert.Equal(-1, reader.MaximumCommuterLicensePercentage);

                // Ids go on after the highest stored one.
                reader.WriteDataOrThrow(d => Assert.Equal(2, d.Clients.AddClientsRow("NEXT", null, null, true, null, granted, null).Id));
            }
        }

        [Fact]
        public async Task ASecondWriterIsKeptOutWhileAWriteAccessContextIsOpen()
        {
            using (var writer = new AccessContext(AccessType.WriteAccess))
            {
                // A second write-access context fails at construction while the first is open.
                Assert.Throws<InvalidOperationException>(() => new AccessContext(AccessType.WriteAccess));

                // Other contexts still write, one read-modify-write at a time.
                using (var reader = new AccessContext(AccessType.Read))
                {
                    Action<AccessContext> addTen = context =>
                    {
                        for (int i = 0; i < 10; i++)
                        {
                            context.WriteDataOrThrow(d => d.Products.AddProductsRow("P"));
                        }
                    };
                    // Both loops run on pool threads so their writes interleave; 20 products
                    // remain only if no write overwrote another.
                    await Task.WhenAll(Task.Run(() => addTen(writer)), Task.Run(() => addTen(reader)));
                    Assert.Equal(20, reader.ReadDataOrThrow().Products.Count());
                }
            }
            // Once the first context is disposed, write access can be taken again; the new context
            // is disposed at once.
            new AccessContext(AccessType.WriteAccess).Dispose();
        }

        [Fact]
        public void UsageIsLoggedOnlyWhenSwitchedOnAndUnreadableDataGivesAnError()
        {
            string log = Path.Combine(_folder, "logs", "usage.txt");
            var entry = new UsageLogEntry { EventType = LicenseUsageEventType.Release, Client = "HOST", FeatureName = "Editor" };
            using (var context = new AccessContext(AccessType.Read))
            {
                context.UsageLogPath = log;
                // Logging is off by default, so the entry is dropped and no file is created.
                context.AddUsageLogEntry(entry);
                Assert.False(File.Exists(log));

                context.IsUsageLogged = true;
                context.AddUsageLogEntry(entry);
                context.AddUsageLogEntry(entry);
                // Each entry is one line, with tab-separated fields that put the event type before
                // the client.
                Assert.Equal(2, File.ReadAllLines(log).Count(l => l.Contains("\tRelease\tHOST\t")));

                // A truncated data file makes ReadData return null data and a non-empty error
                // instead of throwing.
                File.WriteAllText(StoragePaths.GetCommonDataFilePath("LicenseData.xml"), "<LicenseData><Clients>");
                var (data, _, error) = context.ReadData();
                Assert.Null(data);
                Assert.NotEqual("", error);
            }
        }
    }
}
