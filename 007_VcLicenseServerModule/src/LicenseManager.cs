using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Data;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using TelveVo.Licensor;
using TelveVo.Licensor.FileTypes;
using TelveVo.Licensor.Utility;
using VcLicenseServerData;
using VcLicenseServerModule.LicenseService1;
using VcLicenseServerModule.LicenseService2;

namespace VcLicenseServerModule
{
    /// <summary>
    /// The server module as the renewal program and the manager use it: the license server's data,
    /// the licensor of the local network license server (from LicensorSource, which the host
    /// sets), and the online licence service and customer portal (the client endpoints in the
    /// host's configuration). Errors come back as strings, empty on success, or through
    /// UpdateErrorOccurred.
    /// </summary>
    [Export]
    public class LicenseManager : IDisposable
    {
        const string NetworkError = "5751: Network error occurred: ";
        const string ServerError = "5752: Server error occurred.";
        const string NoComputerId = "5753: The license server's computer id is not known yet; start the license server first.";
        const string InvalidKey = "5754: Invalid product key.";
        const string KeyExists = "5755: The product key has already been added.";
        const string KeyNotFound = "5756: Product key not found.";
        const string NoPermission = "5757: No deactivation permission has been obtained for the product key.";
        const string CodeNotAdded = "5758: The license code was not added.";

        private readonly object _licensorLock = new object();
        private readonly object _timerLock = new object();
        private ILicensor _licensor;
        private Timer _timer;
        private TimeSpan _checkInterval;
        private int _changeBatches;
        private Dictionary<int, TransientFeatureInfo> _featureInfo = new Dictionary<int, TransientFeatureInfo>();

        /// <summary>
        /// Added to the name of the licensor's trace file, as in trace_renewal.log.
        /// </summary>
        public string LogName { get; set; }

        public Func<ILicensor> LicensorSource { get; set; }

        /// <summary>
        /// The server's data and settings; opened by InitLicenseData.
        /// </summary>
        public AccessContext LicenseData { get; private set; }

        public ServerState LocalServerState { get; private set; }

        public ServerState RemoteServerState { get; private set; }

        public event EventHandler<ServerStateChangedArgs> LocalServerStateChanged;

        public event EventHandler<ServerStateChangedArgs> RemoteServerStateChanged;

        public event EventHandler<ErrorEventArgs> UpdateErrorOccurred;

        /// <summary>
        /// The local license server's version, known once it has been reached.
        /// </summary>
        public string LocalServerVersion { get; private set; }

        public string UsageLogFileFolderPath => StoragePaths.GetCommonDataFilePath("");

        /// <summary>
        /// Licence files are stored as they are applied, so they can be loaded again.
        /// </summary>
        public bool CanReloadLicenses => FileHelper.HasStoredLicenseFiles;

        public void InitLicenseData()
        {
            if (LicenseData == null)
                LicenseData = new AccessContext(AccessType.Read);
            Rescan(RescanLevel.Refresh);
        }

        /// <summary>
        /// Tests the local license server and the online licence service now and then again each
        /// interval after the last test, raising the state events from the timer's thread.
        /// </summary>
        public void StartConnectionCheck(TimeSpan interval)
        {
            lock (_timerLock)
            {
                _timer?.Dispose();
                _checkInterval = interval;
                _timer = new Timer(CheckConnections, null, TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            }
        }

        public void BeginRescanLicenseData(RescanLevel level)
        {
            Task.Run(() => Rescan(level));
        }

        public string[] GetKeysToValidate(LicenseData licenseData, IEnumerable<string> keys) => licenseData.GetKeysToValidate(keys);

        public KeyBatch GetKeyBatch(LicenseData licenseData, BatchOperation batchOp, IEnumerable<string> keys, DateTime today) =>
            licenseData.GetKeyBatch(batchOp, keys, today);

        /// <summary>
        /// Keys of a licence server, less those whose activation and renewal have ended by today:
        /// those need no deactivation.
        /// </summary>
        public string[] GetKeysToGetPermission(LicenseData licenseData, IEnumerable<string> keys, DateTime today) =>
            licenseData.GetKeysToGetPermission(keys)
                .Where(code => !IsActivationOver(FindKey(licenseData, code), today))
                .ToArray();

        public Task<bool> ValidateBatch(string[] keys, Action<string, int, int> before, Action<string, int, int, string> after,
            Func<string, int, int, string, bool> fail) => RunBatch(keys, before, after, fail, Validate);

        public Task<bool> ActivateBatch(string[] keys, Action<string, int, int> before, Action<string, int, int, string> after,
            Func<string, int, int, string, bool> fail) => RunBatch(keys, before, after, fail, Activate);

        /// <summary>
        /// The licence service renews through activation: an activated key's status comes back with
        /// its renewal codes.
        /// </summary>
        public Task<bool> RenewBatch(string[] keys, Action<string, int, int> before, Action<string, int, int, string> after,
            Func<string, int, int, string, bool> fail) => RunBatch(keys, before, after, fail, Activate);

        public Task<bool> GetPermissionBatch(string[] keys, Action<string, int, int> before, Action<string, int, int, string> after,
            Func<string, int, int, string, bool> fail) => RunBatch(keys, before, after, fail, GetPermission);

        /// <summary>
        /// Deactivates each key's licenses with its permission; in Deactivation mode the confirmation
        /// goes to the licence service, otherwise it stays in the deactivation folder for upload.
        /// </summary>
        public Task<bool> DeactivateBatch(string[] keys, DeactivationConfirmationMode mode, Action<string, int, int> before,
            Action<string, int, int, string> after, Func<string, int, int, string, bool> fail) =>
            RunBatch(keys, before, after, fail, code => Deactivate(code, mode));

        public Task<string> AddProductKey(string key) => RunTry(() =>
        {
            string code = K30.FilterKey(key);
            if (!DataHelper.IsProductKeyChecksumValid(code))
                return InvalidKey;
            return Write(data =>
            {
                if (FindKey(data, code) != null)
                    return KeyExists;
                var productKey = data.ProductKeys.NewRow() as LicenseData.ProductKeysRow;
                productKey.Code = code;
                productKey.IsPerpetual = false;
                productKey.IsTrial = false;
                data.ProductKeys.Rows.Add(productKey);
                return "";
            });
        });

        /// <summary>
        /// Removes the key, its codes and the licensor's licenses for it; within a change batch the
        /// licensor saves its configuration once, at the end.
        /// </summary>
        public Task<string> RemoveProductKey(string key) => RunTry(() =>
        {
            string code = K30.FilterKey(key);
            string result = Write(data =>
            {
                var productKey = FindKey(data, code);
                if (productKey == null)
                    return KeyNotFound;
                productKey.Delete();
                return "";
            });
            if (result != "")
                return result;
            lock (_licensorLock)
            {
                var store = GetLicensor().LicenseStore;
                store.RemoveLicensesForKey(code);
                if (_changeBatches == 0)
                    store.SaveConfiguration();
            }
            return "";
        });

        /// <summary>
        /// Offline deactivation with the permission obtained before; the confirmation is left in
        /// the deactivation folder.
        /// </summary>
        public Task<string> DeactivateProductKey(string key) => RunTry(() => DeactivateLocally(K30.FilterKey(key), out _));

        public IDisposable StartChangeBatch()
        {
            Interlocked.Increment(ref _changeBatches);
            return new ChangeBatch(this);
        }

        public Task<string> SaveActivationRequest(string key, string fileName) => SaveRequest("activation", key, fileName);

        public Task<string> SaveRenewalRequest(string key, string fileName) => SaveRequest("renewal", key, fileName);

        public Task<string> SaveDeactivationRequest(string key, string fileName) => SaveRequest("deactivation", key, fileName);

        /// <summary>
        /// Applies a licence file: its keys and codes go into the data, its codes to the licensor.
        /// </summary>
        public Task<string> LoadLicenseFile(string fileName) => RunTry(() =>
        {
            LicenseFile file;
            using (var reader = File.OpenText(fileName))
                file = FileUtility.ReadFile(reader);
            string result = ApplyLicenseFile(file, ServerBilly.NewLicenseServer);
            Rescan(RescanLevel.Refresh);
            return result;
        });

        /// <summary>
        /// Applies the stored licence files again.
        /// </summary>
        public Task<string> ReloadLicenses() => RunTry(() =>
        {
            string result = string.Join("\n", FileHelper.EnumerateStoredLicenseFiles().ToArray()
                .Select(server => ApplyLicenseFile(FileHelper.GetStoredLicenseFile(server), server))
                .Where(error => error != ""));
            Rescan(RescanLevel.Refresh);
            return result;
        });

        /// <summary>
        /// Applies this server's activation status from the licence service. SyncAndDeleteCodes also
        /// removes the licensor's licenses of keys whose codes the status took away.
        /// </summary>
        public Task Synchronize(SynchronizationMode mode) => Task.Run(() =>
        {
            string result = Try(() =>
            {
                string computerId = ServerComputerId();
                if (computerId == null)
                    return NoComputerId;
                string error = CallLicenseService(client => client.GetMachineActivationStatus(computerId), out string status);
                if (error != "")
                    return error;
                string[] keysWithCodes = KeysWithCodes();
                error = ApplyLicenseFile(ReadLicenseFile(status), ServerBilly.NewLicenseServer);
                if (mode == SynchronizationMode.SyncAndDeleteCodes)
                {
                    lock (_licensorLock)
                    {
                        var store = GetLicensor().LicenseStore;
                        foreach (string code in keysWithCodes.Except(KeysWithCodes()))
                            store.RemoveLicensesForKey(code);
                        store.SaveConfiguration();
                    }
                }
                return error;
            });
            if (result != "")
                ReportError(result);
            Rescan(RescanLevel.Refresh);
        });

        /// <summary>
        /// The settings are already in the data: a running licence server service is restarted, as
        /// the manager's Stop and Start control it, so that it reads them, and the licensor
        /// connects again. The service control is Windows only.
        /// </summary>
        public Task SaveServerSettings() => Task.Run(() =>
        {
            using (var service = new ServiceController("VcLicenseServer"))
            {
                // A stopped service reads the settings when it is started.
                if (service.Status == ServiceControllerStatus.Running)
                {
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(30));
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(30));
                }
            }
            Rescan(RescanLevel.CycleConnection);
            SetLocalState(CheckLocalServer());
        });

        /// <summary>
        /// Commuted when a product of the keys is commuted, else used over the network when a
        /// client given one of the keys holds a feature of its product.
        /// </summary>
        public Task<LicenseUsage> GetKeysLicenseUsage(IEnumerable<string> keys) => Task.Run(() =>
        {
            var data = LicenseData.ReadDataOrThrow();
            var productKeys = keys.Select(key => FindKey(data, K30.FilterKey(key))).Where(pk => pk != null && !pk.IsProductIdNull()).ToArray();
            if (productKeys.Any(pk => pk.ProductsRow.GetCommuterClientsRows().Any(cc => cc.EndDate >= DateTime.Today)))
                return LicenseUsage.Commuted;
            DateTime now = DateTime.UtcNow;
            foreach (var productKey in productKeys)
            {
                var clientIds = productKey.GetClientAssignedProductKeysRows().Select(a => a.ClientId).ToArray();
                var featureIds = productKey.ProductsRow.GetProductFeaturesRows().Select(pf => pf.FeatureId).ToArray();
                if (data.ClientFeatures.Any(cf => clientIds.Contains(cf.ClientId) && featureIds.Contains(cf.FeatureId) &&
                        cf.IsReleaseDateNull() && !cf.IsGrantDateNull() && !cf.IsHoldTimeNull() && cf.GrantDate.AddSeconds(cf.HoldTime) > now))
                    return LicenseUsage.UsedOverNetwork;
            }
            return LicenseUsage.NotUsed;
        });

        /// <summary>
        /// Runs the change in one write of the data; a change that returns an error is not saved.
        /// </summary>
        public Task<string> WriteLicenseData(Func<LicenseData, string> change) => Task.FromResult(Write(change));

        /// <summary>
        /// True when no key needs a deactivation, or the licence service answers within the timeout.
        /// </summary>
        public async Task<bool> CheckDeactivateConnection(LicenseData licenseData, IEnumerable<string> keys, TimeSpan timeout, Action beforeCheck)
        {
            if (!GetKeysToGetPermission(licenseData, keys, DateTime.Today).Any())
                return true;
            beforeCheck?.Invoke();
            var check = Task.Run(() => CheckRemoteServer());
            return await Task.WhenAny(check, Task.Delay(timeout)) == check && check.Result == ServerState.Available;
        }

        /// <summary>
        /// From the licenses found at the last rescan.
        /// </summary>
        public int GetFeatureCommuterLimit(int featureId) => _featureInfo.TryGetValue(featureId, out var info) ? info.CommuterLimit : 0;

        public FeatureActivationTypes GetFeatureActivationTypes(int featureId) =>
            _featureInfo.TryGetValue(featureId, out var info) ? info.ActivationTypes : FeatureActivationTypes.None;

        public void Dispose()
        {
            lock (_timerLock)
            {
                _timer?.Dispose();
                _timer = null;
            }
            lock (_licensorLock)
                CloseLicensor();
            LicenseData?.Dispose();
        }

        private sealed class ChangeBatch : IDisposable
        {
            private LicenseManager _manager;

            public ChangeBatch(LicenseManager manager)
            {
                _manager = manager;
            }

            public void Dispose()
            {
                if (_manager != null && Interlocked.Decrement(ref _manager._changeBatches) == 0)
                {
                    string error = Try(() =>
                    {
                        lock (_manager._licensorLock)
                            _manager.GetLicensor().LicenseStore.SaveConfiguration();
                        return "";
                    });
                    if (error != "")
                        _manager.ReportError(error);
                }
                _manager = null;
            }
        }

        /// <summary>
        /// Calls each key's step in turn, then after (empty result on success); a failure goes on
        /// only when fail returns true.
        /// </summary>
        private static Task<bool> RunBatch(string[] keys, Action<string, int, int> before, Action<string, int, int, string> after,
            Func<string, int, int, string, bool> fail, Func<string, string> step) => Task.Run(() =>
        {
            for (int i = 0; i < keys.Length; i++)
            {
                before?.Invoke(keys[i], i, keys.Length);
                string result = Try(() => step(keys[i]));
                after?.Invoke(keys[i], i, keys.Length, result);
                if (result != "" && !fail(keys[i], i, keys.Length, result))
                    return false;
            }
            return true;
        });

        /// <summary>
        /// An exception's message is the operation's error.
        /// </summary>
        private static string Try(Func<string> operation)
        {
            try
            {
                return operation() ?? "";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        private static Task<string> RunTry(Func<string> operation) => Task.Run(() => Try(operation));

        private string Write(Func<LicenseData, string> change)
        {
            string result = "";
            string error = LicenseData.WriteData(data =>
            {
                result = change(data);
                if (!string.IsNullOrEmpty(result))
                    data.RejectChanges();
            }).Item3;
            return error != "" ? error : result ?? "";
        }

        private string Validate(string code)
        {
            string computerId = ServerComputerId();
            if (computerId == null)
                return NoComputerId;
            DateTime? expiration = null;
            int? period = null;
            string error = CallLicenseService(client => client.QueryProductKeyInformation2(computerId, code, out _, out _, out expiration, out period), out _);
            if (error != "")
                return error;
            return Write(data =>
            {
                var productKey = FindKey(data, code);
                if (productKey == null)
                    return KeyNotFound;
                productKey.LicenseServer = ServerBilly.NewLicenseServer;
                productKey.IsPerpetual = expiration == null;
                if (expiration == null)
                    productKey.SetExpirationDateNull();
                else
                    productKey.ExpirationDate = expiration.Value;
                if (period == null)
                    productKey.SetActivationPeriodNull();
                else
                    productKey.ActivationPeriod = period.Value;
                return "";
            });
        }

        /// <summary>
        /// The licence service answers an activation with this server's activation status, a
        /// licence file.
        /// </summary>
        private string Activate(string code)
        {
            string computerId = ServerComputerId();
            if (computerId == null)
                return NoComputerId;
            string error = CallLicenseService(client => client.ActivateProductKey(computerId, code), out string status);
            return error != "" ? error : ApplyLicenseFile(ReadLicenseFile(status), ServerBilly.NewLicenseServer);
        }

        /// <summary>
        /// The permission comes from the customer portal as the answer to a deactivation request;
        /// it is kept in the deactivation folder, and the data records when it was issued.
        /// </summary>
        private string GetPermission(string code)
        {
            string computerId = ServerComputerId();
            if (computerId == null)
                return NoComputerId;
            string error = ProcessRequest(computerId, MakeRequest("deactivation", computerId, code), out string permission);
            if (error != "")
                return error;
            Directory.CreateDirectory(Path.GetDirectoryName(DeactivationFilePath(code, "permission")));
            File.WriteAllText(DeactivationFilePath(code, "permission"), permission);
            return Write(data =>
            {
                var productKey = FindKey(data, code);
                if (productKey == null)
                    return KeyNotFound;
                data.Deactivations.Rows.Add(productKey.Id, DateTime.Today, null);
                return "";
            });
        }

        private string Deactivate(string code, DeactivationConfirmationMode mode)
        {
            string error = DeactivateLocally(code, out string confirmation);
            if (error != "" || mode != DeactivationConfirmationMode.Deactivation)
                return error;
            error = CallLicenseService(client => client.RevokeProductKeyLicenses(ServerComputerId(), code, confirmation), out _);
            if (error == "")
                File.Delete(DeactivationFilePath(code, "dat"));
            return error;
        }

        /// <summary>
        /// The licensor deactivates the key's licenses with the permission and hands back the
        /// confirmation, which is written to the deactivation folder.
        /// </summary>
        private string DeactivateLocally(string code, out string confirmation)
        {
            confirmation = null;
            string permissionFile = DeactivationFilePath(code, "permission");
            if (!File.Exists(permissionFile))
                return NoPermission;
            var data = LicenseData.ReadDataOrThrow();
            var productKey = FindKey(data, code);
            if (productKey == null)
                return KeyNotFound;
            var features = productKey.GetLicenseCodesRows().Select(lc =>
            {
                var feature = data.Features.FindById(lc.FeatureId);
                return new FeatureEntry(feature.Name, feature.Version, lc.IsHashNull() ? null : lc.Hash);
            }).ToArray();
            string ticket = null;
            lock (_licensorLock)
                GetLicensor().LicenseStore.DeactivateLicenses(features, File.ReadAllText(permissionFile), t =>
                {
                    ticket = t;
                    File.WriteAllText(DeactivationFilePath(code, "dat"), t);
                });
            confirmation = ticket;
            File.Delete(permissionFile);
            return Write(d =>
            {
                foreach (var deactivation in FindKey(d, code).GetDeactivationsRows().Where(dr => dr.IsDeactivationDateNull()))
                    deactivation.DeactivationDate = DateTime.Today;
                return "";
            });
        }

        private Task<string> SaveRequest(string kind, string key, string fileName) => RunTry(() =>
        {
            string computerId = ServerComputerId();
            if (computerId == null)
                return NoComputerId;
            File.WriteAllText(fileName, MakeRequest(kind, computerId, K30.FilterKey(key)));
            return "";
        });

        /// <summary>
        /// A request, as saved to a file for the customer portal or uploaded to it.
        /// </summary>
        private static string MakeRequest(string kind, string computerId, string code) =>
            new SfntStringFilter().EncodeStringMap(new Dictionary<string, string>
            {
                ["request"] = kind,
                ["computerId"] = computerId,
                ["productKey"] = code
            });

        /// <summary>
        /// Puts the keys and codes of the file into the data, then adds its codes to the licensor
        /// and stores the file. The licensor's refusals are the result.
        /// </summary>
        private string ApplyLicenseFile(LicenseFile file, string licenseServer)
        {
            List<CodeEntry> codes = null;
            string error = Write(data =>
            {
                codes = data.UpdateFromLicenseFile(file.Timestamp, file.ActivationStatus, licenseServer, null);
                return "";
            });
            if (error != "")
                return error;
            FileHelper.StoreLicenseFile(licenseServer, file);
            var refusals = new List<string>();
            lock (_licensorLock)
            {
                var store = GetLicensor().LicenseStore;
                foreach (var entry in codes)
                {
                    string result = Try(() => store.AddLicense(entry.Code) ? "" : CodeNotAdded);
                    if (result != "")
                        refusals.Add(K30.FormatKey(entry.ProductKeyCode) + ": " + result);
                }
            }
            return string.Join("\n", refusals);
        }

        private static LicenseFile ReadLicenseFile(string text)
        {
            using (var reader = new StringReader(text))
                return FileUtility.ReadFile(reader);
        }

        private string[] KeysWithCodes() => LicenseData.ReadDataOrThrow().ProductKeys
            .Where(pk => pk.RowState != DataRowState.Deleted && pk.GetLicenseCodesRows().Any())
            .Select(pk => pk.Code)
            .ToArray();

        /// <summary>
        /// Any answer other than Yes is an error: its text, or the server error.
        /// </summary>
        private static string CallLicenseService(Func<NetworkClientServiceSoapClient, LicenseService1.RequestResult> call, out string result)
        {
            result = null;
            NetworkClientServiceSoapClient client = null;
            LicenseService1.RequestResult answer;
            try
            {
                client = new NetworkClientServiceSoapClient();
                answer = call(client);
                client.Close();
            }
            catch (Exception ex)
            {
                client?.Abort();
                return NetworkError + ex.Message;
            }
            if (answer == null || answer.Type != LicenseService1.ResultType.Yes)
                return string.IsNullOrEmpty(answer?.Result) ? ServerError : answer.Result;
            result = answer.Result ?? "";
            return "";
        }

        /// <summary>
        /// Uploads the request to the customer portal and has it processed; the answer's text is the
        /// result.
        /// </summary>
        private static string ProcessRequest(string computerId, string request, out string result)
        {
            result = null;
            string requestId;
            using (var writer = new RequestWriter(computerId))
            {
                writer.Write(request);
                writer.Flush();
                if (writer.Failed)
                    return writer.Error;
                requestId = writer.RequestId;
            }
            ClientServiceClient client = null;
            OperationResult operation;
            LicenseService2.RequestResult answer;
            try
            {
                client = new ClientServiceClient();
                operation = client.ProcessRequest2(computerId, requestId, out answer);
                client.Close();
            }
            catch (Exception ex)
            {
                client?.Abort();
                return NetworkError + ex.Message;
            }
            if (operation == null || operation.Type != Enum.OperationResultType.Success)
                return string.IsNullOrEmpty(operation?.Message) ? ServerError : operation.Message;
            if (answer == null || answer.Type != LicenseService2.ResultType.Yes)
                return string.IsNullOrEmpty(answer?.Result) ? ServerError : answer.Result;
            result = answer.Result ?? "";
            return "";
        }

        /// <summary>
        /// Written by the license server's plug-in when the server starts.
        /// </summary>
        private string ServerComputerId() => Setting(LicenseData.ReadDataOrThrow(), "ServerComputerId");

        private static string Setting(LicenseData data, string name) =>
            data.Settings.Where(s => s.Name == name && !s.IsNull("Value")).Select(s => s.Value).FirstOrDefault();

        private static string DeactivationFilePath(string code, string extension) =>
            StoragePaths.GetCommonDataFilePath(Path.Combine("Deactivations", code + "." + extension));

        private static LicenseData.ProductKeysRow FindKey(LicenseData data, string code) =>
            data.ProductKeys.FirstOrDefault(pk => pk.RowState != DataRowState.Deleted && pk.Code == code);

        /// <summary>
        /// An activation that has ended, with no renewal still running (as the manager's offline
        /// deactivation tells, 5411).
        /// </summary>
        private static bool IsActivationOver(LicenseData.ProductKeysRow productKey, DateTime today) =>
            !productKey.IsServerInfoActivationEndNull() && productKey.ServerInfoActivationEnd < today &&
            (productKey.IsServerInfoRenewalStartNull() || !productKey.IsServerInfoRenewalEndNull() && productKey.ServerInfoRenewalEnd < today);

        /// <summary>
        /// Rescans the licensor's licenses and features into the data; CycleConnection connects the
        /// licensor anew first. Quiet reports no error.
        /// </summary>
        private void Rescan(RescanLevel level)
        {
            string error = Try(() =>
            {
                lock (_licensorLock)
                {
                    if (level == RescanLevel.CycleConnection)
                        CloseLicensor();
                    var store = GetLicensor().LicenseStore;
                    var licenses = store.GetAllLicenses(LicenseLocations.Held).ToArray();
                    var features = store.GetInfoForAllFeatures(LicenseLocations.Held).ToArray();
                    Dictionary<int, TransientFeatureInfo> featureInfo = null;
                    string result = Write(data =>
                    {
                        data.UpdateFromLicenseInfo(licenses, features, out featureInfo, out _);
                        return "";
                    });
                    if (result == "")
                        _featureInfo = featureInfo;
                    return result;
                }
            });
            if (error != "" && level != RescanLevel.Quiet)
                ReportError(error);
        }

        /// <summary>
        /// The licensor as manager of the local network license server, on the server's port.
        /// </summary>
        private ILicensor GetLicensor()
        {
            if (_licensor == null)
            {
                var licensor = LicensorSource();
                try
                {
                    var settings = LicensorSessionSettings.DefaultSettings;
                    string traceFile = LicenseData.TraceFilePath;
                    if (LicenseData.Tracing != TraceLevels.None && !string.IsNullOrEmpty(traceFile))
                    {
                        settings.TraceLevel = LicenseData.Tracing;
                        settings.TraceFilePath = string.IsNullOrEmpty(LogName) ? traceFile : Path.Combine(Path.GetDirectoryName(traceFile),
                            Path.GetFileNameWithoutExtension(traceFile) + "_" + LogName + Path.GetExtension(traceFile));
                    }
                    ((INetworkServer)licensor).Initialize(LicenseData.ServerPort, settings);
                }
                catch
                {
                    licensor.Dispose();
                    throw;
                }
                _licensor = licensor;
            }
            return _licensor;
        }

        private void CloseLicensor()
        {
            if (_licensor == null)
                return;
            if (_licensor.IsInitialized)
                ((INetworkServer)_licensor).Terminate();
            _licensor.Dispose();
            _licensor = null;
        }

        private void CheckConnections(object state)
        {
            SetLocalState(CheckLocalServer());
            SetRemoteState(CheckRemoteServer());
            lock (_timerLock)
                _timer?.Change(_checkInterval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// The bootstrapper's finding that the stored codes are for another computer, else what the
        /// licensor finds when it asks the server for its information.
        /// </summary>
        private ServerState CheckLocalServer()
        {
            try
            {
                if (Setting(LicenseData.ReadDataOrThrow(), "IsComputerIdMismatchDetected") == bool.TrueString)
                    return ServerState.ComputerIdMismatchError;
                lock (_licensorLock)
                    LocalServerVersion = GetLicensor().LicenseStore.GetServerInfo().ServerVersion;
                return ServerState.Available;
            }
            catch (ComputerIdMismatchException)
            {
                return ServerState.ComputerIdMismatchError;
            }
            catch (LicenseServerException)
            {
                lock (_licensorLock)
                    CloseLicensor();
                return ServerState.NotAvailable;
            }
            catch (Exception ex)
            {
                ReportError(ex.Message);
                return ServerState.SetupError;
            }
        }

        /// <summary>
        /// Available when the licence service answers at all, a refusal included.
        /// </summary>
        private ServerState CheckRemoteServer() =>
            CallLicenseService(client => client.GetMachineActivationStatus(ServerComputerId() ?? ""), out _).StartsWith(NetworkError)
                ? ServerState.NotAvailable : ServerState.Available;

        private void SetLocalState(ServerState state)
        {
            if (LocalServerState == state)
                return;
            LocalServerState = state;
            LocalServerStateChanged?.Invoke(this, new ServerStateChangedArgs(state));
        }

        private void SetRemoteState(ServerState state)
        {
            if (RemoteServerState == state)
                return;
            RemoteServerState = state;
            RemoteServerStateChanged?.Invoke(this, new ServerStateChangedArgs(state));
        }

        private void ReportError(string message)
        {
            LogHelper.LogError(5350, message);
            UpdateErrorOccurred?.Invoke(this, new ErrorEventArgs(ErrorLevel.Error, message));
        }
    }
}
