using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using VcLicenseServerBootstrapper;
using VcLicenseServerData;
using Xunit;

namespace Security.Tests.Bootstrapper
{
    /// <summary>
    /// The store and Mono's local event log go to a folder of the test's own.
    /// </summary>
    public class BootstrapperServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, named by a
        /// 32-digit GUID with no hyphens.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Bootstrapper" + Guid.NewGuid().ToString("N"));

        public BootstrapperServiceTests()
        {
            // The environment is set before the test body opens any AccessContext, so the store
            // and the event log are created under the test's folder.
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, Path.Combine(_folder, "data"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_folder, "log"));
        }

        public void Dispose()
        {
            // Setting the variables to null removes them, so a later test class does not write
            // into this deleted folder.
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, null);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void StartWithTwoRefusedCodesWritesBootstrapperInfoAndAddsNone()
        {
            using (var writer = new AccessContext(AccessType.WriteAccess))
            {
                writer.WriteDataOrThrow(data =>
                {
                    var feature = data.Features.AddFeaturesRow("Editor", "1.0", 0, true, 1, 0);
                    data.LicenseCodes.AddLicenseCodesRow(feature, null, DateTime.Today, DateTime.Today, "", false, "REFUSED-ONE", DateTime.Today);
                    data.LicenseCodes.AddLicenseCodesRow(feature, null, DateTime.Today, DateTime.Today, "", false, "REFUSED-TWO", DateTime.Today);
                });
                // The mismatch flag is set to true here so that the assertion below shows that
                // starting the service turned it back to false.
                writer.BootstrapperInfo = new BootstrapperInfo { IsComputerIdMismatchDetected = true };
            }

            // As Mono's service host starts a service.
            typeof(ServiceBase).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(new BootstrapperService(), new object[] { new string[0] });

            using (var reader = new AccessContext(AccessType.Read))
            {
                // The setting is stored as text, so the cleared flag reads "False".
                Assert.Equal("False", reader.ReadDataOrThrow().Settings.Single(s => s.Name == "IsComputerIdMismatchDetected").Value);
            }
            var entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
            // Each of the two refused codes gives one warning, and the summary entry is written
            // last.
            Assert.Equal(2, entries.Count(e => e.EntryType == EventLogEntryType.Warning));
            Assert.Equal("Bootstrapping completed, 0 licenses added.", entries.Last().Message.TrimEnd());
        }
    }
}
