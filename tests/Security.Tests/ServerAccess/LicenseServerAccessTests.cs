using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using TelveVo.Licensor.Utility;
using VcLicenseServerAccess;
using VcLicenseServerData;
using Xunit;

// The data store's folder is a process-wide environment variable, so test classes run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Security.Tests.ServerAccess
{
    /// <summary>
    /// Calls the plug-in through ILicenseServerAccess as the native licence server does, with the
    /// store in a folder of the test's own; the manager's part is done through an AccessContext.
    /// </summary>
    public class LicenseServerAccessTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ServerAccess" + Guid.NewGuid().ToString("N"));
        private readonly ILicenseServerAccess _access = new LicenseServerAccess();
        private readonly AccessContext _manager;

        public LicenseServerAccessTests()
        {
            // The folder is set before the AccessContext and before Initialize, so both open the
            // test's store.
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, _folder);
            _manager = new AccessContext(AccessType.Read);
            // Suite and its two features are written before Initialize, so the plug-in finds them
            // when it starts.
            _manager.WriteDataOrThrow(data =>
            {
                var product = data.Products.AddProductsRow("Suite");
                foreach (var name in new[] { "Editor", "Viewer" })
                {
                    data.ProductFeatures.AddProductFeaturesRow(product, data.Features.AddFeaturesRow(name, "1.0", 1, true, 5, 0));
                }
            });
            _access.Initialize("VcLicenseServer");
        }

        public void Dispose()
        {
            // Both the plug-in and the context are closed before the folder they use is deleted.
            _access.Close();
            _manager.Dispose();
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// Arguments alternate key and value; an odd count throws IndexOutOfRangeException, and a
        /// repeated key keeps its last value.
        /// </summary>
        private static string Encode(params string[] pairs)
        {
            var map = new Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                map[pairs[i]] = pairs[i + 1];
            }
            return new SfntStringFilter().EncodeStringMap(map);
        }

        private int Map(string host, string machineId)
        {
            // Every client mapped here reports the same address, 10.0.0.5.
            return _access.GetMachineMapping(false, host, "10.0.0.5", Encode("machineId", machineId));
        }

        [Fact]
        public void AClientIsMappedOnceAndFoundAgain()
        {
            int id = Map("pc1", "M1");
            Assert.Equal(id, Map("pc1", "M1"));
            // The machine id decides the mapping: a new host name keeps the same client and
            // replaces the stored name.
            Assert.Equal(id, Map("renamed", "M1"));

            // Client data with an empty machine id maps by host name.
            int byHost = _access.GetMachineMapping(false, "pc2", "10.0.0.6", Encode("machineId", ""));
            // Lookup by host name ignores case, and the stored machine id is null rather than
            // empty.
            Assert.Equal(byHost, _access.GetMachineMapping(false, "PC2", "10.0.0.6", Encode("machineId", "")));

            var clients = _manager.ReadDataOrThrow().Clients.ToArray();
            Assert.Equal(new[] { ("RENAMED", "M1"), ("PC2", (string)null) },
                clients.Select(c => (c.HostName, c.IsMachineIdNull() ? null : c.MachineId)));
        }

        [Fact]
        public void AccessIsRefusedForADisabledClientAndPastAGroupsSeatLimit()
        {
            int disabled = Map("off", "M0"), first = Map("first", "M1"), second = Map("second", "M2");
            _manager.IsGroupAccessControlEnabled = true;
            _manager.WriteDataOrThrow(data =>
            {
                data.Clients.FindById(disabled).GrantLicense = false;
                var group = data.Groups.AddGroupsRow("Team");
                // Team may hold Editor for one of its clients at a time, as the checks below show.
                data.GroupFeatures.AddGroupFeaturesRow(group, data.Features.First(f => f.Name == "Editor"), 0, 1);
                data.GroupClients.AddGroupClientsRow(group, data.Clients.FindById(first));
                data.GroupClients.AddGroupClientsRow(group, data.Clients.FindById(second));
            });

            // A disabled client is refused before any group rule applies.
            Assert.False(_access.CheckFeatureLicensingAllowed(disabled, "Editor", "1.0", true, 5));
            Assert.True(_access.CheckFeatureLicensingAllowed(first, "Editor", "1.0", true, 5));
            _access.OnClientFeatureGranted(first, "user", false, "Editor", "1.0", 300, 1);

            // The seat is held by first, so second is refused while first is still allowed.
            Assert.False(_access.CheckFeatureLicensingAllowed(second, "Editor", "1.0", true, 4));
            Assert.True(_access.CheckFeatureLicensingAllowed(first, "Editor", "1.0", true, 4));
            // A feature that is not in the store is refused.
            Assert.False(_access.CheckFeatureLicensingAllowed(first, "Unknown", "1.0", true, 4));
        }

        [Fact]
        public void AGrantAndItsReleaseWriteClientFeaturesAndTheUsageLog()
        {
            string log = Path.Combine(_folder, "usage.log");
            _manager.UsageLogPath = log;
            _manager.IsUsageLogged = true;
            // The key belongs to Suite, the only product, which is why Single can be used.
            _manager.WriteDataOrThrow(data => data.ProductKeys.AddProductKeysRow("ABCDE-FGHJK-LMNPQ-R", data.Products.Single(), 2,
                DateTime.Today.AddYears(1), false, false, "", DateTime.Today, DateTime.Today, DateTime.Today.AddYears(1),
                DateTime.Today, DateTime.Today, 0, DateTime.Today, DateTime.Today));
            int client = Map("pc1", "M1");

            var answer = new SfntStringFilter().DecodeStringMap(_access.OnClientFeatureGranted(client, "user", false, "Editor", "1.0", 300, 1));
            Assert.Equal("Suite", answer["product"]);
            // The answer gives the key in its filtered form.
            Assert.Equal(K30.FilterKey("ABCDE-FGHJK-LMNPQ-R"), answer["activeKey"]);
            var granted = _manager.ReadDataOrThrow().ClientFeatures.Single();
            // The hold time comes from the grant; the release date stays null until the release.
            Assert.Equal((client, 300), (granted.ClientId, granted.HoldTime));
            Assert.True(granted.IsReleaseDateNull());

            _access.OnClientFeatureReleased(client, "user", "Editor", "1.0");
            Assert.False(_manager.ReadDataOrThrow().ClientFeatures.Single().IsReleaseDateNull());
            // Log fields are tab-separated; the first field is skipped and the next five are
            // compared, with the host in upper case.
            Assert.Equal(new[] { "Acquire\tPC1\tuser\tEditor\t1.0", "Release\tPC1\tuser\tEditor\t1.0" },
                File.ReadAllLines(log).Select(l => string.Join("\t", l.Split('\t').Skip(1).Take(5))));
        }

        [Fact]
        public void CheckOutThenCheckInCreateAndDeleteTheCommuterEntry()
        {
            int client = Map("pc1", "M1");
            // The grant is turned off first to show that a commuter entry overrides it.
            _manager.WriteDataOrThrow(data => data.Clients.FindById(client).GrantLicense = false);
            // Features are given as name$version and joined with '#'.
            string features = "Editor$1.0#Viewer$1.0";

            string answer = _access.ProcessUpdate("pc1", "10.0.0.5", "user",
                Encode("machineId", "M1", "command", "checkOut", "features", features, "days", "3"));
            Assert.Equal("Suite", new SfntStringFilter().DecodeStringMap(answer)["product"]);
            var entry = _manager.ReadDataOrThrow().CommuterClients.Single();
            // A check-out lasts to the end of its last day: 3 days gives today + 3 at 23:59:59,
            // which is 86399 = 24 * 3600 - 1 seconds.
            Assert.Equal((client, DateTime.Today.AddDays(3).AddSeconds(86399)), (entry.ClientId, entry.EndDate));
            // A commuter is let through though its grant is off.
            Assert.True(_access.CheckFeatureLicensingAllowed(client, "Viewer", "1.0", true, 1));

            // Check-in answers with an empty string and removes the entry, so the disabled grant
            // refuses again.
            Assert.Equal("", _access.ProcessUpdate("pc1", "10.0.0.5", "user", Encode("machineId", "M1", "command", "checkIn", "features", features)));
            Assert.Empty(_manager.ReadDataOrThrow().CommuterClients);
            Assert.False(_access.CheckFeatureLicensingAllowed(client, "Viewer", "1.0", true, 1));
        }

        [Fact]
        public void InstallRecordsBothServicesInTheStandIn()
        {
            string services = Path.Combine(_folder, "services.txt");
            Environment.SetEnvironmentVariable("WIN32STUB_SERVICES", services);
            string server = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VcLicenseServer.exe");
            string bootstrapper = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VcLicenseServerBootstrapper.exe");
            var installer = new LicenseServerInstaller { Context = new InstallContext() };
            installer.Context.Parameters["ServerPath"] = server;
            installer.Context.Parameters["BootstrapServerPath"] = bootstrapper;
            try
            {
                installer.Install(new Hashtable());
            }
            finally
            {
                Environment.SetEnvironmentVariable("WIN32STUB_SERVICES", null);
            }

            // Name, binary path, start type (2: automatic), dependencies, state (4: running).
            Assert.Equal(new[] {
                $"VcLicenseServer\t\"{server}\"\t2\t\t4",
                $"VcLicenseServerBootstrapper\t\"{bootstrapper}\"\t2\tVcLicenseServer\t4" },
                File.ReadAllLines(services).Select(l => string.Join("\t", l.Split('\t').Take(5))));
        }
    }
}
