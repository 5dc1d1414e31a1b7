using System;
using System.IO;
using TelveVo.Licensor;
using Xunit;

namespace Security.Tests.Licensor
{
    /// <summary>
    /// Sessions of the licensor composed as the hosts compose it. Its settings folder is under
    /// LocalApplicationData, which Mono takes from XDG_DATA_HOME: each test points that at a
    /// folder of its own.
    /// </summary>
    public class LicensorSessionTests : IDisposable
    {
        /// <summary>
        /// Each test gets a folder of its own, so a configuration saved by one test is never loaded
        /// by another.
        /// </summary>
        private readonly string _dataHome = Path.Combine(Path.GetTempPath(), "licensor-tests-" + Guid.NewGuid().ToString("N"));

        public LicensorSessionTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        public void Dispose()
        {
            // Directory.Delete throws on a missing folder, and a test that never saves anything
            // may leave none.
            if (Directory.Exists(_dataHome))
            {
                Directory.Delete(_dataHome, true);
            }
        }

        [Fact]
        public void StandaloneSessionStartsRefusesLicensesAndTerminates()
        {
            using (var licensor = LicensorHost.Compose().GetExportedValue<ILicensor>())
            {
                int changes = 0;
                licensor.IsInitializedChanged += (sender, args) => changes++;
                // The store refuses use before Initialize.
                Assert.Throws<InvalidOperationException>(() => licensor.LicenseStore.GetAllLicenses(LicenseLocations.Held));

                licensor.Initialize(LicensorSessionSettings.DefaultSettings);
                Assert.True(licensor.IsInitialized);
                // ThrowsAny also accepts types derived from LicenseException; an empty store
                // grants nothing.
                Assert.ThrowsAny<LicenseException>(() => licensor.RequestLicense(NetworkServerMode.UseAlways, "Feature", "1.0"));
                Assert.ThrowsAny<LicenseException>(() => licensor.LicenseStore.AddLicense("NOT-A-LICENSE-CODE"));
                Assert.Empty(licensor.LicenseStore.GetAllLicenses(LicenseLocations.Held));
                Assert.Empty(licensor.LicenseStore.GetInfoForAllFeatures(LicenseLocations.Held));

                licensor.Terminate();
                Assert.False(licensor.IsInitialized);
                // One change is raised by Initialize and one by Terminate; the handler is added
                // before Initialize so that both are counted.
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void NetworkServerManagerStartsAsTheBootstrapperStartsIt()
        {
            // The contract name picks the network-server export instead of the default licensor.
            using (var licensor = LicensorHost.Compose().GetExportedValue<ILicensor>("TelveVoNetworkLicenseServer"))
            {
                int changes = 0;
                licensor.IsInitializedChanged += (sender, args) => changes++;
                var settings = LicensorSessionSettings.DefaultSettings;
                settings.NetworkServerTimeoutInterval = TimeSpan.FromSeconds(45);
                // The trace file goes under the test's folder, so Dispose removes it.
                settings.TraceFilePath = Path.Combine(_dataHome, "trace_bootstrapper.log");
                settings.TraceLevel = TraceLevels.Error | TraceLevels.Information;

                ((INetworkServer)licensor).Initialize(27001, settings);
                Assert.True(licensor.IsInitialized);
                Assert.Equal(TimeSpan.FromSeconds(45), licensor.SessionSettings.NetworkServerTimeoutInterval);
                Assert.Equal(27001, licensor.LicenseStore.NetworkServerPort);
                Assert.ThrowsAny<LicenseException>(() => ((ILicenseStoreInternal)licensor.LicenseStore).AddLicense("NOT-A-LICENSE-CODE"));

                ((INetworkServer)licensor).Terminate();
                Assert.False(licensor.IsInitialized);
                Assert.Equal(2, changes);
            }
        }

        [Fact]
        public void ConfigurationSavedByOneLicensorIsLoadedByANewOne()
        {
            using (var licensor = LicensorHost.Compose().GetExportedValue<ILicensor>())
            {
                licensor.Initialize(LicensorSessionSettings.DefaultSettings);
                licensor.LicenseStore.ConfigureNetworkServer(true, "localhost", 27002);
                licensor.LicenseStore.SaveConfiguration();
                licensor.Terminate();
            }

            using (var licensor = LicensorHost.Compose().GetExportedValue<ILicensor>())
            {
                licensor.Initialize(LicensorSessionSettings.DefaultSettings);
                ILicenseStore store = licensor.LicenseStore;
                Assert.True(store.IsNetworkServerUsed);
                Assert.Equal("localhost", store.NetworkServerHost);
                Assert.Equal(27002, store.NetworkServerPort);

                IServerInfo serverInfo = store.GetServerInfo();
                Assert.Equal("localhost", serverInfo.HostName);
                // The server info reports the store's own code version.
                Assert.Equal(store.CodeVersion, serverInfo.ServerVersion);
                licensor.Terminate();
            }
        }
    }
}
