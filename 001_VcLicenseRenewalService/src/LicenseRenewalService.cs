/*
 * Runs a Windows service that wakes once a minute and, when the scheduled renewal time has passed,
 * starts a renewal run: it fetches a LicenseManager from a MEF composition container, subscribes
 * to the manager's server-state and error events, loads license data and starts a connection
 * check. CheckRenew does the actual work and is called from the timer tick and from each state
 * event. It goes ahead only once both the local and the remote server are online and the run is
 * not marked done. It then validates, renews, deactivates and activates keys whose activation ends
 * soon, writing each result and a summary to the event log. The flags, the manager and the
 * schedule are shared between timer threads and event handlers under _taskLock. A run ends on
 * completion, on a failing state event, or after a tick timeout, and the manager is then
 * unsubscribed and disposed.
 */
namespace VcLicenseRenewalService
{
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Composition.Hosting;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.ServiceProcess;
    using System.Text;
    using System.Timers;
    using VcLicenseServerData;
    using VcLicenseServerModule;
    using TelveVo.Licensor;
    using TelveVo.Licensor.Utility;
    using ErrorEventArgs = VcLicenseServerModule.ErrorEventArgs;
    using LicenseManager = VcLicenseServerModule.LicenseManager;

    /// <summary>
    /// Provides Windows service to renew licenses daily at pseudo-random times.
    /// </summary>
    public class LicenseRenewalService : ServiceBase
    {
        #region Static fields

        /// <summary>
        /// Offset after the next UTC midnight before the random window opens, so the earliest
        /// scheduled renewal is 00:05 UTC.
        /// </summary>
        public static readonly TimeSpan MidnightGuardTime = TimeSpan.FromMinutes(5);
        /// <summary>
        /// Width of the random window: 21600 seconds, so a renewal lands between 00:05:00 and
        /// 06:04:59 UTC.
        /// </summary>
        public static readonly TimeSpan UpdateTimeWindow = TimeSpan.FromHours(6);
        /// <summary>
        /// Passed to StartConnectionCheck when each run begins.
        /// </summary>
        public static readonly TimeSpan ConnectionCheckTimeout = TimeSpan.FromMinutes(5);

        #endregion

        #region Constants

        /// <summary>
        /// Timer period, which is also the unit the run timeout is counted in.
        /// </summary>
        public const int UpdateIntervalMillis = 60000;
        /// <summary>
        /// With 60000 ms ticks, a run still unfinished after 30 ticks (about 30 minutes) is
        /// abandoned.
        /// </summary>
        public const int RenewTimeoutPeriodCount = 30;

        #endregion

        #region Fields

        /// <summary>
        /// Taken by the timer tick, both state handlers and CheckRenew, so the manager, flags and
        /// schedule change under one lock.
        /// </summary>
        private readonly object _taskLock = new object();

        /// <summary>
        /// Built in OnStart and supplies both the LicenseManager for each run and the ILicensor it
        /// resolves.
        /// </summary>
        private CompositionContainer _compositionContainer;
        private Timer _timer;
        /// <summary>
        /// Non-null while a run is active, or after a state event has ended a run but before the
        /// next tick releases it.
        /// </summary>
        private LicenseManager _manager;

        /// <summary>
        /// Set from the manager's initial state or a later Online event; CheckRenew needs both
        /// availability flags true.
        /// </summary>
        private bool _localAvailable;
        private bool _remoteAvailable;
        /// <summary>
        /// True means the current run must not proceed; set on completion, on timeout and on any
        /// failing server state.
        /// </summary>
        private bool _renewDone;
        /// <summary>
        /// UTC; starts at DateTime.MinValue, so the first tick after start begins a run at once.
        /// </summary>
        private DateTime _nextRenewalTime;
        private int _timerCountSinceRenewStart;

        #endregion

        #region Constructors and destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseRenewalService"/> class.
        /// </summary>
        public LicenseRenewalService()
            : base()
        {
            // Sets ServiceName, which the service control manager uses.
            this.InitializeComponent();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the Tick event of the license renewal check timer.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="EventArgs"/> instance containing the event data.
        /// </param>
        private void _timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Captured before taking the lock, so the schedule is compared against the time the
            // tick fired.
            DateTime utcNow = DateTime.UtcNow;
            lock (_taskLock)
            {
                // A manager with the run not done means a renewal is still waiting for server
                // states.
                if (_manager != null && !_renewDone)
                {
                    // We are currently renewing, lets see if that's been going on for too long
                    _timerCountSinceRenewStart++;
                    // The counter is reset to 0 when a run starts, so the 30th tick after that
                    // reaches the limit.
                    if (_timerCountSinceRenewStart >= RenewTimeoutPeriodCount)
                    {
                        // very long time has passed, try again later
                        _renewDone = true;
                        _manager.LocalServerStateChanged -= this._manager_LocalServerStateChanged;
                        _manager.RemoteServerStateChanged -= this._manager_RemoteServerStateChanged;
                        _manager.UpdateErrorOccurred -= this._manager_UpdateErrorOccurred;
                        _manager.Dispose();
                        _manager = null;
                        EventLog.WriteEntry("VcLicenseRenewalService", "Renewal failed, operation timed out.", EventLogEntryType.Warning, 25550);
                    }
                    // Returns even before the timeout so no second run starts while one is
                    // pending.
                    return;
                }

                // Reaching here with a manager means _renewDone is already true.
                if (_manager != null)
                {
                    // A run that a state event ended is released here.
                    _manager.LocalServerStateChanged -= this._manager_LocalServerStateChanged;
                    _manager.RemoteServerStateChanged -= this._manager_RemoteServerStateChanged;
                    _manager.UpdateErrorOccurred -= this._manager_UpdateErrorOccurred;
                    _manager.Dispose();
                    _manager = null;
                }

                if (_nextRenewalTime > utcNow)
                {
                    // still time until next scheduled renewal period
                    return;
                }

                EventLog.WriteEntry("VcLicenseRenewalService", "Starting license renewal check.", EventLogEntryType.Information, 15500);

                // The next time is set before this run's outcome is known, so a failed run is
                // retried only the next day. Example: a tick at 02:00 UTC on day D schedules a
                // time between 00:05 and 06:04:59 UTC on day D+1.
                _nextRenewalTime = GetNextRenewalTime(utcNow);

                _manager = this._compositionContainer.GetExportedValue<LicenseManager>();
                // The licensor is looked up by contract name each time the manager calls this
                // delegate, not once here.
                _manager.LicensorSource = () => { return this._compositionContainer.GetExportedValue<ILicensor>("TelveVoNetworkLicenseServer"); };

                _renewDone = false;
                // Initial states are read before subscribing, so servers already online count
                // without waiting for an event.
                _remoteAvailable = _manager.RemoteServerState == ServerState.Online;
                _localAvailable = _manager.LocalServerState == ServerState.Online;
                _manager.LocalServerStateChanged += this._manager_LocalServerStateChanged;
                _manager.RemoteServerStateChanged += this._manager_RemoteServerStateChanged;
                _manager.UpdateErrorOccurred += this._manager_UpdateErrorOccurred;
                // Loads the license data that CheckRenew later filters; this must happen before
                // any state event can trigger CheckRenew.
                _manager.InitLicenseData();

                _manager.StartConnectionCheck(ConnectionCheckTimeout);

                _timerCountSinceRenewStart = 0;
            }
            // Called outside the lock, and CheckRenew takes it itself; if both servers were
            // already online, the renewal runs within this tick.
            this.CheckRenew();
        }

        /// <summary>
        /// Gets the next renewal time, starting from the midnight following the date of the given UTC time, 
        /// picking a random moment in a 6 hour window that begins 5 minutes after that midnight.
        /// </summary>
        /// <param name="utcNow">
        /// The current UTC time.
        /// </param>
        /// <returns>
        /// The UTC time of the next renewal.
        /// </returns>
        private DateTime GetNextRenewalTime(DateTime utcNow)
        {
            // Date truncates to midnight of the same UTC day, so one day is added to reach the
            // next midnight.
            DateTime thisMidnight = utcNow.Date;
            DateTime nextMidnight = thisMidnight.AddDays(1);
            int updateWindowSeconds = (int)UpdateTimeWindow.TotalSeconds;
            int timeInWindow;
            // Uses a cryptographic generator for the offset within the window.
            using (RandomNumberGenerator rngCsp = RandomNumberGenerator.Create())
            {
                // Get four random bytes
                byte[] randomBytes = new byte[4];
                rngCsp.GetBytes(randomBytes);

                // Convert four random bytes into a positive integer value
                int i = BitConverter.ToInt32(randomBytes, 0);
                if (i < 0)
                {
                    // Bitwise complement maps a negative value n to -n-1, for example -1 to 0 and
                    // int.MinValue to int.MaxValue, so it cannot overflow the way negation would.
                    i = ~i;
                }
                // Gives 0 through 21599 seconds.
                timeInWindow = i % updateWindowSeconds;
            }
            TimeSpan randomTime = TimeSpan.FromSeconds(timeInWindow);
            // Example: utcNow on day D with timeInWindow 3600 gives 01:05:00 UTC on day D+1.
            return nextMidnight + MidnightGuardTime + randomTime;
        }

        /// <summary>
        /// The manager_ update error occurred.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The e.
        /// </param>
        private void _manager_UpdateErrorOccurred(object sender, ErrorEventArgs e)
        {
            // Only logged; an update error does not mark the run done or release the manager.
            EventLog.WriteEntry("VcLicenseRenewalService", "Error occurred when updating license info:\n\n" + e.ErrorMessage, EventLogEntryType.Error, 35551);
        }

        /// <summary>
        /// Handles the RemoteServerStateChanged event of the manager control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="VcLicenseServerModule.ServerStateChangedArgs"/> instance containing the event data.
        /// </param>
        private void _manager_RemoteServerStateChanged(object sender, ServerStateChangedArgs e)
        {
            lock (_taskLock)
            {
                // Remote states other than the four tested are ignored.
                if (e.ServerState == ServerState.Online)
                {
                    _remoteAvailable = true;
                }
                else if (e.ServerState == ServerState.Timeout ||
                    e.ServerState == ServerState.Offline ||
                    e.ServerState == ServerState.Connecting)
                {
                    // Timeout, Offline and Connecting all end the run with this warning.
                    EventLog.WriteEntry("VcLicenseRenewalService", "Cannot renew because online connection to VC server is not available.", EventLogEntryType.Warning, 25552);
                    // Marking the run done stops CheckRenew from proceeding; the next tick disposes
                    // the manager.
                    _renewDone = true;
                }
            }
            // After an Online event, renewal proceeds here if the local server is already online.
            this.CheckRenew();
        }

        /// <summary>
        /// Handles the LocalServerStateChanged event of the manager control.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="VcLicenseServerModule.ServerStateChangedArgs"/> instance containing the event data.
        /// </param>
        private void _manager_LocalServerStateChanged(object sender, ServerStateChangedArgs e)
        {
            lock (_taskLock)
            {
                // Local Offline is logged as Information, while Timeout or Connecting is logged as
                // a Warning; all three end the run.
                if (e.ServerState == ServerState.Online)
                {
                    _localAvailable = true;
                }
                else if (e.ServerState == ServerState.Offline)
                {
                    EventLog.WriteEntry("VcLicenseRenewalService", "No renewal because local license server is not running.", EventLogEntryType.Information, 15555);
                    _renewDone = true;
                }
                else if (e.ServerState == ServerState.Timeout ||
                    e.ServerState == ServerState.Connecting)
                {
                    EventLog.WriteEntry("VcLicenseRenewalService", "Cannot renew because local license server is not available.", EventLogEntryType.Warning, 25553);
                    _renewDone = true;
                }
            }
            // Runs the check whether or not the state changed a flag; CheckRenew itself checks the
            // flags.
            this.CheckRenew();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Checks renewal state, and performs renewal when currently licenses info should be available.
        /// </summary>
        private void CheckRenew()
        {
            lock (_taskLock)
            {
                // If any condition fails, the call does nothing, so calling it repeatedly from
                // ticks and events is harmless.
                if (_manager != null && _remoteAvailable && _localAvailable && !_renewDone)
                {
                    string[] keysNeedingRenew;
                    // The key filter uses the local date, while scheduling uses UTC.
                    var today = DateTime.Today;
                    int validatedCount = 0, deactivatedCount = 0, activatedCount = 0, renewedCount = 0, failedCount = 0;
                    // A period below 1 is raised to 1 day.
                    int renewPeriod = Math.Max(1, _manager.LicenseData.AutoRenewLicensePeriod);
                    // The selected codes are copied into an array under SyncRoot, so the batch
                    // calls below run outside that lock.
                    lock (_manager.LicenseData.SyncRoot)
                    {
                        var pks = _manager.LicenseData.Data.ProductKeys;
                        // Rows with a null start or end are skipped. Example: with renewPeriod 7
                        // and today D, a key activated before D and ending before D+7 is selected.
                        keysNeedingRenew = pks.Where(pk => !pk.IsServerInfoActivationStartNull() && !pk.IsServerInfoActivationEndNull() 
                            && pk.ServerInfoActivationStart < today && pk.ServerInfoActivationEnd < today.AddDays(renewPeriod)).Select(pk => pk.Code).ToArray();
                    }

                    // With no candidates the summary reports that no keys needed renewal.
                    if (keysNeedingRenew.Any())
                    {
                        // Validation runs before the batch is split, so keys deactivated elsewhere
                        // are seen first.
                        var keysToValidate = _manager.GetKeysToValidate(keysNeedingRenew); // Validate first since maybe some keys were deactivated
                        // Each per-key callback counts a success or a failure from MakeLogEntry;
                        // the final callback always returns true.
                        _manager.ValidateBatch(keysToValidate, null, (key, ix, tot, err) =>
                        {
                            if (MakeLogEntry("validate", key, err))
                            {
                                validatedCount++;
                            }
                            else
                            {
                                failedCount++;
                            }
                        },
                        (key, ix, tot, err) => true);

                        // GetKeyBatch splits the candidates into keys to renew, deactivate and
                        // activate, and the three batches run in that order.
                        var batch = _manager.GetKeyBatch(BatchOperation.Renew, keysNeedingRenew, today);
                        _manager.RenewBatch(batch.KeysToRenew, null, (key, ix, tot, err) =>
                        {
                            if (MakeLogEntry("renew", key, err))
                            {
                                renewedCount++;
                            }
                            else
                            {
                                failedCount++;
                            }
                        },
                        (key, ix, tot, err) => true);
                        _manager.DeactivateBatch(batch.KeysToDeactivate, DeactivationConfirmationMode.Deactivate, null, (key, ix, tot, err) => 
                        {
                            if (MakeLogEntry("deactivate", key, err))
                            {
                                deactivatedCount++;
                            }
                            else
                            {
                                failedCount++;
                            }
                        },
                        (key, ix, tot, err) => true);
                        _manager.ActivateBatch(batch.KeysToActivate, null, (key, ix, tot, err) => 
                        {
                            if (MakeLogEntry("activate", key, err))
                            {
                                activatedCount++;
                            }
                            else
                            {
                                failedCount++;
                            }
                        },
                        (key, ix, tot, err) => true);
                    }
                    // A warning summary adds 10000 to this id.
                    int eventId = 15501;
                    string message;
                    // Activated keys count as renewed, while validated and deactivated keys are
                    // not counted in the summary. Example: 2 renewed, 1 activated and 1 failure
                    // give "3 product keys renewed, 1 errors" as a Warning with id 25501.
                    if (failedCount > 0 && renewedCount + activatedCount > 0)
                    {
                        message = string.Format("Renewal completed; {0} product keys renewed, {1} errors.", renewedCount + activatedCount, failedCount);
                    }
                    else if (failedCount > 0)
                    {
                        message = string.Format("No keys renewed; {0} errors", failedCount);
                    }
                    else if (renewedCount + activatedCount > 0)
                    {
                        message = string.Format("Renewal completed; {0} product keys renewed.", renewedCount + activatedCount);
                    }
                    else
                    {
                        message = "Renewal completed; no keys needed renewal.";
                    }

                    EventLogEntryType eventType = (failedCount > 0) ? EventLogEntryType.Warning : EventLogEntryType.Information;
                    if (eventType == EventLogEntryType.Warning)
                    {
                        eventId += 10000;
                    }
                    EventLog.WriteEntry("VcLicenseRenewalService", message, eventType, eventId);

                    // The run ends and the manager is released under the lock, so the next tick
                    // finds no manager and just waits for the scheduled time.
                    _renewDone = true;
                    _manager.LocalServerStateChanged -= this._manager_LocalServerStateChanged;
                    _manager.RemoteServerStateChanged -= this._manager_RemoteServerStateChanged;
                    _manager.UpdateErrorOccurred -= this._manager_UpdateErrorOccurred;
                    _manager.Dispose();
                    _manager = null;
                }
            }
        }

        /// <summary>
        /// The make log entry.
        /// </summary>
        /// <param name="op">
        /// The op.
        /// </param>
        /// <param name="keyString">
        /// The key string.
        /// </param>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <returns>
        /// The <see cref="bool"/>.
        /// </returns>
        private bool MakeLogEntry(string op, string keyString, string result)
        {
            // Returns true only when result is exactly the empty string; null or any text counts
            // as a failure and is logged as a Warning with id 25554.
            StringBuilder message = new StringBuilder();
            EventLogEntryType eventType;
            int eventId = 15554;
            bool ret;
            string opVerb = op;
            // Builds the past tense: "validate" becomes "validated" and "renew" becomes "renewed".
            if (op.EndsWith("e"))
            {
                opVerb += "d";
            }
            else
            {
                opVerb += "ed";
            }

            if (result == "")
            {
                message.AppendLine(string.Format("Product key {0} {1}.", K30.FormatKey(keyString), opVerb));
                eventType = EventLogEntryType.Information;
                ret = true;
            }
            else
            {
                // The placeholders are swapped so the operation comes first, as in "Unable to
                // renew product key X." followed by the error text.
                message.AppendLine(string.Format("Unable to {1} product key {0}.", K30.FormatKey(keyString), op));
                message.AppendLine(result);
                eventType = EventLogEntryType.Warning;
                eventId += 10000;
                ret = false;
            }
            EventLog.WriteEntry("VcLicenseRenewalService", message.ToString(), eventType, eventId);
            return ret;
        }
        #endregion

        #region ServiceBase event handlers

        /// <summary>
        /// The on start.
        /// </summary>
        /// <param name="args">
        /// The args.
        /// </param>
        protected override void OnStart(string[] args)
        {
            // A single aggregate catalog holds both the manager assembly and the native licensor
            // assembly.
            AggregateCatalog agCatalog = new AggregateCatalog();

            // We need one parts catalog for both LicenseManager *and* the ILicensorSource, no way to have multiple part catalogs work together otherwise
            agCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.GetAssembly(typeof(LicenseManager))));
            // A pointer size of 4 bytes means a 32-bit process, which selects the 32-bit licensor
            // DLL.
            var is64bit = Marshal.SizeOf(typeof(IntPtr)) != 4;
            DirectoryInfo binDir = new DirectoryInfo(System.AppDomain.CurrentDomain.BaseDirectory);
            string licensorDll;
            if (!is64bit)
            {
                licensorDll = "VcLicensor32.dll";
            }
            else
            {
                licensorDll = "VcLicensor64.dll";
            }
            string nativeLicensorFile = Path.Combine(binDir.FullName, licensorDll);
            // LoadFile needs the full path; if the DLL is missing from the base directory, it
            // throws and OnStart fails.
            agCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFile(nativeLicensorFile)));

            _compositionContainer = new CompositionContainer(agCatalog);
            _manager = null;
            // Forces the first tick to start a run right away.
            _nextRenewalTime = DateTime.MinValue;

            // The first Elapsed event fires about 60 seconds after start.
            _timer = new Timer(UpdateIntervalMillis);

            // System.Timers.Timer raises Elapsed on thread-pool threads, so ticks can overlap;
            // _taskLock serializes them.
            _timer.AutoReset = true;
            _timer.Enabled = true;
            _timer.Elapsed += this._timer_Elapsed;
        }

        /// <summary>
        /// The on stop.
        /// </summary>
        protected override void OnStop()
        {
            // The timer is stopped first so no new run starts while the manager is released.
            _timer.Enabled = false;
            _timer.Elapsed -= this._timer_Elapsed;
            _timer.Dispose();
            // Taking the lock waits for any tick or CheckRenew that is still in progress before
            // the manager is disposed.
            lock (_taskLock)
            {
                _manager?.Dispose();
                _manager = null;
            }
            // The container is disposed last, after the manager it supplied is gone.
            _compositionContainer.Dispose();
        }

        #endregion

        #region IDisposable overrides

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private initializers

        /// <summary>
        /// The initialize component.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "VcLicenseRenewalService";
        }
        #endregion

        #region Private fields

        private IContainer components;
        #endregion
    }
}
