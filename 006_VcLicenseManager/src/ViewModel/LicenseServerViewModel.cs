using System;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using TelveVo.Licensor;
using TelveVo.Licensor.Utility;
using VcLicenseServerData;
using VcLicenseServerModule;

namespace VcLicenseManager.ViewModel
{
    /// <summary>
    /// The main window's view model: the local license server's state, the status texts, the
    /// details view on show and the LicenseManager that every command goes through.
    /// </summary>
    internal class LicenseServerViewModel : TopLevelViewModel
    {
        /// <summary>
        /// The license server's Windows service, as the server-access installer registers it.
        /// </summary>
        private const string ServiceName = "VcLicenseServer";
        private static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ConnectionCheckInterval = TimeSpan.FromMinutes(1);

        private CompositionContainer _container;
        private ServerState _state;
        private string _idleStatus = "";
        private string _operationStatus = "";
        private DetailsViewModel _viewDetails;
        private int _operationDepth;

        public LicenseServerViewModel()
        {
            var detailsViews = new DetailsViewModel[] { new ProductKeysViewModel(this), new ProductsViewModel(this), new ClientsViewModel(this), new GroupsViewModel(this) };
            Views = new[] { "Product keys", "Products", "Clients", "Groups" }.Select(name => new ViewViewModel(this, name)).ToArray();
            for (int i = 0; i < Views.Length; i++)
            {
                var details = detailsViews[i];
                Views[i].PropertyChanged += async (sender, e) =>
                {
                    if (((ViewViewModel)sender).IsSelected)
                    {
                        ViewDetails = details;
                        await details.Refresh();
                    }
                };
            }
        }

        /// <summary>
        /// The selectable views; selecting one shows its details view.
        /// </summary>
        public ViewViewModel[] Views { get; private set; }

        public DetailsViewModel ViewDetails
        {
            get { return _viewDetails; }
            private set
            {
                _viewDetails = value;
                OnPropertyChanged(nameof(ViewDetails));
            }
        }

        /// <summary>
        /// Null until Initialize has composed it, and when that failed.
        /// </summary>
        public LicenseManager Manager { get; private set; }

        /// <summary>
        /// The window's dispatcher, for work that must run on the UI thread.
        /// </summary>
        public Dispatcher Dispatcher { get; set; }

        /// <summary>
        /// The state of the local license server, as the manager last reported it.
        /// </summary>
        public ServerState State
        {
            get { return _state; }
            private set
            {
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// The outcome of the last operation; setting it drops a pending status.
        /// </summary>
        public string IdleStatus
        {
            get { return _idleStatus; }
            set
            {
                _idleStatus = value;
                PendingIdleStatus = null;
                OnPropertyChanged(nameof(IdleStatus));
            }
        }

        /// <summary>
        /// The progress of the operation running now; cleared when it ends.
        /// </summary>
        public string OperationStatus
        {
            get { return _operationStatus; }
            set
            {
                _operationStatus = value;
                OnPropertyChanged(nameof(OperationStatus));
            }
        }

        /// <summary>
        /// The idle status to show once the running operation has ended, unless a failure sets
        /// IdleStatus first.
        /// </summary>
        public string PendingIdleStatus { get; set; }

        /// <summary>
        /// Composes the LicenseManager with the licensor next to the program, as the renewal program
        /// does, loads the license data and starts watching the servers. Manager stays null on
        /// failure.
        /// </summary>
        public async Task Initialize()
        {
            OperationStatus = "Loading license data...";
            try
            {
                Manager = await Task.Run(() =>
                {
                    var catalog = new AggregateCatalog();
                    catalog.Catalogs.Add(new AssemblyCatalog(typeof(LicenseManager).Assembly));
                    string licensorPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                        Marshal.SizeOf(typeof(IntPtr)) == 4 ? "VcLicensor32.dll" : "VcLicensor64.dll");
                    catalog.Catalogs.Add(new AssemblyCatalog(Assembly.LoadFile(licensorPath)));
                    _container = new CompositionContainer(catalog);
                    var manager = _container.GetExportedValue<LicenseManager>();
                    manager.LogName = "manager";
                    manager.LicensorSource = () => _container.GetExportedValue<ILicensor>("TelveVoNetworkLicenseServer");
                    manager.LocalServerStateChanged += (sender, e) => State = e.ServerState;
                    manager.UpdateErrorOccurred += (sender, e) => IdleStatus = e.ErrorMessage;
                    manager.InitLicenseData();
                    return manager;
                });
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                return;
            }
            finally
            {
                OperationStatus = "";
            }
            State = Manager.LocalServerState;
            Manager.StartConnectionCheck(ConnectionCheckInterval);
            Views[0].IsSelected = true;
        }

        public Task StartServer()
        {
            return ControlService("Starting license server...", "License server started.",
                service => { service.Start(); service.WaitForStatus(ServiceControllerStatus.Running, ServiceTimeout); });
        }

        public Task StopServer()
        {
            return ControlService("Stopping license server...", "License server stopped.",
                service => { service.Stop(); service.WaitForStatus(ServiceControllerStatus.Stopped, ServiceTimeout); });
        }

        private Task ControlService(string operation, string done, Action<ServiceController> control)
        {
            return TryAsync(async () =>
            {
                OperationStatus = operation;
                await Task.Run(() =>
                {
                    using (var service = new ServiceController(ServiceName))
                        control(service);
                });
                PendingIdleStatus = done;
                // Reconnects to the server, and tests it now rather than at the next check.
                Manager.BeginRescanLicenseData(RescanLevel.All);
                Manager.StartConnectionCheck(ConnectionCheckInterval);
            });
        }

        /// <summary>
        /// True when the local license server runs; else tells the user so.
        /// </summary>
        public Task<bool> CheckIfLicenseServerStarted()
        {
            if (Manager != null && Manager.LocalServerState == ServerState.Running)
                return Task.FromResult(true);
            OnMessageBoxRequested("The license server is not running. Start the license server first.", "License server", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            return Task.FromResult(false);
        }

        /// <summary>
        /// Runs an operation: an exception is logged and shown, and when the outermost operation
        /// ends its progress is cleared, a pending status shown and the details view reloaded.
        /// </summary>
        public async Task TryAsync(Func<Task> operation)
        {
            _operationDepth++;
            try
            {
                await operation();
            }
            catch (Exception ex)
            {
                LogHelper.LogError(ex);
                IdleStatus = "Operation failed.";
                OnMessageBoxRequested(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                if (--_operationDepth == 0)
                {
                    OperationStatus = "";
                    if (PendingIdleStatus != null)
                        IdleStatus = PendingIdleStatus;
                    if (ViewDetails != null)
                        await ViewDetails.Refresh();
                }
            }
        }

        /// <summary>
        /// The current license data, or null after showing why it could not be read.
        /// </summary>
        public Task<LicenseData> TryGetData()
        {
            return TryGetDataOrFail(error => Fail(error, "Error reading license data", "Reading license data failed."));
        }

        /// <summary>
        /// The current license data, or null after handing the reason to fail.
        /// </summary>
        public async Task<LicenseData> TryGetDataOrFail(Action<string> fail)
        {
            if (Manager == null)
                return null;
            LicenseData data = null;
            string error;
            try
            {
                (data, _, error) = await Task.Run(() => Manager.LicenseData.ReadData());
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            if (string.IsNullOrEmpty(error))
                return data;
            fail(error);
            return null;
        }

        /// <summary>
        /// Logs the error ("id: text"), shows it and sets the idle status.
        /// </summary>
        public void Fail(string message, string title, string status)
        {
            LogHelper.LogError(message);
            IdleStatus = status;
            OnMessageBoxRequested(message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Brings the license data in line with the license service online, then rescans it.
        /// </summary>
        public async void Synchronize()
        {
            await TryAsync(async () =>
            {
                OperationStatus = "Synchronizing...";
                // Set first: an error the manager reports while synchronizing replaces it.
                PendingIdleStatus = "License data synchronized.";
                await Manager.Synchronize(SynchronizationMode.Ask);
                CheckForDeactivatedKeys();
                Manager.BeginRescanLicenseData(RescanLevel.All);
            });
        }

        /// <summary>
        /// Tells the user of keys that were deactivated here while the license server still counts
        /// them as activated (activation not invalidated, no license codes left, deactivated since
        /// the activation began): their deactivation files must be uploaded by hand. Offers to open
        /// the folder.
        /// </summary>
        public async void CheckForDeactivatedKeys()
        {
            var data = await TryGetData();
            var keys = data == null ? new string[0] :
                (from pk in data.ProductKeys
                 where pk.RowState != DataRowState.Deleted && !pk.IsServerInfoActivationStartNull() && pk.IsServerInfoActivationInvalidatedNull()
                     && pk.GetLicenseCodesRows().Length == 0
                     && pk.GetDeactivationsRows().Any(d => !d.IsDeactivationDateNull() && d.DeactivationDate >= pk.ServerInfoActivationStart)
                 select K30.FormatKey(pk.Code)).ToArray();
            if (keys.Length > 0 && OnMessageBoxRequested(
                    "These keys were deactivated locally. Their deactivation files must be uploaded to the license server:\n\n" + string.Join("\n", keys) + "\n\nDo you want to open the folder of the deactivation files?",
                    "Deactivated keys", MessageBoxButton.YesNo, MessageBoxImage.Information) == MessageBoxResult.Yes)
            {
                ShowDeactivationFileFolder();
            }
        }

        /// <summary>
        /// Opens the folder where local deactivation files are written.
        /// </summary>
        public void ShowDeactivationFileFolder()
        {
            string folder = StoragePaths.GetCommonDataFilePath("Deactivations");
            Directory.CreateDirectory(folder);
            Process.Start(folder);
        }

        /// <summary>
        /// Applies a license file from the license service to the license data.
        /// </summary>
        public async void LoadLicenseFile(string fileName)
        {
            await TryAsync(async () =>
            {
                OperationStatus = "Loading license file...";
                string error = await LogHelper.LogAsyncOperation(5475,
                    "License file " + fileName + " loaded.",
                    "Could not load license file " + fileName + ".",
                    () => Manager.LoadLicenseFile(fileName));
                if (error != "")
                {
                    IdleStatus = "Loading license file failed.";
                    OnMessageBoxRequested(error, "Error loading license file", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    PendingIdleStatus = "License file loaded.";
                }
                CheckForDeactivatedKeys();
                Manager.BeginRescanLicenseData(RescanLevel.All);
            });
        }
    }
}
