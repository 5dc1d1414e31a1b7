/*
 * Runs as a Windows service whose start-up loads the licensor assembly matching the process
 * bitness through MEF and reads the stored license data. It then re-adds each stored license code
 * to a freshly initialized network license server. OnStart does all the work synchronously: build
 * the catalog and container, open a read AccessContext, filter the codes, extend the start
 * timeout, wait for the network, initialize the server and add the codes one by one. Per-code
 * failures are logged and skipped, and any computer ID mismatch is recorded in a BootstrapperInfo
 * stored back on the context. Any exception escaping this sequence is logged and stops the
 * service.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading;
using VcLicenseServerData;
using TelveVo.Licensor;

namespace VcLicenseServerBootstrapper
{
    public class BootstrapperService : ServiceBase
    {
        /// <summary>
        /// Fixed wait before contacting the network, also the fixed part of the extra start time
        /// requested.
        /// </summary>
        private const int NetworkConnectionDelayMillis = 3000;
        /// <summary>
        /// Per-code allowance added to the requested start time, e.g. 3 codes give 3000 + 2000 * 3
        /// = 9000 ms.
        /// </summary>
        private const int EstimatedCodeLoadingTimeMillis = 2000;

        public BootstrapperService()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Everything runs inside one try, so a failure anywhere outside the per-code loop logs
        /// BootstrapFailed and stops the service.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            try
            {
                EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), "Bootstrapping license server", EventLogEntryType.Information, (int)LogEventIds.BootstrapStarted);
                // Counts only codes whose AddLicense returned true; it stays 0 when reading fails
                // and is still reported at the end.
                var totalAdded = 0;

                var licensorCatalog = new AggregateCatalog();
                // A 4-byte IntPtr means a 32-bit process, which can only load the 32-bit licensor;
                // any other size selects the 64-bit DLL.
                var intPtrSize = Marshal.SizeOf(typeof(IntPtr));
                var currentDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                string dllFileName;
                if (intPtrSize == 4)
                {
                    dllFileName = "VcLicensor32.dll";
                }
                else
                {
                    dllFileName = "VcLicensor64.dll";
                }
                // Resolved against the application base directory rather than the process working
                // directory.
                var licensorFilePath = Path.Combine(currentDir.FullName, dllFileName);
                licensorCatalog.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFile(licensorFilePath)));
                var container = new CompositionContainer(licensorCatalog);

                // Opened read-only and disposed after BootstrapperInfo has been assigned.
                using (var accessContext = new AccessContext(AccessType.Read))
                {
                    // A null or empty error string means the read succeeded; the second tuple
                    // element is not used.
                    var (licenseData, _, error) = accessContext.ReadData();
                    if (string.IsNullOrEmpty(error))
                    {
                        var bootstrapperInfo = new BootstrapperInfo();
                        // Starts false and turns true if any code throws a mismatch; it is
                        // assigned even when there are no codes.
                        bootstrapperInfo.IsComputerIdMismatchDetected = false;

                        // Deleted rows are skipped because reading their columns throws, and rows
                        // with a null code string have nothing to add.
                        var codesToAdd = licenseData.LicenseCodes.Where(lc =>
                        {
                            return lc.RowState != System.Data.DataRowState.Deleted && !lc.IsCodeStringNull();
                        }).Select(lc => lc.CodeString).ToArray();

                        // With no codes, no licensor is created and no wait happens.
                        if (codesToAdd.Length > 0)
                        {
                            try
                            {
                                // Asks the service control manager to wait longer than the default
                                // start timeout, since the sleep and the additions happen inside
                                // OnStart.
                                this.RequestAdditionalTime(NetworkConnectionDelayMillis + EstimatedCodeLoadingTimeMillis * codesToAdd.Length);
                            }
                            catch (NotImplementedException)
                            {
                                // Mono's service host has no start timeout to extend.
                            }
                            Thread.Sleep(NetworkConnectionDelayMillis); // Gives time to establish network connection (for some reason the routing table might take seconds to get up to date)

                            // Resolved from the container by contract name and disposed once every
                            // code has been attempted.
                            using (var licensor = container.GetExportedValue<ILicensor>("TelveVoNetworkLicenseServer"))
                            {
                                var sessionSettings = LicensorSessionSettings.DefaultSettings;
                                // Bootstrapper tracing is enabled only when a level and path are
                                // configured; e.g. logs\trace.log becomes
                                // logs\trace_bootstrapper.log, keeping it apart from the server's
                                // own trace.
                                if (accessContext.Tracing != TraceLevels.None && !string.IsNullOrEmpty(accessContext.TraceFilePath))
                                {
                                    var traceFileName = Path.GetFileNameWithoutExtension(accessContext.TraceFilePath);
                                    var traceFileExtension = Path.GetExtension(accessContext.TraceFilePath);
                                    var bootstrapperTraceFilePath = Path.Combine(Path.GetDirectoryName(accessContext.TraceFilePath), traceFileName + "_bootstrapper" + traceFileExtension);
                                    sessionSettings.TraceFilePath = bootstrapperTraceFilePath;
                                    sessionSettings.TraceLevel = accessContext.Tracing;
                                }

                                ((INetworkServer)licensor).Initialize(accessContext.ServerPort, sessionSettings);

                                // Each code is tried independently, so one failure does not
                                // prevent the rest; a false return is neither counted nor logged.
                                foreach (var code in codesToAdd)
                                {
                                    try
                                    {
                                        if (((ILicenseStoreInternal)licensor.LicenseStore).AddLicense(code))
                                        {
                                            totalAdded++;
                                        }
                                    }
                                    catch (ComputerIdMismatchException)
                                    {
                                        // Logged once per mismatching code, while the flag records
                                        // that at least one occurred.
                                        EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), "Computer ID mismatch detected.", EventLogEntryType.Error, (int)LogEventIds.BootstrapFailedComputerIdMismatch);
                                        bootstrapperInfo.IsComputerIdMismatchDetected = true;
                                    }
                                    catch (LicenseDeactivatedException ex)
                                    {
                                        // Deactivated licenses and other license errors get
                                        // separate event IDs so they can be told apart in the log.
                                        EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), $"Unable to add license code to server:{Environment.NewLine}{ex.Message}", EventLogEntryType.Warning, (int)LogEventIds.BootstrapFailedLicenseDeactivated);
                                    }
                                    catch (LicenseException ex)
                                    {
                                        EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), $"Unable to add license code to server:{Environment.NewLine}{ex.Message}", EventLogEntryType.Warning, (int)LogEventIds.BootstrapFailedLicenseError);
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any other per-code failure is logged as an error and the
                                        // loop moves on.
                                        EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), $"Unexpected error when adding license code to server:{Environment.NewLine}{ex.Message}", EventLogEntryType.Error, (int)LogEventIds.BootstrapFailedOtherError);
                                    }
                                }
                            }
                        }

                        accessContext.BootstrapperInfo = bootstrapperInfo;
                    }
                    else
                    {
                        // The service keeps running after a read failure, and the completion entry
                        // below still reports 0 licenses.
                        EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), $"Error occurred when reading license data:{Environment.NewLine}{error}", EventLogEntryType.Error, (int)LogEventIds.BootstrapFailedWhenReadingData);
                    }
                }

                EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), $"Bootstrapping completed, {totalAdded} licenses added.", EventLogEntryType.Information, (int)LogEventIds.BootstrapCompleted);
            }
            catch (Exception ex)
            {
                EventLog.WriteEntry(nameof(VcLicenseServerBootstrapper), $"Error occurred when bootstrapping license server:{Environment.NewLine}{ex.Message}", EventLogEntryType.Error, (int)LogEventIds.BootstrapFailed);
                // Stops the service so it does not stay running after a failed bootstrap.
                this.Stop();
            }
        }

        /// <summary>
        /// Nothing to release: the licensor and access context are already disposed by the end of
        /// OnStart.
        /// </summary>
        protected override void OnStop()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "VcLicenseServerBootstrapper";
        }

        #endregion
    }
}
