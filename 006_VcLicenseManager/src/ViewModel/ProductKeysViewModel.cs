/*
 * Turns the product key rows of the license data into a list of row view models and runs add,
 * activate, renew, deactivate and remove commands on the keys the user has selected. Refresh
 * rebuilds the list from rows not marked Deleted through MakeProductKeyViewModel, which works out
 * each key's status, renewable date and expiration text as of today, and then drops selected keys
 * that are no longer listed. Each command runs inside Parent.TryAsync and branches on
 * Parent.Manager.RemoteServerState. Any state other than Local takes a multi-key online flow:
 * validate, get permission, deactivate, then activate or renew, then synchronize, with per-key
 * callbacks for status text, logging and failure. Local takes a single-key offline flow that
 * writes a request file chosen in a save dialog. The online flows call StartOp before anything
 * else, because Fail reads the title and idle text that StartOp stores, and they fetch the data
 * again before each step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using VcLicenseServerData;
using TelveVo.Licensor.Utility;
using VcLicenseServerModule;
using System.Windows;

namespace VcLicenseManager.ViewModel
{
    /// <summary>
    /// Detail pane for the product keys of a license server; Parent, OnPropertyChanged and
    /// OnMessageBoxRequested are inherited, since this class does not declare them.
    /// </summary>
    internal class ProductKeysViewModel : DetailsViewModel
    {
        /// <summary>
        /// Current selection shown by the view; the constructor sets it to an empty array, and
        /// Refresh reduces it to keys that are still listed.
        /// </summary>
        private ProductKeyViewModel[] _selectedKeys;
        /// <summary>
        /// One list instance kept for the lifetime of the view model and refreshed in place, so
        /// anything bound to ProductKeys keeps the same collection.
        /// </summary>
        private readonly ItemList<ProductKeyViewModel> _keys = new ItemList<ProductKeyViewModel>();
        /// <summary>
        /// Written by StartOp and read by Fail: _opTitle becomes the caption of the error box and
        /// _opError the idle status text after a failure.
        /// </summary>
        private string _opTitle, _opError;

        public ProductKeysViewModel(LicenseServerViewModel parent)
            : base(parent)
        {
            // An empty array rather than null, so the LINQ query in Refresh and the Count() checks
            // in the offline flows can run before the first selection.
            SelectedKeys = new ProductKeyViewModel[0];
        }

        /// <summary>
        /// Does nothing while Parent.Manager is null, so the list and the selection keep their
        /// previous contents.
        /// </summary>
        public override void Refresh(LicenseData data)
        {
            if (Parent.Manager != null)
            {
                // Rows marked Deleted stay in the table until their changes are accepted, so they
                // are filtered out here; each remaining row gets a new view model whose status is
                // computed against today's date.
                _keys.Refresh(data, (from pk in data.ProductKeys
                                     where pk.RowState != System.Data.DataRowState.Deleted
                                     select MakeProductKeyViewModel(pk)));

                // Remove non-existent keys from the current selection
                if ((from k in _selectedKeys where !_keys.Contains(k) select k).Any())
                {
                    // Intersect keeps the order of the old selection and also drops duplicates;
                    // the notification is raised only when at least one key disappeared, so an
                    // unchanged selection raises nothing.
                    _selectedKeys = _selectedKeys.Intersect(_keys).ToArray();
                    OnPropertyChanged("SelectedKeys");
                }
            }
        }

        /// <summary>
        /// Hands out the internal list itself, so callers see later refreshes without fetching the
        /// property again.
        /// </summary>
        public IList<ProductKeyViewModel> ProductKeys { get { return _keys; } }

        /// <summary>
        /// The setter compares array references, so assigning a new array with the same keys still
        /// raises the change notification.
        /// </summary>
        public ProductKeyViewModel[] SelectedKeys
        {
            get { return _selectedKeys; }
            set
            {
                if (_selectedKeys != value)
                {
                    _selectedKeys = value;
                    OnPropertyChanged("SelectedKeys");
                }
            }
        }

        public async Task AddProductKey(string productKey)
        {
            // TryAsync wraps the whole operation, so every add, activate, renew, deactivate or
            // remove runs through the parent's shared handling.
            await Parent.TryAsync(async () =>
            {
                // LogAsyncOperation logs either the success or the failure text under event 5458
                // and returns the error string; the checks below treat an empty string as success.
                string err = await LogHelper.LogAsyncOperation(5458,
                    "Product key " + productKey + " added",
                    "Could not add product key " + productKey + ".",
                    () => Parent.Manager.AddProductKey(productKey));
                if (err != "")
                {
                    // The error text is shown unchanged, and the list is not refreshed after a
                    // failed add.
                    OnMessageBoxRequested(err,
                        "Add product key",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                }
                else
                {
                    // The parameterless Refresh is awaited before the idle status is set, so the
                    // new key is already listed when the status text appears.
                    await Refresh();
                    Parent.IdleStatus = "Product key added.";
                }
            });
        }

        public async Task ActivateSelectedProductKeys()
        {
            await Parent.TryAsync(async () =>
            {
                // Only a Local server state takes the offline path; every other state is treated
                // as online and may activate several keys at once.
                if (Parent.Manager.RemoteServerState != ServerState.Local)
                {
                    await ActivateSelectedKeysOnline();
                }
                else
                {
                    // Offline activation writes one request file for one key, so more than one
                    // selected key only produces the 5402 notice.
                    if (SelectedKeys.Count() > 1)
                    {
                        OnMessageBoxRequested(
                            "5402: Only one key at a time can be activated in offline mode.",
                            "Activating keys",
                            MessageBoxButton.OK,
                            MessageBoxImage.Asterisk
                            );
                    }
                    else
                    {
                        Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                        // The formatted key is used both in the proposed file name and as the key
                        // passed to SaveActivationRequest.
                        string formattedKey = K30.FormatKey(SelectedKeys[0].KeyString);
                        // The UTC time is formatted down to the minute, so two requests for the
                        // same key within one minute get the same proposed name.
                        saveDialog.FileName = string.Format("{0}_activation_request_{1:yyyyMMdd-HHmm}", formattedKey, DateTime.UtcNow);
                        saveDialog.DefaultExt = ".dat";
                        saveDialog.Filter = "License files (.dat)|*.dat|All files|*.*";
                        saveDialog.FilterIndex = 1;
                        saveDialog.Title = @"Save product key activation request file";
                        // ShowDialog returns a nullable bool; cancelling or closing the dialog
                        // gives false here, and nothing is saved and no status is changed.
                        if (saveDialog.ShowDialog().GetValueOrDefault())
                        {
                            Parent.OperationStatus = "Saving activation request file...";
                            // SaveActivationRequest returns an error string, with empty meaning
                            // the file was written; failures are logged with the path and shown to
                            // the user.
                            string err = await Parent.Manager.SaveActivationRequest(formattedKey, saveDialog.FileName);
                            if (err != "")
                            {
                                LogHelper.LogError(5459, "Could not save activation request file for " + formattedKey + " to:\n" + saveDialog.FileName + "\n" + err);
                                OnMessageBoxRequested(
                                    $"Could not save activation request file:\r\r{err}",
                                    "Error activating keys",
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error
                                    );
                                Parent.IdleStatus = "Saving activation request file failed.";
                            }
                            else
                            {
                                LogHelper.LogInformation(5459, "Activation request file saved for " + formattedKey + " to:\n" + saveDialog.FileName);
                                Parent.IdleStatus = "Activation request file saved.";
                            }
                        }
                    }
                }
            });
        }

        public async Task RenewSelectedProductKeys()
        {
            await Parent.TryAsync(async () =>
            {
                // Renewal follows the same split as activation: online for any state other than
                // Local, otherwise the single-key offline renewal.
                if (Parent.Manager.RemoteServerState != ServerState.Local)
                {
                    await RenewSelectedKeysOnline();
                }
                else
                {
                    await RenewSelectedKeysOffline();
                }
            });
        }

        public async Task DeactivateSelectedProductKeys(DeactivateScenario scenario)
        {
            await Parent.TryAsync(async () =>
            {
                // The date is read once, so every check in the offline deactivation compares
                // against the same day even if the operation runs past midnight.
                DateTime today = DateTime.Today;
                if (Parent.Manager.RemoteServerState != ServerState.Local)
                {
                    await DeactivateSelectedKeysOnline();
                }
                else
                {
                    // The scenario from the caller decides later whether the offline flow asks for
                    // confirmation and which wording it uses.
                    await DeactivateSelectedKeysOffline(scenario, today);
                }
            });
        }

        #region Removing Keys

        /// <summary>
        /// Removal is refused while any selected key is in use on the network or commuted;
        /// otherwise the user confirms, and each key is removed inside one change batch.
        /// </summary>
        public async Task RemoveSelectedProductKeys()
        {
            await Parent.TryAsync(async () =>
            {
                DateTime today = DateTime.Today;
                // Filled inside the WriteLicenseData callback; if the callback never runs, the
                // array stays empty and the removal loop does nothing.
                string[] keysToRemove = { };
                bool someKeysAreActivated = false;
                // Usage is checked for all selected keys together, so a single key in use blocks
                // the removal of the whole selection.
                LicenseUsage usage =
                    await Parent.Manager.GetKeysLicenseUsage(
                        (from sk in SelectedKeys select sk.KeyString)
                    );
                switch (usage)
                {
                case LicenseUsage.Unused:
                    // The callback only reads rows and returns an empty string, so err is
                    // non-empty only if WriteLicenseData itself reports an error.
                    string err = await Parent.Manager.WriteLicenseData(data =>
                    {
                        // Joining on Id keeps only selected keys that still have a non-deleted
                        // row; a selected key whose row has vanished is silently left out.
                        LicenseData.ProductKeysRow[] rowsToRemove =
                            (from sk in SelectedKeys
                             join pk in
                                 (from p in data.ProductKeys
                                  where p.RowState != System.Data.DataRowState.Deleted
                                  select p)
                             on sk.Id equals pk.Id
                             select pk).ToArray();
                        keysToRemove = (from pk in rowsToRemove select pk.Code).ToArray();
                        // A key counts as activated when its activation start is set and not
                        // invalidated, or when any license code runs today: start date on or
                        // before today and no end date or an end after today. A code that started
                        // yesterday and ends tomorrow counts; one whose end date is today does
                        // not.
                        someKeysAreActivated = rowsToRemove.Any(pk =>
                            (!pk.IsServerInfoActivationStartNull() && pk.IsServerInfoActivationInvalidatedNull())
                                || pk.GetLicenseCodesRows().Any(lc => lc.StartDate.Date <= today && (lc.IsEndDateNull() || lc.EndDate > today))
                            );
                        return "";
                    });
                    if (string.IsNullOrEmpty(err))
                    {
                        MessageBoxResult res;
                        // Activated keys get the stronger warning because removing them leaves
                        // their licenses locked to this computer.
                        if (someKeysAreActivated)
                        {
                            res = OnMessageBoxRequested(
                                "Some of the keys are activated. If you remove these keys, the licenses will no longer be available, but they will still be locked to this computer.\n\n" +
                                    "Do you really want to remove these keys?",
                                "Remove product keys",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Warning);
                        }
                        else
                        {
                            res = OnMessageBoxRequested(
                                "Are you sure you want to remove these product keys?",
                                "Remove product keys",
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question);
                        }
                        // Answering No removes nothing, but the rescan below still runs.
                        if (res == MessageBoxResult.Yes)
                        {
                            // Keys are removed one by one; the first failure breaks the loop, so
                            // keys removed before it stay removed and later ones are not
                            // attempted.
                            using (var batch = Parent.Manager.StartChangeBatch())
                            {
                                foreach (var sk in keysToRemove)
                                {
                                    err = await LogHelper.LogAsyncOperation(5463,
                                        "Product key " + sk + " removed.",
                                        "Error removing product key " + sk + ".",
                                        async () =>
                                        {
                                            return await Parent.Manager.RemoveProductKey(sk);
                                        });
                                    if (!string.IsNullOrEmpty(err))
                                    {
                                        break;
                                    }
                                }
                            }
                        }
                        // The rescan runs whether the user declined, all keys were removed or a
                        // removal failed, so the list always reloads from the manager.
                        Parent.Manager.BeginRescanLicenseData(RescanLevel.All);
                    }
                    // At this point err holds either the WriteLicenseData error or the error from
                    // the last removal attempted.
                    if (!string.IsNullOrEmpty(err))
                    {
                        OnMessageBoxRequested(err,
                            "Remove product keys",
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    break;
                // Any usage other than Unused ends here; only UsedOnNetwork gets the network text,
                // and every other value gets the commuted text.
                default:
                    string wrongState;
                    if (usage == LicenseUsage.UsedOnNetwork)
                    {
                        wrongState = @"5414: Cannot remove product key that is currently used over the network.";
                    }
                    else
                    {
                        wrongState = @"5415: Cannot remove product key that is commuted.";
                    }
                    OnMessageBoxRequested(
                        wrongState,
                        "Remove product keys",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk);
                    break;
                }
            });
        }

        #endregion

        /// <summary>
        /// Must be called at the start of each online flow, before TryGetDataOrFail or any batch
        /// can call Fail, which reads the two fields set here.
        /// </summary>
        private void StartOp(string errTitle, string error)
        {
            _opTitle = errTitle;
            _opError = error;
        }

        /// <summary>
        /// Passed as the failure callback to TryGetDataOrFail and called directly for usage
        /// conflicts: it sets the idle text from StartOp, starts a full rescan so the list shows
        /// the partial result, and then shows the error.
        /// </summary>
        private void Fail(string error)
        {
            Parent.IdleStatus = _opError;
            Parent.Manager.BeginRescanLicenseData(RescanLevel.All);
            OnMessageBoxRequested(error, _opTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// The batch passes a zero-based index, shown one-based: the first of three keys reads "(1
        /// / 3)".
        /// </summary>
        private void OnBeforeValidate(string key, int ix, int tot)
        {
            Parent.OperationStatus = $"Validating keys... ({(ix + 1)} / {tot})";
        }

        private void OnBeforeActivate(string key, int ix, int tot)
        {
            Parent.OperationStatus = $"Activating keys... ({(ix + 1)} / {tot})";
        }

        private void OnBeforeDeactivate(string key, int ix, int tot)
        {
            Parent.OperationStatus = $"Deactivating keys... ({(ix + 1)} / {tot})";
        }

        private void OnBeforeRenew(string key, int ix, int tot)
        {
            Parent.OperationStatus = $"Renewing keys... ({(ix + 1)} / {tot})";
        }

        private void OnBeforeGetPermission(string key, int ix, int tot)
        {
            Parent.OperationStatus = $"Getting deactivation permission for keys... ({(ix + 1)} / {tot})";
        }

        /// <summary>
        /// Takes no key arguments because the connection check reports one step for the whole
        /// batch.
        /// </summary>
        private void OnBeforeConnectionCheck()
        {
            Parent.OperationStatus = $"Checking connection to license server...";
        }

        /// <summary>
        /// Hands the batch result for the key to LogOperation together with both the success and
        /// the error wording, under event 5464.
        /// </summary>
        private void OnAfterValidate(string key, int ix, int tot, string result)
        {
            string formattedKey = K30.FormatKey(key);
            LogHelper.LogOperation(5464,
                "Product key " + formattedKey + " validated online.",
                "Error validating product key " + formattedKey + " online.",
                () => result);
        }

        /// <summary>
        /// Same pattern as validation, under event 5465, with the key formatted for the log text.
        /// </summary>
        private void OnAfterActivate(string key, int ix, int tot, string result)
        {
            string formattedKey = K30.FormatKey(key);
            LogHelper.LogOperation(5465,
                "Product key " + formattedKey + " activated online.",
                "Error activating product key " + formattedKey + " online.",
                () => result);
        }

        /// <summary>
        /// Same pattern under event 5466; used by both the Checked and the Unchecked deactivation
        /// batches.
        /// </summary>
        private void OnAfterDeactivate(string key, int ix, int tot, string result)
        {
            string formattedKey = K30.FormatKey(key);
            LogHelper.LogOperation(5466,
                "Product key " + formattedKey + " deactivated online.",
                "Error deactivating product key " + formattedKey + " online.",
                () => result);
        }

        /// <summary>
        /// Same pattern under event 5467 for renewals.
        /// </summary>
        private void OnAfterRenew(string key, int ix, int tot, string result)
        {
            string formattedKey = K30.FormatKey(key);
            LogHelper.LogOperation(5467,
                "Product key " + formattedKey + " renewed online.",
                "Error renewing product key " + formattedKey + " online.",
                () => result);
        }

        /// <summary>
        /// Same pattern under event 5468 for deactivation permissions.
        /// </summary>
        private void OnAfterGetPermission(string key, int ix, int tot, string result)
        {
            string formattedKey = K30.FormatKey(key);
            LogHelper.LogOperation(5468,
                "Product key " + formattedKey + " deactivation permission obtained online.",
                "Error getting deactivation permission for product key " + formattedKey + " online.",
                () => result);
        }

        /// <returns>True: ok, false: failed.</returns>
        private bool FailValidate(string key, int ix, int tot, string result)
        {
            // Every Fail* callback routes through Fail and always returns false; the deactivation
            // flow passes a lambda returning true for validation instead, so a failed validation
            // there shows no error box.
            Fail($"Error validating product key {K30.FormatKey(key)}:\n\n{result}");
            return false;
        }

        /// <returns>True: ok, false: failed.</returns>
        private bool FailActivate(string key, int ix, int tot, string result)
        {
            // The key is formatted before it is shown, so the user sees the same form as in the
            // list.
            Fail($"Error activating product key {K30.FormatKey(key)}:\n\n{result}");
            return false;
        }

        /// <returns>True: ok, false: failed.</returns>
        private bool FailDeactivate(string key, int ix, int tot, string result)
        {
            Fail($"Error deactivating product key {K30.FormatKey(key)}:\n\n{result}");
            return false;
        }

        /// <returns>True: ok, false: failed.</returns>
        private bool FailRenew(string key, int ix, int tot, string result)
        {
            Fail($"Error renewing product key {K30.FormatKey(key)}:\n\n{result}");
            return false;
        }

        /// <returns>True: ok, false: failed.</returns>
        private bool FailGetPermission(string key, int ix, int tot, string result)
        {
            Fail($"Error getting deactivation permission for product key {K30.FormatKey(key)}:\n\n{result}");
            return false;
        }

        /// <summary>
        /// Order: validate, check that keys to be deactivated are unused, get permission,
        /// deactivate, activate, synchronize, then report keys that still need renewal. Data is
        /// fetched again before each step that reads it, because the previous step may have changed
        /// it.
        /// </summary>
        private async Task ActivateSelectedKeysOnline()
        {
            await Parent.TryAsync(async () =>
            {
                StartOp("Error activating keys", "Key activation failed.");
                DateTime today = DateTime.Today;
                LicenseData data;
                // Fail is handed in for error reporting; a null result ends the flow without any
                // further message here.
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                // Only the keys GetKeysToValidate picks are validated; no after-callback is
                // passed, so validations during activation are not logged per key.
                string[] validateKeys = Parent.Manager.GetKeysToValidate(data,
                    (from sk in SelectedKeys select sk.KeyString));
                if (!await Parent.Manager.ValidateBatch(validateKeys, OnBeforeValidate, null, FailValidate)) return;
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                // GetKeyBatch splits the selection into keys to activate, deactivate and renew for
                // this operation and date.
                KeyBatch batch = Parent.Manager.GetKeyBatch(data, BatchOperation.Activate,
                    (from sk in SelectedKeys select sk.KeyString), today);
                // The switch has no default, so any usage value other than the two handled goes on
                // as Unused.
                LicenseUsage usage = await Parent.Manager.GetKeysLicenseUsage(batch.KeysToDeactivate);
                switch (usage)
                {
                case LicenseUsage.Unused:
                    break;
                case LicenseUsage.UsedOnNetwork:
                    Fail(@"5416: Some keys that need to be deactivated before the selected keys can be activated are still in use over the network.");
                    return;
                case LicenseUsage.Commuted:
                    Fail(@"5417: Some keys that need to be deactivated before the selected keys can be activated are still commuted.");
                    return;
                }
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                // Permission is requested only for the keys GetKeysToGetPermission picks from
                // those to be deactivated.
                string[] keysToGetPermission = Parent.Manager.GetKeysToGetPermission(data, batch.KeysToDeactivate, today);
                if (!await Parent.Manager.GetPermissionBatch(keysToGetPermission,
                    OnBeforeGetPermission, OnAfterGetPermission, FailGetPermission)) return;

                // Deactivation runs before activation; if it fails, a synchronization in Ask mode
                // follows and activation is not attempted.
                if (!await Parent.Manager.DeactivateBatch(batch.KeysToDeactivate, DeactivationConfirmationMode.Checked,
                    OnBeforeDeactivate, OnAfterDeactivate, FailDeactivate))
                {
                    await Parent.Manager.Synchronize(SynchronizationMode.Ask);
                    return;
                }

                // A failed activation returns without synchronizing or setting the pending status;
                // Fail has already started a rescan.
                if (!await Parent.Manager.ActivateBatch(batch.KeysToActivate, OnBeforeActivate, OnAfterActivate, FailActivate)) return;

                await SyncIfMultipleKeys(batch);
                if (batch.KeysToDeactivate.Length > 0)
                {
                    // The count comes from the selection, not from the batch, and keys deactivated
                    // in this flow are reported as renewed.
                    Parent.PendingIdleStatus = $"{SelectedKeys.Length} key(s) activated and {batch.KeysToDeactivate.Length} key(s) renewed.";
                }
                else
                {
                    Parent.PendingIdleStatus = $"{SelectedKeys.Length} key(s) activated.";
                }
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                // Lists selected keys whose activation is missing, invalidated or ended before
                // today and whose renewal is also missing, invalidated or ended before today.
                // Example: activation ended yesterday and no renewal start means the key is
                // listed; a renewal ending tomorrow keeps it off the list.
                var renewList =
                    (from pk in
                         (from sk in SelectedKeys
                          join pk in
                              (from p in data.ProductKeys
                               where p.RowState != System.Data.DataRowState.Deleted
                               select p)
                          on sk.Id equals pk.Id
                          select pk)
                     where (pk.IsServerInfoActivationStartNull()
                         || !pk.IsServerInfoActivationInvalidatedNull()
                         || (!pk.IsServerInfoActivationEndNull() && pk.ServerInfoActivationEnd < today))
                         &&
                         (pk.IsServerInfoRenewalStartNull()
                         || !pk.IsServerInfoRenewalInvalidatedNull()
                         || (!pk.IsServerInfoRenewalEndNull() && pk.ServerInfoRenewalEnd < today))
                     select K30.FormatKey(pk.Code)).ToArray();
                // The rescan is started before the renewal message, so the list can update while
                // the message is open.
                Parent.CheckForDeactivatedKeys();
                Parent.Manager.BeginRescanLicenseData(RescanLevel.All);
                if (renewList.Any())
                {
                    string msg = string.Format("The following keys need to be renewed:\n\n{0}", string.Join("\n", renewList));
                    OnMessageBoxRequested(msg,
                        "Product key renewal needed",
                        MessageBoxButton.OK, MessageBoxImage.Information);
                }
            });
        }

        /// <summary>
        /// Like activation, but validations are logged per key, a 20 second connection check on the
        /// keys to deactivate can fall back to offline renewal, and renewal runs before
        /// deactivation and activation.
        /// </summary>
        private async Task RenewSelectedKeysOnline()
        {
            await Parent.TryAsync(async () =>
            {
                DateTime today = DateTime.Today;
                StartOp("Error renewing keys", "Key renewal failed.");
                LicenseData data;
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                string[] validateKeys = Parent.Manager.GetKeysToValidate(data,
                    (from sk in SelectedKeys select sk.KeyString));
                if (!await Parent.Manager.ValidateBatch(validateKeys, OnBeforeValidate, OnAfterValidate, FailValidate)) return;
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                KeyBatch batch = Parent.Manager.GetKeyBatch(data, BatchOperation.Renew,
                    (from sk in SelectedKeys select sk.KeyString), today);
                LicenseUsage usage = await Parent.Manager.GetKeysLicenseUsage(batch.KeysToDeactivate);
                switch (usage)
                {
                case LicenseUsage.Unused:
                    break;
                case LicenseUsage.UsedOnNetwork:
                    Fail(@"5418: Some keys that need to be deactivated before the selected keys can be renewed are still in use over the network.");
                    return;
                case LicenseUsage.Commuted:
                    Fail(@"5419: Some keys that need to be deactivated before the selected keys can be renewed are still commuted.");
                    return;
                }
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                // Without a connection the flow switches to offline renewal, which accepts only
                // one selected key.
                if (!await Parent.Manager.CheckDeactivateConnection(data, batch.KeysToDeactivate,
                    TimeSpan.FromSeconds(20),
                    OnBeforeConnectionCheck))
                {
                    await RenewSelectedKeysOffline();
                    return;
                }

                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                string[] keysToGetPermission = Parent.Manager.GetKeysToGetPermission(data, batch.KeysToDeactivate, today);
                if (!await Parent.Manager.GetPermissionBatch(keysToGetPermission,
                    OnBeforeGetPermission, OnAfterGetPermission, FailGetPermission)) return;
                // Renewal runs right after permission is obtained, before any deactivation, and a
                // failure stops the flow there.
                if (!await Parent.Manager.RenewBatch(batch.KeysToRenew, OnBeforeRenew, OnAfterRenew, FailRenew)) return;

                // Same rule as in activation: a failed deactivation triggers a synchronization in
                // Ask mode and stops the flow.
                if (!await Parent.Manager.DeactivateBatch(batch.KeysToDeactivate, DeactivationConfirmationMode.Checked,
                    OnBeforeDeactivate, OnAfterDeactivate, FailDeactivate))
                {
                    await Parent.Manager.Synchronize(SynchronizationMode.Ask);
                    return;
                }
                if (!await Parent.Manager.ActivateBatch(batch.KeysToActivate, OnBeforeActivate, OnAfterActivate, FailActivate)) return;

                await SyncIfMultipleKeys(batch);
                // The count again comes from the selection, regardless of how many keys the batch
                // renewed, activated or deactivated.
                Parent.PendingIdleStatus = $"{SelectedKeys.Length} key(s) renewed.";
                Parent.CheckForDeactivatedKeys();
                Parent.Manager.BeginRescanLicenseData(RescanLevel.All);
            });
        }

        private async Task SyncIfMultipleKeys(KeyBatch batch)
        {
            // The sum of renewals and the larger of activations and deactivations must exceed one.
            // Example: one renewal alone gives 1 and no sync; one activation paired with one
            // deactivation gives 1 and no sync; one renewal plus one activation gives 2 and a
            // sync.
            if (batch.KeysToRenew.Length + Math.Max(batch.KeysToActivate.Length, batch.KeysToDeactivate.Length) > 1)
                await Parent.Manager.Synchronize(SynchronizationMode.Auto);
        }

        /// <summary>
        /// Has no TryAsync of its own; both callers already run inside one. It only writes a
        /// renewal request file for a single validated key.
        /// </summary>
        private async Task RenewSelectedKeysOffline()
        {
            if (SelectedKeys.Count() > 1)
            {
                OnMessageBoxRequested(
                    "5403: Only one key at a time can be renewed in offline mode.",
                    "Renewing keys",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk
                    );
            }
            else
            {
                DateTime today = DateTime.Today;
                // The Id finds the row below; the formatted key names the file and is passed to
                // SaveRenewalRequest.
                int selectedKeyId = SelectedKeys[0].Id;
                string formattedKey = K30.FormatKey(SelectedKeys[0].KeyString);
                string filteredKey = K30.FilterKey(formattedKey);
                LicenseData data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                // The row is looked up again in freshly fetched data, so a key removed since the
                // last refresh gives 5404.
                LicenseData.ProductKeysRow pkr = data.ProductKeys.FindById(selectedKeyId);
                if (pkr == null)
                {
                    OnMessageBoxRequested(
                        @"5404: Product key not found.",
                        "Error renewing keys",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                    return;
                }
                else if (pkr.IsLicenseServerNull())
                {
                    // A key with no license server recorded counts as not validated, and no
                    // request file can be written for it.
                    OnMessageBoxRequested(
                        @"5405: Product key not validated.",
                        "Error renewing keys",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                    return;
                }
                else
                {
                    Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog();
                    // Same naming as the activation request: formatted key, fixed suffix and UTC
                    // time to the minute.
                    saveDialog.FileName = string.Format("{0}_renewal_request_{1:yyyyMMdd-HHmm}", formattedKey, DateTime.UtcNow);
                    saveDialog.DefaultExt = ".dat";
                    saveDialog.Filter = "License files (.dat)|*.dat|All files|*.*";
                    saveDialog.FilterIndex = 1;
                    saveDialog.Title = @"Save product key renewal request file";
                    // Cancelling the dialog ends the renewal with no status change.
                    if (saveDialog.ShowDialog().GetValueOrDefault())
                    {
                        Parent.OperationStatus = "Saving renewal request file...";
                        // An empty error string means the file was written; failures are logged
                        // under event 5460 with the path.
                        string err = await Parent.Manager.SaveRenewalRequest(formattedKey, saveDialog.FileName);
                        if (err != "")
                        {
                            LogHelper.LogError(5460, "Could not save renewal request file for " + formattedKey + " to:\n" + saveDialog.FileName + "\n" + err);
                            OnMessageBoxRequested(
                                $"Could not save renewal request file:\r\r{err}",
                                "Error renewing keys",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                                );
                            Parent.IdleStatus = "Saving renewal request file failed.";
                        }
                        else
                        {
                            LogHelper.LogInformation(5460, "Renewal request file saved for " + formattedKey + " to:\n" + saveDialog.FileName);
                            Parent.IdleStatus = "Renewal request file saved.";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unlike activation and renewal, validation failures are ignored and the connection is
        /// checked for all selected keys; without a connection the flow falls back to offline
        /// deactivation with the NoConnection scenario.
        /// </summary>
        private async Task DeactivateSelectedKeysOnline()
        {
            await Parent.TryAsync(async () =>
            {
                DateTime today = DateTime.Today;
                StartOp("Error deactivating keys", "Key deactivation failed.");
                LicenseData data;
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                string[] validateKeys = Parent.Manager.GetKeysToValidate(data,
                    (from sk in SelectedKeys select sk.KeyString));
                // The lambda returning true replaces FailValidate, so a key that fails validation
                // shows no error box.
                if (!await Parent.Manager.ValidateBatch(validateKeys, OnBeforeValidate, OnAfterValidate, (k, ix, tot, result) => true)) return;
                Parent.OperationStatus = "Checking connection...";
                // Stays default and null unless the connection check succeeds; both are read only
                // inside the go branch.
                KeyBatch batch = default(KeyBatch);
                string[] keysToGetPermission = null;
                data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                bool go = await Parent.Manager.CheckDeactivateConnection(data,
                    (from sk in SelectedKeys select sk.KeyString),
                    TimeSpan.FromSeconds(20),
                    OnBeforeConnectionCheck);
                // GetKeyBatch and GetKeysToGetPermission run only with a connection, on the data
                // read just before the check.
                if (go)
                {
                    batch = Parent.Manager.GetKeyBatch(data, BatchOperation.Deactivate,
                        (from sk in SelectedKeys select sk.KeyString), today);
                    keysToGetPermission = Parent.Manager.GetKeysToGetPermission(data, batch.KeysToDeactivate, today);
                }
                if (go)
                {
                    if (!await Parent.Manager.GetPermissionBatch(keysToGetPermission,
                        OnBeforeGetPermission, OnAfterGetPermission, FailGetPermission)) return;
                    // Here usage is checked after permission is obtained, whereas activation and
                    // renewal check it before requesting permission.
                    LicenseUsage usage = await Parent.Manager.GetKeysLicenseUsage(batch.KeysToDeactivate);
                    if (usage != LicenseUsage.Unused)
                    {
                        switch (usage)
                        {
                        case LicenseUsage.UsedOnNetwork:
                            Fail(@"5420: Some keys that need to be deactivated are still in use over the network.");
                            return;
                        case LicenseUsage.Commuted:
                            Fail(@"5421: Some keys that need to be deactivated are still commuted.");
                            return;
                        }
                    }

                    // Uses the Unchecked confirmation mode, where activation and renewal use
                    // Checked.
                    if (!await Parent.Manager.DeactivateBatch(batch.KeysToDeactivate, DeactivationConfirmationMode.Unchecked,
                        OnBeforeDeactivate, OnAfterDeactivate, FailDeactivate))
                    {
                        await Parent.Manager.Synchronize(SynchronizationMode.Ask);
                        return;
                    }

                    // Keys that GetKeyBatch lists for activation during a deactivation are
                    // reported as renewed in the status below.
                    if (!await Parent.Manager.ActivateBatch(batch.KeysToActivate, OnBeforeActivate, OnAfterActivate, FailActivate)) return;

                    await SyncIfMultipleKeys(batch);
                    if (batch.KeysToActivate.Length > 0)
                    {
                        Parent.PendingIdleStatus = $"{SelectedKeys.Length} key(s) deactivated and {batch.KeysToActivate.Length} key(s) renewed.";
                    }
                    else
                    {
                        Parent.PendingIdleStatus = $"{SelectedKeys.Length} key(s) deactivated.";
                    }
                    Parent.Manager.BeginRescanLicenseData(RescanLevel.All);
                }
                else
                {
                    // The same date captured at the start of this flow is passed on, so offline
                    // checks use the same day.
                    await DeactivateSelectedKeysOffline(DeactivateScenario.NoConnection, today);
                }
            });
        }

        /// <summary>
        /// Checks, in order: one key only, row found, key validated, activation expired with no
        /// current renewal (nothing to deactivate), and a recent undated deactivation record (local
        /// deactivation). Any other key gets a deactivation request file instead.
        /// </summary>
        private async Task DeactivateSelectedKeysOffline(DeactivateScenario scenario, DateTime today)
        {
            if (SelectedKeys.Count() > 1)
            {
                OnMessageBoxRequested(
                    "5406: Only one key at a time can be deactivated in offline mode.",
                    "Deactivating keys",
                    MessageBoxButton.OK,
                    MessageBoxImage.Asterisk
                    );
            }
            else
            {
                // The formatted key is passed to the usage check and shown in messages; the
                // filtered form goes to DeactivateProductKey.
                int selectedKeyId = SelectedKeys[0].Id;
                string formattedString = K30.FormatKey(SelectedKeys[0].KeyString);
                string filteredString = K30.FilterKey(formattedString);
                LicenseData data = await Parent.TryGetDataOrFail(Fail);
                if (data == null) return;
                LicenseData.ProductKeysRow pkr = data.ProductKeys.FindById(selectedKeyId);
                if (pkr == null)
                {
                    // The row is looked up in freshly fetched data, so a key removed since the
                    // last refresh gives 5407.
                    OnMessageBoxRequested(
                        @"5407: Product key not found.",
                        "Error deactivating keys",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                    return;
                }
                else if (pkr.IsLicenseServerNull())
                {
                    // A key with no license server recorded counts as not validated, and neither
                    // local deactivation nor a request file is offered.
                    OnMessageBoxRequested(
                        @"5408: Product key not validated.",
                        "Error deactivating keys",
                        MessageBoxButton.OK,
                        MessageBoxImage.Error
                        );
                    return;
                }
                else if ((!pkr.IsServerInfoActivationEndNull() && pkr.ServerInfoActivationEnd < today)
                    && (pkr.IsServerInfoRenewalStartNull() || (!pkr.IsServerInfoRenewalEndNull() && pkr.ServerInfoRenewalEnd < today)))
                {
                    // Reached when the activation ended before today and either no renewal started
                    // or the renewal also ended before today; the key is left unchanged.
                    OnMessageBoxRequested(
                        @"5411: The current activation has expired. The key does not need to be deactivated before renewal or manual activation.",
                        "Deactivate key",
                        MessageBoxButton.OK,
                        MessageBoxImage.Information
                        );
                    return;
                }
                else if (pkr.GetDeactivationsRows().Any(dr => dr.IsDeactivationDateNull() && dr.IssuedDate >= today.AddDays(-10)))
                {
                    // The Renew scenario skips the confirmation; NoConnection adds the
                    // no-connection sentence before the same question.
                    if (scenario != DeactivateScenario.Renew)
                    {
                        string msg = "This will deactivate the product key locally, making it unavailable for use by clients. After that, the deactivation file must be uploaded to the license server manually, before the product key can be used again.\n\n" +
                            "Do you want to deactivate the key now?";
                        if (scenario == DeactivateScenario.NoConnection)
                            msg = "There is no connection to the VC license server. The product key will be deactivated in offline mode.\n\n" + msg;
                        // Shown with MessageBox.Show directly and No as the default answer, so
                        // pressing Enter cancels.
                        if (MessageBox.Show(
                            msg,
                            "Deactivate key offline",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question,
                            MessageBoxResult.No
                            ) != MessageBoxResult.Yes)
                        {
                            Parent.IdleStatus = "Operation canceled.";
                            return;
                        }
                    }
                    // Usage is checked for this one key only, just before deactivating, after the
                    // user has confirmed.
                    LicenseUsage usage = await Parent.Manager.GetKeysLicenseUsage(
                        Enumerable.Repeat(formattedString, 1));
                    if (usage == LicenseUsage.Unused)
                    {
                        Parent.OperationStatus = @"Deactivating product key...";
                        // LogAsyncOperation logs under event 5462 and returns the error string,
                        // which is empty on success.
                        string err = await LogHelper.LogAsyncOperation(5462,
                            "Deactivated product key " + formattedString + " locally.",
                            "Error deactivating product key " + formattedString + " locally.",
                            async () =>
                        {
                            return await Parent.Manager.DeactivateProductKey(filteredString);
                        });
                        if (err != "")
                        {
                            Parent.IdleStatus = "Key deactivation failed.";
                            OnMessageBoxRequested(
                                err,
                                "Error deactivating keys",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                                );
                        }
                        else
                        {
                            Parent.IdleStatus = "Product key deactivated.";
                            // On success the folder with the deactivation file is opened.
                            Parent.ShowDeactivationFileFolder();
                        }
                        // The rescan runs after success and after failure, so the list shows the
                        // new state either way.
                        Parent.Manager.BeginRescanLicenseData(RescanLevel.All);
                    }
                    else
                    {
                        string wrongState;
                        // Any usage other than UsedOnNetwork gets the commuted wording.
                        if (usage == LicenseUsage.UsedOnNetwork)
                        {
                            wrongState = @"5412: Cannot deactivate license that is still used on the network.";
                        }
                        else
                        {
                            wrongState = @"5413: Cannot deactivate license that is commuted.";
                        }
                        OnMessageBoxRequested(
                            wrongState,
                            "Deactivate key",
                            MessageBoxButton.OK,
                            MessageBoxImage.Information
                            );
                        Parent.IdleStatus = "Key deactivation failed.";
                    }
                }
                else
                {
                    // Only the NoConnection scenario asks here; other scenarios go straight to the
                    // save dialog.
                    if (scenario == DeactivateScenario.NoConnection)
                    {
                        if (OnMessageBoxRequested(
                            @"There is no connection to the VC license server. Do you want to deactivate the product keys in offline mode?",
                            "Deactivate key offline",
                            MessageBoxButton.YesNo,
                            MessageBoxImage.Question
                            ) != MessageBoxResult.Yes)
                        {
                            Parent.IdleStatus = "Operation canceled.";
                            return;
                        }
                    }
                    Microsoft.Win32.SaveFileDialog saveDialog = new Microsoft.Win32.SaveFileDialog()
                    {
                        FileName = string.Format("{0}_deactivation_request_{1:yyyyMMdd-HHmm}", formattedString, DateTime.UtcNow),
                        DefaultExt = ".dat",
                        Filter = "License files (.dat)|*.dat|All files|*.*",
                        FilterIndex = 1,
                        Title = @"Save product key deactivation request file"
                    };
                    // Unlike the renewal and activation dialogs, cancelling here sets the idle
                    // status to "Operation canceled."
                    if (saveDialog.ShowDialog().GetValueOrDefault())
                    {
                        Parent.OperationStatus = "Saving deactivation request file...";
                        // An empty error string means the file was written; failures are logged
                        // under event 5461 with the path.
                        string err = await Parent.Manager.SaveDeactivationRequest(formattedString, saveDialog.FileName);
                        if (err != "")
                        {
                            LogHelper.LogError(5461, "Could not save deactivation request file for " + formattedString + " to:\n" + saveDialog.FileName + "\n" + err);
                            OnMessageBoxRequested(
                                $"Could not save deactivation request file:\r\r{err}",
                                "Error deactivating keys",
                                MessageBoxButton.OK,
                                MessageBoxImage.Error
                                );
                            Parent.IdleStatus = "Saving deactivation request file failed.";
                        }
                        else
                        {
                            LogHelper.LogInformation(5461, "Deactivation request file saved for " + formattedString + " to:\n" + saveDialog.FileName);
                            Parent.IdleStatus = "Deactivation request file saved.";
                        }
                    }
                    else
                    {
                        Parent.IdleStatus = "Operation canceled.";
                    }
                }
            }
        }

        /// <summary>
        /// Computes the row's display values as of today. Server activation data, when present,
        /// decides the status; otherwise license codes alone decide; with neither, the key is Not
        /// activated or, when past its expiration date, Expired.
        /// </summary>
        private ProductKeyViewModel MakeProductKeyViewModel(LicenseData.ProductKeysRow productKey)
        {
            DateTime today = DateTime.Today;
            string formattedKey = K30.FormatKey(productKey.Code);
            var licenseCodes = productKey.GetLicenseCodesRows();

            string product, licenseType, status, renewableDate, expirationDate, statusExtra;
            int nodeCount;
            bool isActivated;

            // This branch needs both a server info date and an activation start; a key with only
            // one of them falls through to the license code checks.
            if (!productKey.IsServerInfoDateNull() && !productKey.IsServerInfoActivationStartNull())
            {
                bool renewing;
                // A key is renewing when a renewal start is set. The renewable date is the end of
                // the current activation or renewal, but "Not renewable" when that end is missing
                // or falls on or after the key's expiration date.
                if (productKey.IsServerInfoRenewalStartNull())
                {
                    if (productKey.IsServerInfoActivationEndNull()
                        || (!productKey.IsExpirationDateNull() && productKey.ServerInfoActivationEnd >= productKey.ExpirationDate))
                    {
                        renewableDate = "Not renewable";
                    }
                    else
                    {
                        renewableDate = productKey.ServerInfoActivationEnd.ToString("yyyy-MM-dd");
                    }
                    renewing = false;
                }
                else
                {
                    if (productKey.IsServerInfoRenewalEndNull()
                        || (!productKey.IsExpirationDateNull() && productKey.ServerInfoRenewalEnd >= productKey.ExpirationDate))
                    {
                        renewableDate = "Not renewable";
                    }
                    else
                    {
                        renewableDate = productKey.ServerInfoRenewalEnd.ToString("yyyy-MM-dd");
                    }
                    renewing = true;
                }
                // Renewal is needed when the activation ended before today and either the key is
                // not renewing or its renewal end is set and also before today; a renewal with no
                // end date never counts as needing renewal.
                if (!productKey.IsServerInfoActivationEndNull() && productKey.ServerInfoActivationEnd < today
                    && (!renewing || !productKey.IsServerInfoRenewalEndNull() && productKey.ServerInfoRenewalEnd < today))
                {
                    status = "Renewal needed";
                    isActivated = false;
                    statusExtra = "";
                }
                else if (!licenseCodes.Any())
                {
                    // With no license codes, any dated deactivation inside the activation window
                    // decides the status. The window ends at MaxValue when the activation end is
                    // missing; otherwise it ends at the renewal end (or MaxValue) when renewing,
                    // else at the activation end.
                    DateTime startDate = productKey.ServerInfoActivationStart;
                    var endDate = productKey.IsServerInfoActivationEndNull() ?
                        DateTime.MaxValue
                        :
                        (renewing ?
                            (productKey.IsServerInfoRenewalEndNull() ?
                              DateTime.MaxValue
                              :
                              productKey.ServerInfoRenewalEnd)
                            :
                            productKey.ServerInfoActivationEnd);
                    if (productKey.GetDeactivationsRows().Any(d =>
                        !d.IsDeactivationDateNull() && d.DeactivationDate >= startDate && d.DeactivationDate <= endDate
                        ))
                    {
                        // A key past its expiration date is shown as Expired, otherwise as Not
                        // activated, and the renewable date computed above is cleared.
                        status = !productKey.IsExpirationDateNull() && productKey.ExpirationDate < today ? "Expired" : "Not activated";
                        isActivated = false;
                        renewableDate = "";
                        statusExtra = "";
                    }
                    else
                    {
                        status = "Activated";
                        isActivated = true;
                        // With no license codes, GetActivatedCodesMissingStatus always returns the
                        // "Activation missing" hint.
                        statusExtra = GetActivatedCodesMissingStatus(productKey);
                    }
                }
                else
                {
                    // If any feature of the product has no license code, the key is still
                    // Activated but gets the partial-deactivation hint, since codes exist here.
                    HashSet<int> activatedFeatures = new HashSet<int>(from lc in licenseCodes select lc.FeatureId);
                    if (productKey.ProductsRow.GetProductFeaturesRows().Any(pf => !activatedFeatures.Contains(pf.FeatureId)))
                    {
                        status = "Activated";
                        isActivated = true;
                        statusExtra = GetActivatedCodesMissingStatus(productKey);
                    }
                    else
                    {
                        status = "Activated";
                        isActivated = true;
                        statusExtra = "";
                    }
                }
            }
            else if (licenseCodes.Any())
            {
                // License codes without server activation data count as activated, with a hint to
                // synchronize.
                status = "Activated";
                isActivated = true;
                statusExtra = "Some information missing; try Synchronize";
                // The earliest end among the codes is used, with an open-ended code counting as
                // MaxValue. With codes ending on some date and one open-ended, that date wins; it
                // is shown only if it lies before the expiration date or none is set, and if every
                // code is open-ended the key is "Not renewable".
                DateTime endDate = licenseCodes.Min(lc => lc.IsEndDateNull() ? DateTime.MaxValue : lc.EndDate);
                if (endDate < DateTime.MaxValue)
                {
                    if (productKey.IsExpirationDateNull() || endDate < productKey.ExpirationDate)
                    {
                        renewableDate = endDate.ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        renewableDate = "Not renewable";
                    }
                }
                else
                {
                    renewableDate = "Not renewable";
                }
            }
            else
            {
                // With neither server activation data nor license codes, only the expiration date
                // separates Expired from Not activated.
                status = !productKey.IsExpirationDateNull() && productKey.ExpirationDate < today ? "Expired" : "Not activated";
                isActivated = false;
                statusExtra = "";
                renewableDate = "";
            }
            if (productKey.IsProductIdNull())
            {
                // With no product, product, license type and expiration stay empty whatever the
                // status above says.
                product = "";
                licenseType = "";
                expirationDate = "";
            }
            else
            {
                product = productKey.ProductsRow.Name;
                licenseType = productKey.IsTrial ? "Evaluation" : "Full";
                // A perpetual key shows "Never" even if an expiration date is stored.
                if (productKey.IsPerpetual)
                {
                    expirationDate = "Never";
                }
                else if (productKey.IsExpirationDateNull())
                {
                    expirationDate = "";
                }
                else
                {
                    expirationDate = productKey.ExpirationDate.ToString("yyyy-MM-dd");
                }
            }
            if (productKey.IsIssuedCountNull())
            {
                // A missing issued count is shown as zero nodes.
                nodeCount = 0;
            }
            else
            {
                nodeCount = productKey.IssuedCount;
            }
            // The formatted key is stored in the view model, and the activation flows use it as
            // KeyString.
            return new ProductKeyViewModel(productKey.Id, formattedKey, isActivated, product, licenseType, status, nodeCount, renewableDate, expirationDate, statusExtra);
        }

        /// <summary>
        /// Decides the hint only by whether the key has any license code rows: none means
        /// activation is missing, and any number means a partial deactivation.
        /// </summary>
        private string GetActivatedCodesMissingStatus(LicenseData.ProductKeysRow productKey)
        {
            if (productKey.GetLicenseCodesRows().Length == 0)
                return "Activation missing; try Activate.";
            else
                return "Key partially deactivated; try Deactivate or Activate.";
        }
    }
}
