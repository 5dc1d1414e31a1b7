using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using VcLicenseServerData;
using VcLicenseServerModule;

namespace VcLicenseRenewalService
{
    /// <summary>
    /// Runs one renewal pass: waits for both license servers to report their state, then renews
    /// keys or only warns, writing each step to the event log.
    /// </summary>
    class LicenseRenewalHelper
    {
        public const int UpdateIntervalMillis = 60000;

        public const int RenewTimeoutPeriodCount = 30;

        public static readonly TimeSpan ConnectionCheckTimeout = TimeSpan.FromMinutes(5.0);

        private LicenseManager _manager;

        private CompositionContainer _compositionContainer;

        private SemaphoreSlim _taskLock = new SemaphoreSlim(1, 1);

        private TaskCompletionSource<bool> _localCheckCompletionSource;

        private TaskCompletionSource<bool> _remoteCheckCompletionSource;

        public LicenseRenewalHelper()
        {
            var catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(LicenseManager).Assembly));
            // IntPtr is 4 bytes in a 32-bit process, so the licensor DLL matching the process
            // bitness is loaded from the application directory.
            int ptrSize = Marshal.SizeOf(typeof(IntPtr));
            string vcDllFilePath = Path.Combine(new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).FullName,
                ptrSize == 4 ? "VcLicensor32.dll" : "VcLicensor64.dll");
            catalog.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFile(vcDllFilePath)));
            // The container supplies both the LicenseManager and the named licensor export used
            // below.
            _compositionContainer = new CompositionContainer(catalog);
        }

        public async Task RenewNetworkKeys()
        {
            try
            {
                // Started before the lock is taken, so the 30 minute limit also counts any time
                // spent waiting for the lock.
                Task timeoutTask = Task.Delay(1800000);  // 30 min
                // Held while the completion sources are created and the handlers attached, so a
                // state change raised early waits until setup is finished.
                await _taskLock.WaitAsync();
                try
                {
                    EventLog.WriteEntry("VcLicenseRenewalService", "Starting license renewal check.",
                        EventLogEntryType.Information, 15500);  
                    _manager = _compositionContainer.GetExportedValue<LicenseManager>();
                    _manager.LogName = "renewal";
                    _manager.LicensorSource = () => _compositionContainer.GetExportedValue<TelveVo.Licensor.ILicensor>("TelveVoNetworkLicenseServer");
                    _localCheckCompletionSource = new TaskCompletionSource<bool>();
                    _remoteCheckCompletionSource = new TaskCompletionSource<bool>();
                    // A server that is already available may raise no change event, so its result
                    // is set here; the handlers use TrySetResult because a later event could
                    // otherwise throw on a completed source.
                    if (_manager.RemoteServerState == ServerState.Available)
                        _remoteCheckCompletionSource.SetResult(true);
                    if (_manager.LocalServerState == ServerState.Available)
                        _localCheckCompletionSource.SetResult(true);
                    _manager.LocalServerStateChanged += _manager_LocalServerStateChanged;
                    _manager.RemoteServerStateChanged += _manager_RemoteServerStateChanged;
                    _manager.UpdateErrorOccurred += _manager_UpdateErrorOccurred;
                    _manager.InitLicenseData();
                    _manager.StartConnectionCheck(ConnectionCheckTimeout);
                }
                finally
                {
                    // Released before waiting, because the state-change handlers take the same
                    // lock to complete the sources.
                    _taskLock.Release();
                }
                // wait for manager to indicate process has been completed or timed out
                Task allChecks = Task.WhenAll(_localCheckCompletionSource.Task, _remoteCheckCompletionSource.Task);
                // Renewal is attempted only when both checks succeed; if only the local check
                // succeeded, keys are still reported but not renewed.
                Task waitCompleted = await Task.WhenAny(allChecks, timeoutTask);
                if (waitCompleted == allChecks && _localCheckCompletionSource.Task.Result && _remoteCheckCompletionSource.Task.Result)
                    await CheckRenew(true);
                else if (_localCheckCompletionSource.Task.IsCompleted && _localCheckCompletionSource.Task.Result)
                    await CheckRenew(false);
                else if (waitCompleted != allChecks)
                    EventLog.WriteEntry("VcLicenseRenewalService", "Renewal failed, operation timed out.", EventLogEntryType.Warning, 25550);
            }
            catch (Exception ex)
            {
                // All failures end up in the event log rather than propagating, so the process
                // exits normally either way.
                string msg = string.Format("Unexpected error occurred during renewal check: {0} \n\n{1}", ex.Message, ex.StackTrace);
                EventLog.WriteEntry("VcLicenseRenewalService", msg, EventLogEntryType.Error, 35558);
            }
            finally
            {
                if (_manager != null)
                    DisposeManager();
            }
        }

        /// <summary>
        /// Detaches the handlers before disposing so no late state event reaches a null or disposed
        /// manager.
        /// </summary>
        private void DisposeManager()
        {
            _manager.LocalServerStateChanged -= _manager_LocalServerStateChanged;
            _manager.RemoteServerStateChanged -= _manager_RemoteServerStateChanged;
            _manager.UpdateErrorOccurred -= _manager_UpdateErrorOccurred;
            _manager.Dispose();
            _manager = null;
        }

        /// <summary>
        /// States other than the ones listed leave the remote source incomplete, and the timeout
        /// then decides the outcome.
        /// </summary>
        private void _manager_RemoteServerStateChanged(object sender, ServerStateChangedArgs e)
        {
            // Blocking Wait is used because event handlers are synchronous; it blocks until the
            // setup or a CheckRenew pass releases the lock.
            _taskLock.Wait();
            try
            {
                if (e.ServerState == ServerState.Available)
                {
                    _remoteCheckCompletionSource.TrySetResult(true);
                    return;
                }
                if (e.ServerState == ServerState.NotRunning || e.ServerState == ServerState.Disabled || e.ServerState == ServerState.LicenseMissing)
                {
                    EventLog.WriteEntry("VcLicenseRenewalService", "Cannot renew because online connection to VC server is not available.",
                        EventLogEntryType.Warning, 25552);
                    _remoteCheckCompletionSource.TrySetResult(false);
                }
            }
            finally
            {
                _taskLock.Release();
            }
        }

        /// <summary>
        /// Not running is logged as information because nothing needs renewing then; disabled or a
        /// missing license is logged as a warning.
        /// </summary>
        private void _manager_LocalServerStateChanged(object sender, ServerStateChangedArgs e)
        {
            _taskLock.Wait();
            try
            {
                if (e.ServerState == ServerState.Available)
                {
                    _localCheckCompletionSource.TrySetResult(true);
                    return;
                }
                if (e.ServerState == ServerState.NotRunning)
                {
                    EventLog.WriteEntry("VcLicenseRenewalService", 
                        "No renewal because local license server is not running.", 
                        EventLogEntryType.Information, 15555);
                    _localCheckCompletionSource.TrySetResult(false);
                    return;
                }
                if (e.ServerState == ServerState.Disabled || e.ServerState == ServerState.LicenseMissing)
                {
                    EventLog.WriteEntry("VcLicenseRenewalService", 
                        "Cannot renew because local license server is not available.",
                        EventLogEntryType.Warning, 25553);
                    _localCheckCompletionSource.TrySetResult(false);
                }
            }
            finally
            {
                _taskLock.Release();
            }
        }

        /// <summary>
        /// Maps the manager's error level to an event type and ID; any level other than Info or
        /// Warning is logged as an error.
        /// </summary>
        private void _manager_UpdateErrorOccurred(object sender, VcLicenseServerModule.ErrorEventArgs e)
        {
            int id;
            EventLogEntryType entryType;
            string prefix;
            switch (e.ErrorLevel)
            {
                case ErrorLevel.Info:
                    id = 15557;
                    entryType = EventLogEntryType.Information;
                    prefix = "Updating license info:\n\n";
                    break;
                case ErrorLevel.Warning:
                    id = 25556;
                    entryType = EventLogEntryType.Warning;
                    prefix = "Warning occurred when updating license info:\n\n";
                    break;
                default:
                    id = 35551;
                    entryType = EventLogEntryType.Error;
                    prefix = "Error occurred when updating license info:\n\n";
                    break;
            }
            EventLog.WriteEntry("VcLicenseRenewalService", prefix + e.ErrorMessage, entryType, id);
        }

        /// <summary>
        /// With tryToRenew false, or with auto-renewal off, keys due soon are only listed in a
        /// warning.
        /// </summary>
        private async Task CheckRenew(bool tryToRenew)
        {
            // lock against update and other check calls
            await _taskLock.WaitAsync();
            try
            {
                DateTime today = DateTime.Today;
                int validatedCount = 0, deactivatedCount = 0, activatedCount = 0, permissionCount = 0, renewedCount = 0, failedCount = 0;
                Tuple<string, DateTime>[] keysNeedingRenewal;
                // At least one day, so a period of zero or less still looks one day ahead.
                int renewLimitDays = Math.Max(1, _manager.LicenseData.AutoRenewLicensePeriod);
                bool doRenew = tryToRenew && _manager.LicenseData.AutoRenewLicensesOnline;
                // Pair each key's code with the end date of its renewal (or activation) period
                DateTime renewLimit = today.AddDays(renewLimitDays);
                LicenseData data = _manager.LicenseData.ReadDataOrThrow();
                // Selects keys that do not expire before the limit, whose period has already
                // started and ends before the limit; renewal dates win over activation dates when
                // present.
                keysNeedingRenewal = data.ProductKeys
                    .Where(pk => pk.RowState != System.Data.DataRowState.Deleted &&
                         (pk.IsExpirationDateNull() || pk.ExpirationDate >= renewLimit) &&
                          (!pk.IsServerInfoRenewalStartNull() ? pk.ServerInfoRenewalStart < today : !pk.IsServerInfoActivationStartNull() && pk.ServerInfoActivationStart < today) &&
                          (!pk.IsServerInfoRenewalEndNull() ? pk.ServerInfoRenewalEnd < renewLimit : !pk.IsServerInfoActivationEndNull() && pk.ServerInfoActivationEnd < renewLimit))
                    .Select(pk => Tuple.Create(pk.Code, pk.IsServerInfoRenewalEndNull()? pk.ServerInfoActivationEnd : pk.ServerInfoRenewalEnd))
                    .ToArray();
                if (doRenew)
                {
                    // Each step rereads the license data, because the previous batch changes it.
                    if (keysNeedingRenewal.Any())
                    {
                        // re-validate and update renewal dates just before renewing
                        LicenseData d = _manager.LicenseData.ReadDataOrThrow();
                        string[] keysToValidate = _manager.GetKeysToValidate(d,
                            keysNeedingRenewal.Select(k => k.Item1));
                        await _manager.ValidateBatch(keysToValidate, null,
                            (key, ix, tot, err) =>
                            {
                                if (MakeLogEntry("validate", key, err))
                                    validatedCount++;
                                else
                                    failedCount++;
                            }, (key, ix, tot, err) => true);
                        LicenseData d2 = _manager.LicenseData.ReadDataOrThrow();
                        var batch = _manager.GetKeyBatch(d2, BatchOperation.RenewOnline,
                            keysNeedingRenewal.Select(k => k.Item1), today);
                        await _manager.RenewBatch(batch.KeysToRenew, null,
                            (key, ix, tot, err) =>
                            {
                                if (MakeLogEntry("renew", key, err))
                                    renewedCount++;
                                else
                                    failedCount++;
                            }, (key, ix, tot, err) => true);
                        LicenseData d3 = _manager.LicenseData.ReadDataOrThrow();
                        // Deactivation permission is requested before DeactivateBatch, which
                        // confirms offline only.
                        string[] keysToGetPermission = _manager.GetKeysToGetPermission(d3, batch.KeysToDeactivate, today);
                        await _manager.GetPermissionBatch(keysToGetPermission, null,
                            (key, ix, tot, err) =>
                            {
                                if (MakeLogEntry("obtain", key, err, "deactivation permission"))
                                    permissionCount++;
                                else
                                    failedCount++;
                            }, (key, ix, tot, err) => true);
                        await _manager.DeactivateBatch(batch.KeysToDeactivate, DeactivationConfirmationMode.OfflineOnly, null,
                            (key, ix, tot, err) =>
                            {
                                if (MakeLogEntry("deactivate", key, err))
                                    deactivatedCount++;
                                else
                                    failedCount++;
                            }, (key, ix, tot, err) => true);
                        // Activation runs last, after the old activations have been deactivated.
                        await _manager.ActivateBatch(batch.KeysToActivate, null,
                            (key, ix, tot, err) =>
                            {
                                if (MakeLogEntry("activate", key, err))
                                    activatedCount++;
                                else
                                    failedCount++;
                            }, (key, ix, tot, err) => true);
                    }
                    int logID = 15501;
                    string msg;
                    // Activations count as renewals in the summary; deactivations and permissions
                    // are counted but not reported.
                    if (failedCount > 0 && ((renewedCount + activatedCount) > 0))
                        msg = string.Format("Renewal completed; {0} product keys renewed, {1} errors.", renewedCount + activatedCount, failedCount);
                    else if (failedCount > 0)
                        msg = string.Format("No keys renewed; {0} errors", failedCount);
                    else if ((renewedCount + activatedCount) > 0)
                        msg = string.Format("Renewal completed; {0} product keys renewed.", renewedCount + activatedCount);
                    else
                        msg = "Renewal completed; no keys needed renewal.";
                    EventLogEntryType type = failedCount > 0 ? EventLogEntryType.Warning : EventLogEntryType.Information;
                    if (type == EventLogEntryType.Warning)
                        logID += 10000;
                    EventLog.WriteEntry("VcLicenseRenewalService", msg, type, logID);
                }
                else
                {
                    if (keysNeedingRenewal.Any())
                    {
                        // warn of key(s) needing renewal
                        var sb = new StringBuilder();
                        sb.AppendLine("Product key renewal needed soon");
                        sb.AppendLine();
                        sb.AppendLine("Product key:\t\tRenewal needed:");
                        foreach (Tuple<string, DateTime> k in keysNeedingRenewal)
                        {
                            string pk = TelveVo.Licensor.Utility.K30.FormatKey(k.Item1);
                            string exp = $"{k.Item2:yyyy-MM-dd}";
                            sb.AppendLine($"{pk}\t{exp}");
                        }
                        EventLog.WriteEntry("VcLicenseRenewalService", sb.ToString(), EventLogEntryType.Warning, 25559);
                    }
                }
            }
            finally
            {
                _taskLock.Release();
            }
        }

        private bool MakeLogEntry(string op, string keyString, string result, string prop = null)
        {
            var sb = new StringBuilder();
            EventLogEntryType type;
            int logID = 15554;
            bool isSuccess;
            // For example "renew" becomes "renewed" and "deactivate" becomes "deactivated".
            string opEd = op + (op.EndsWith("e") ? "d" : "ed");
            // Only an empty result string counts as success; any other text is logged as the
            // failure reason.
            if (result == "")
            {
                if (string.IsNullOrEmpty(prop))
                    sb.AppendLine($"Product key {TelveVo.Licensor.Utility.K30.FormatKey(keyString)} {opEd}.");
                else
                    sb.AppendLine($"Product key {TelveVo.Licensor.Utility.K30.FormatKey(keyString)} {prop} {opEd}.");
                type = EventLogEntryType.Information;
                isSuccess = true;
            }
            else
            {
                if (string.IsNullOrEmpty(prop))
                    sb.AppendLine($"Unable to {op} product key {TelveVo.Licensor.Utility.K30.FormatKey(keyString)}.");
                else
                    sb.AppendLine($"Unable to {op} {prop} for product key {TelveVo.Licensor.Utility.K30.FormatKey(keyString)}.");
                sb.AppendLine(result);
                type = EventLogEntryType.Warning;
                logID += 10000;
                isSuccess = false;
            }
            EventLog.WriteEntry("VcLicenseRenewalService", sb.ToString(), type, logID);
            return isSuccess;
        }
    }
}
