using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Security.Tests.Licensor;
using TelveVo.Licensor;
using TelveVo.Licensor.Utility;
using VcLicenseServerData;
using VcLicenseServerModule;
using Xunit;

namespace Security.Tests.ServerModule
{
    /// <summary>
    /// The manager composed as the renewal program composes it, with the licensor's stand-in and
    /// the activation service's stand-in on a free port. The store and the licensor's settings go to
    /// folders of the test's own.
    /// </summary>
    public class LicenseManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "LicenseManager" + Guid.NewGuid().ToString("N"));
        private readonly IDisposable _service;
        private readonly CompositionContainer _container;
        private readonly LicenseManager _manager;

        public LicenseManagerTests()
        {
            // The store and the licensor's settings get separate subfolders of the test folder, so
            // both are removed with it.
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, Path.Combine(_folder, "data"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_folder, "licensor"));
            // Requests are pointed at the port before the service starts on it, so client and
            // service agree.
            int port = RequestWriterTests.FreePort();
            RequestWriterTests.UsePort(port);
            _service = ActivationService.Program.Start(port, new ActivationService.ClientService());

            var catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(LicenseManager).Assembly));
            catalog.Catalogs.Add(LicensorHost.Catalog());
            _container = new CompositionContainer(catalog);
            _manager = _container.GetExportedValue<LicenseManager>();
            _manager.LogName = "test";
            // The licensor is fetched from the container by its contract name each time the
            // manager asks for it.
            _manager.LicensorSource = () => _container.GetExportedValue<ILicensor>("TelveVoNetworkLicenseServer");
            // LicenseData exists only after InitLicenseData, so ServerInfo is set after it.
            _manager.InitLicenseData();
            // As the license server's plug-in records it at the server's start.
            _manager.LicenseData.ServerInfo = new LicenseServerInfo { ExePath = "VcLicenseServer", ComputerId = "computer-1" };
        }

        public void Dispose()
        {
            // Everything that uses the folders is disposed before the variables are cleared and
            // the folder is deleted.
            _manager.Dispose();
            _container.Dispose();
            _service.Dispose();
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A new read context shows what reached the store, not the manager's in-memory copy.
        /// </summary>
        private static LicenseData Stored()
        {
            using (var reader = new AccessContext(AccessType.Read))
                return reader.ReadDataOrThrow();
        }

        [Fact]
        public async Task ProductKeyIsAddedOnceAndOnlyWithItsCheckDigit()
        {
            string key = K30.FilterKey(LicenseKey.MakeKey(3001u));
            // The first 15 characters are kept and the check character is swapped for another
            // digit.
            string wrongCheck = key.Substring(0, 15) + (key[15] == '0' ? '1' : '0');

            // An empty string means the key was added; the formatted form is accepted.
            Assert.Equal("", await _manager.AddProductKey(K30.FormatKey(key)));
            // The unformatted form of the same key is refused, because both forms filter to the
            // same stored code.
            Assert.StartsWith("5755:", await _manager.AddProductKey(key));
            Assert.StartsWith("5754:", await _manager.AddProductKey(wrongCheck));
            Assert.Equal(new[] { key }, Stored().ProductKeys.Select(pk => pk.Code));
        }

        [Fact]
        public async Task ActivationIsRefusedOnlineAndRequestedOfflineThroughAFile()
        {
            string key = K30.FilterKey(LicenseKey.MakeKey(3002u));
            await _manager.AddProductKey(key);
            var failures = new List<string>();
            string after = null;

            // Both callbacks receive the same result string, and the batch as a whole reports
            // failure.
            Assert.False(await _manager.ActivateBatch(new[] { key }, null, (k, ix, tot, result) => after = result,
                (k, ix, tot, result) => { failures.Add(result); return false; }));
            Assert.Equal(ActivationService.NetworkClientService.Refusal, Assert.Single(failures));
            Assert.Equal(failures[0], after);
            var stored = Stored().ProductKeys.Single();
            // A refused activation leaves no activation start and no codes in the store.
            Assert.True(stored.IsServerInfoActivationStartNull());
            Assert.Empty(stored.GetLicenseCodesRows());

            string file = Path.Combine(_folder, "request.dat");
            Assert.Equal("", await _manager.SaveActivationRequest(K30.FormatKey(key), file));
            var request = new SfntStringFilter().DecodeStringMap(File.ReadAllText(file));
            // The computer id comes from the ServerInfo set in the constructor, and the key goes
            // into the request in filtered form.
            Assert.Equal(("activation", "computer-1", key), (request["request"], request["computerId"], request["productKey"]));
        }

        [Fact]
        public async Task WriteLicenseDataSavesAChangeAndDropsOneThatFails()
        {
            // An empty result keeps the change; a returned error discards the change made in the
            // same callback.
            Assert.Equal("", await _manager.WriteLicenseData(data =>
            {
                data.Groups.AddGroupsRow("Design");
                return "";
            }));
            Assert.Equal("5426: A group with that name already exists.", await _manager.WriteLicenseData(data =>
            {
                data.Groups.AddGroupsRow("Design");
                return "5426: A group with that name already exists.";
            }));
            Assert.Equal(new[] { "Design" }, Stored().Groups.Select(g => g.Name));
        }

        [Fact]
        public void ConnectionCheckReportsBothServersFromAnotherThread()
        {
            // TrySetResult, because the state events may fire more than once during the wait.
            var local = new TaskCompletionSource<(ServerState, int)>();
            var remote = new TaskCompletionSource<(ServerState, int)>();
            _manager.LocalServerStateChanged += (s, e) => local.TrySetResult((e.ServerState, Thread.CurrentThread.ManagedThreadId));
            _manager.RemoteServerStateChanged += (s, e) => remote.TrySetResult((e.ServerState, Thread.CurrentThread.ManagedThreadId));

            // The first check must report within the 60-second wait although the interval is 5
            // minutes.
            _manager.StartConnectionCheck(TimeSpan.FromMinutes(5));

            Assert.True(Task.WaitAll(new Task[] { local.Task, remote.Task }, 60000));
            int thread = Thread.CurrentThread.ManagedThreadId;
            // The handlers must run on a thread other than the test's.
            Assert.Equal((ServerState.Available, true), (local.Task.Result.Item1, local.Task.Result.Item2 != thread));
            Assert.Equal((ServerState.Available, true), (remote.Task.Result.Item1, remote.Task.Result.Item2 != thread));
            Assert.Equal("9.8.0", _manager.LocalServerVersion);
        }
    }
}
