using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Security.Tests.ServerModule;
using TelveVo.Licensor.Utility;
using VcLicenseServerData;
using Xunit;

namespace Security.Tests.Renewal
{
    /// <summary>
    /// The store, the licensor's settings and Mono's local event log go to a folder of the test's
    /// own; the activation service's stand-in listens on a free port.
    /// </summary>
    public class RenewalPassTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own folder, so the store, the licensor settings and the event log
        /// start empty.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "Renewal" + Guid.NewGuid().ToString("N"));

        public RenewalPassTests()
        {
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, Path.Combine(_folder, "data"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_folder, "licensor"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_folder, "log"));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, null);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// For end = 0 the dates are today - 365, today, today - 30 and today; for end = 100 they
        /// are today - 265, today + 100, today + 70 and today + 100.
        /// </summary>
        private static void AddKeysDueTodayAndIn100Days()
        {
            DateTime today = DateTime.Today;
            using (var writer = new AccessContext(AccessType.WriteAccess))
            {
                writer.AutoRenewLicensesOnline = true;
                writer.ServerInfo = new LicenseServerInfo { ExePath = "VcLicenseServer", ComputerId = "computer-1" };
                // Renewal periods of 30 days that end today (due) and in 100 days (not due).
                writer.WriteDataOrThrow(data =>
                {
                    foreach (int end in new[] { 0, 100 })
                        data.ProductKeys.AddProductKeysRow(K30.FilterKey(LicenseKey.MakeKey(3100u + (uint)end)), null, 1, today.AddYears(2),
                            false, false, "LicenseTelvevoNet", today, today.AddDays(end - 365), today.AddDays(end), today.AddDays(end - 30),
                            today.AddDays(end), 365, today, today);
                });
            }
        }

        [Fact]
        public void PassOverOneKeyDueAndOneNotCountsOneRefusedRenewal()
        {
            AddKeysDueTodayAndIn100Days();
            int port = RequestWriterTests.FreePort();
            RequestWriterTests.UsePort(port);

            // The hosts are opened before the pass runs and closed only after its entry point
            // returns.
            using (ActivationService.Program.Start(port, new ActivationService.ClientService()))
                Assembly.Load("VcLicenseRenewalService").EntryPoint.Invoke(null, null);

            var entries = new EventLog("Application").Entries.Cast<EventLogEntry>().ToArray();
            Assert.Equal("No keys renewed; 1 errors", entries.Last().Message.TrimEnd());
            Assert.Equal(25501, entries.Last().InstanceId);
        }

        [Fact]
        public void PassWithoutTheActivationServiceOnlyWarnsOfTheKeyDue()
        {
            AddKeysDueTodayAndIn100Days();
            // Nothing listens on the free port, so the pass cannot reach the activation service.
            RequestWriterTests.UsePort(RequestWriterTests.FreePort());

            Assembly.Load("VcLicenseRenewalService").EntryPoint.Invoke(null, null);

            var ids = new EventLog("Application").Entries.Cast<EventLogEntry>().Select(e => e.InstanceId).ToArray();
            // Exactly these three entries, in this order; no refusal count is logged, unlike the
            // pass above.
            Assert.Equal(new long[] { 15500, 25552, 25559 }, ids);
        }
    }
}
