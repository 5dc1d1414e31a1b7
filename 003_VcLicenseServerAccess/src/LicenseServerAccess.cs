/*
 * Acts as a COM-exposed data layer for a license server. It maps client machines to row ids,
 * decides whether a feature seat may be granted, and records grants and releases. It also handles
 * commute check-out and check-in and writes the license data on a timer. Persistent rows are
 * changed inside _accessContext.WriteDataOrThrow callbacks. Seat holdings per feature and group
 * live only in memory, in _clients, _expiration and _expirationNodes, which are kept in step by
 * AddClient, RemoveClient and CheckExpiredClients. Initialize must run first because it creates
 * the log helper, the access context, the lock and the timer, and Close disposes the timer and the
 * context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Runtime.InteropServices;
using System.Data;

using TelveVo.Licensor.Utility;

namespace VcLicenseServerAccess {
    /// <summary>
    /// COM clients reach this class only through ILicenseServerAccess, because
    /// ClassInterfaceType.None generates no class interface; the fixed Guid and ProgId identify the
    /// registered class.
    /// </summary>
    [
        ComVisible(true),
        ComDefaultInterface(typeof(ILicenseServerAccess)),
        ClassInterface(ClassInterfaceType.None),
        Guid("1F407EBA-3CC1-4DE2-A17B-3E647C089633"),
        ProgId("TelveVo.VcLicenseServerData.LicenseServerAccess20")
    ]
    public class LicenseServerAccess : ILicenseServerAccess, IDisposable {

        /// <summary>
        /// Opened with write access in Initialize and set to null by Dispose, so any member called
        /// after Close finds it null.
        /// </summary>
        VcLicenseServerData.AccessContext _accessContext;
        /// <summary>
        /// Calls WriteData every FileUpdateInterval seconds, with the first call aligned to a whole
        /// multiple of the interval since UTC midnight.
        /// </summary>
        Timer _writeDataTimer;

        /// <summary>
        /// Maps feature id to group id to the ids of clients currently holding a seat for that
        /// feature through that group; RemoveClientFromGroups drops empty sets and empty feature
        /// maps.
        /// </summary>
        Dictionary<int, Dictionary<int, HashSet<int>>> _clients = new Dictionary<int, Dictionary<int, HashSet<int>>>();
        /// <summary>
        /// Seat holdings in the order AddClient appended them; CheckExpiredClients consumes this
        /// list from the front only.
        /// </summary>
        LinkedList<ExpirationEntry> _expiration = new LinkedList<ExpirationEntry>();
        /// <summary>
        /// Finds the list node of a (featureId, clientId) pair so a holding can be unlinked
        /// directly; AddClient removes any old node first, so there is at most one node per pair.
        /// </summary>
        Dictionary<(int, int), LinkedListNode<ExpirationEntry>> _expirationNodes = new Dictionary<(int, int), LinkedListNode<ExpirationEntry>>();

        /// <summary>
        /// Serializes GetMachineMapping's data write and the updates of _machineCount between
        /// concurrent COM callers.
        /// </summary>
        object _dataCallbackLock;
        /// <summary>
        /// Incremented by each GetMachineMapping and decremented by each ReleaseMachineMapping.
        /// </summary>
        int _machineCount;
        /// <summary>
        /// Set by RemoveExpiredCommuterClients whenever it deletes rows; only Initialize resets it.
        /// </summary>
        bool _isDataUnwritten;
        LogHelper _logHelper;

        void ILicenseServerAccess.Initialize(String logSource) {

            _isDataUnwritten = false;
            _machineCount = 0;
            // Created before TryOperation, because TryOperation itself runs through this helper.
            _logHelper = new LogHelper(logSource);
            _logHelper.TryOperation(5153, () => {

                _accessContext = new VcLicenseServerData.AccessContext(VcLicenseServerData.AccessType.WriteAccess);
                _dataCallbackLock = new object();

                // FileUpdateInterval is multiplied by 1000 to turn seconds into the milliseconds
                // that Timer expects.
                int interval = _accessContext.FileUpdateInterval * 1000;
                int delta = (int)DateTime.UtcNow.TimeOfDay.TotalMilliseconds;
                // Time left until the next interval boundary. Example: interval 60000 ms at
                // 10:00:30.000 UTC gives delta 36030000, a remainder of 30000 and a dueTime of
                // 30000, so the first write happens at 10:01:00.
                int dueTime = interval - delta % interval;
                // With less than 20 ms left the first tick would come almost at once, so it is
                // moved to the following boundary.
                if (dueTime < 20) {
                    dueTime += interval;
                }

                _writeDataTimer = new Timer(WriteData, null, dueTime, interval);
            });
        }

        /// <summary>
        /// Like the other property getters, this passes a configuration value of the access context
        /// through TryOperation under its own log code.
        /// </summary>
        int ILicenseServerAccess.ServerPort {
            get {
                return _logHelper.TryOperation(5154, () =>
                    _accessContext.ServerPort
                );
            }
        }

        int ILicenseServerAccess.MaxCommuterLicensePercentage {
            get {
                return _logHelper.TryOperation(5155, () =>
                    _accessContext.MaximumCommuterLicensePercentage
                );
            }
        }

        string ILicenseServerAccess.LicenseFilePath {
            get {
                return _logHelper.TryOperation(5156, () =>
                    _accessContext.LicenseFilePath
                );
            }
        }

        /// <summary>
        /// Finds or creates the client row for a connecting machine and returns its Id. With a
        /// machineId, the lookup uses OldMachineId or MachineId depending on isOldMachineId;
        /// without one, it uses the upper-cased host name. If nothing matches, a row with the same
        /// host name and that id column still null is adopted and given the id. Otherwise a new row
        /// is added.
        /// </summary>
        int ILicenseServerAccess.GetMachineMapping(Boolean isOldMachineId, String hostName, String hostAddress, String clientData) {

            return _logHelper.TryOperation(5157, () => {

                // Host names are stored upper-cased invariantly, so host-name matches ignore the
                // caller's casing.
                string upperHostName = hostName.ToUpperInvariant();
                int id = 0;

                // The lock covers both the data write and the count increment, so concurrent
                // mappings cannot interleave the two.
                lock (_dataCallbackLock) {

                    _accessContext.WriteDataOrThrow((data) => {

                        var stringFilter = new SfntStringFilter();
                        var dict = stringFilter.DecodeStringMap(clientData);
                        string machineId = dict["machineId"];
                        VcLicenseServerData.LicenseData.ClientsRow client;
                        if (!String.IsNullOrEmpty(machineId)) {
                            if (isOldMachineId) {
                                client = data.Clients.FirstOrDefault((c) =>
                                    c.RowState != DataRowState.Deleted && !c.IsOldMachineIdNull() && c.OldMachineId == machineId
                                );
                            } else {
                                client = data.Clients.FirstOrDefault((c) =>
                                    c.RowState != DataRowState.Deleted && !c.IsMachineIdNull() && c.MachineId == machineId
                                );
                            }
                        } else {
                            // An empty machineId leaves only the host name to match on, which is
                            // also why the adoption step below is skipped for it.
                            client = data.Clients.FirstOrDefault((c) =>
                                c.RowState != DataRowState.Deleted && c.HostName == upperHostName
                            );
                        }

                        if (client == null) {

                            // Adoption only takes a row whose relevant id column is null, so a row
                            // already bound to another machine id is never overwritten.
                            if (!String.IsNullOrEmpty(machineId)) {
                                if (isOldMachineId) {
                                    client = data.Clients.FirstOrDefault((c) =>
                                        c.RowState != DataRowState.Deleted && c.HostName == upperHostName && c.IsOldMachineIdNull()
                                    );
                                } else {
                                    client = data.Clients.FirstOrDefault((c) =>
                                        c.RowState != DataRowState.Deleted && c.HostName == upperHostName && c.IsMachineIdNull()
                                    );
                                }
                            }

                            if (client != null) {
                                if (!String.IsNullOrEmpty(machineId)) {
                                    if (isOldMachineId) {
                                        client.OldMachineId = machineId;
                                    } else {
                                        client.MachineId = machineId;
                                    }
                                }
                                // An adopted row gets the current address and connection time, but
                                // its HostName already equals upperHostName from the lookup.
                                client.HostAddress = hostAddress;
                                client.LastConnected = DateTime.UtcNow;
                            } else {
                                client = data.Clients.AddClientsRow(upperHostName, machineId, hostAddress, true, "", DateTime.UtcNow, machineId);

                                // The id column the lookup did not use is set to null on the new
                                // row; with an empty machineId both id columns are null, so later
                                // lookups by id cannot match it.
                                if (!String.IsNullOrEmpty(machineId)) {
                                    if (isOldMachineId) {
                                        client.SetMachineIdNull();
                                    } else {
                                        client.SetOldMachineIdNull();
                                    }
                                } else {
                                    client.SetMachineIdNull();
                                    client.SetOldMachineIdNull();
                                }
                                client.SetRemarksNull();
                            }

                        } else {
                            // A row found by machine id takes the caller's current host name, so a
                            // renamed machine is also found by its new name in later host-name
                            // lookups.
                            client.HostName = upperHostName;
                            client.HostAddress = hostAddress;
                            client.LastConnected = DateTime.UtcNow;
                        }

                        // The id is captured inside the callback and returned once the write and
                        // the count update are done.
                        id = client.Id;
                    });

                    _machineCount += 1;
                }

                return id;
            });
        }

        /// <summary>
        /// Reads the data without write access; an unknown feature makes CheckFeatureFromDatabase
        /// return null, which is answered as false.
        /// </summary>
        bool ILicenseServerAccess.CheckFeatureLicensingAllowed(int machine, String featureName, String featureVersion, bool prettyPleaseWithSugarOnTop, int seatsFree) {
            return _logHelper.TryOperation(5158, () => {
                var data = _accessContext.ReadDataOrThrow(false);
                return CheckFeatureFromDatabase(data, machine, featureName, featureVersion, seatsFree, prettyPleaseWithSugarOnTop) ?? false;
            });
        }

        /// <summary>
        /// Records a granted or refreshed seat in one data write. It creates or updates the
        /// client's ClientFeatures row and refreshes the in-memory holding. It deletes surplus
        /// commuter rows when there are more than featureCommutedLicenses, and assigns or refreshes
        /// a product key. It returns an encoded map with the product name and the active key. The
        /// usage log entry is written afterwards, in a separate step.
        /// </summary>
        string ILicenseServerAccess.OnClientFeatureGranted(int machine, String userName, Boolean isUpdate, String featureName, String featureVersion, int holdTime, int featureCommutedLicenses) {
            DateTime now = DateTime.UtcNow;
            string hostName = null;

            string outData = _logHelper.TryOperation(5159, () => {
                var outStrings = new Dictionary<string, string>();

                _accessContext.WriteDataOrThrow((data) => {

                    // Yields this machine's ClientFeatures row for the requested name and version,
                    // ignoring deleted rows on both sides of the join.
                    var clientFeatures = data.ClientFeatures.Where((r) => r.RowState != DataRowState.Deleted).Join(
                        data.Features.Where((r) => r.RowState != DataRowState.Deleted),
                        (r) => r.FeatureId,
                        (r) => r.Id,
                        (clientFeature, feature) => new { ClientFeature = clientFeature, Feature = feature }
                    ).Where((r) =>
                        r.ClientFeature.ClientId == machine && r.Feature.Name == featureName && r.Feature.Version == featureVersion
                    ).Select((r) => r.ClientFeature);

                    var client = data.Clients.FindById(machine);

                    VcLicenseServerData.LicenseData.ClientFeaturesRow cf = clientFeatures.FirstOrDefault();
                    VcLicenseServerData.LicenseData.FeaturesRow f;

                    // hostName is assigned inside the write callback for the usage log below; it
                    // stays null if the callback fails before this point.
                    hostName = client.HostName;

                    if (cf == null) {

                        f = data.Features.FirstOrDefault((r) => r.RowState != DataRowState.Deleted && r.Name == featureName && r.Version == featureVersion);
                        if (f != null) {
                            // A first grant gets a new row; a null ReleaseDate marks the feature
                            // as held.
                            cf = data.ClientFeatures.AddClientFeaturesRow(client, f, DateTime.UtcNow, holdTime, DateTime.UtcNow);
                            cf.SetReleaseDateNull();
                        }
                    } else {               
                        cf.GrantDate = DateTime.UtcNow;
                        cf.HoldTime = holdTime;
                        cf.SetReleaseDateNull();
                        f = cf.FeaturesRow;
                    }

                    // Expired holdings are purged before the new one is added, so the group sets
                    // match the holders at this moment.
                    CheckExpiredClients(now);
                    if (f != null) {
                        var groups = CollectClientGroups(data, machine, f.Id);
                        // The holding expires holdTime seconds from now, for example 300 gives
                        // five minutes; the client's current groups are recomputed each time
                        // because membership or address may have changed.
                        AddClient(f.Id, machine, groups, now.AddSeconds(holdTime), isUpdate);
                    }

                    if (cf != null) {

                        // Feature-id sets of every live product, used below to decide whether an
                        // assigned key can be traded for one whose product covers strictly more
                        // features.
                        var productFeatures = data.Products.Where((p) => p.RowState != DataRowState.Deleted).ToDictionary(
                            (p) => p.Id,
                            (p) => new HashSet<int>(p.GetProductFeaturesRows().Select((pf) => pf.FeatureId))
                        );
                        // Ids of the products that include the granted feature; commuter rows and
                        // product keys are judged against this set.
                        var compatibleProducts = new HashSet<int>(cf.FeaturesRow.GetProductFeaturesRows().Select((pf) => pf.ProductId));

                        var commuterClients = data.CommuterClients.Where((cc) => cc.RowState != DataRowState.Deleted && compatibleProducts.Contains(cc.ProductId)).ToArray();

                        // Prunes commuter rows for compatible products when they exceed the
                        // allowed number. With a limit of 0, every row that started before today
                        // is deleted. Otherwise only rows passing removesCommute are deleted, and
                        // at most the surplus: 5 rows with a limit of 3 delete up to 2.
                        if (commuterClients.Length > featureCommutedLicenses) {

                            if (featureCommutedLicenses == 0) {
                                foreach (var cp in commuterClients.Where((cc) => cc.StartDate < DateTime.Today)) {
                                    cp.Delete();
                                }
                            } else {

                                // Last grant date per client for this feature, used to tell
                                // whether a commuting client has since taken a normal seat.
                                var clientLastDates = f.GetClientFeaturesRows().Where((r) => !r.IsGrantDateNull()).ToDictionary(
                                    (r) => r.ClientId,
                                    (r) => r.GrantDate
                                );

                                // A commute started before today can be dropped if it belongs to
                                // the machine now granted, or if its client was granted this
                                // feature after the commute began.
                                bool removesCommute(VcLicenseServerData.LicenseData.CommuterClientsRow cp) {
                                    if (cp.StartDate < DateTime.Today && !cp.IsClientIdNull()) {
                                        if (cp.ClientId == machine) {
                                            return true;
                                        }

                                        if (clientLastDates.TryGetValue(cp.ClientId, out DateTime lastDate)) {
                                            return lastDate > cp.StartDate;
                                        }
                                    }

                                    return false;
                                }

                                foreach (var cp in commuterClients.Where(removesCommute).Take(commuterClients.Length - featureCommutedLicenses).ToArray()) {
                                    cp.Delete();
                                }

                            }

                        }


                        // An existing assignment of a key for a product containing this feature;
                        // when one exists, only its date is refreshed.
                        var capk = cf.ClientsRow.GetClientAssignedProductKeysRows().Where((r) => !r.ProductKeysRow.IsProductIdNull()).FirstOrDefault(
                            (r) => compatibleProducts.Contains(r.ProductKeysRow.ProductId)
                        );

                        if (capk == null) {

                            // Activated keys of compatible products that still have spare
                            // capacity: IssuedCount greater than the number of assignments. The
                            // query is lazy, so it is evaluated again at each use below.
                            var availableProductKeys = compatibleProducts.SelectMany((pid) => data.Products.FindById(pid).GetProductKeysRows())
                                .Where((pk) =>
                                    !pk.IsServerInfoActivationStartNull() &&
                                    !pk.IsIssuedCountNull() &&
                                    pk.IssuedCount > pk.GetClientAssignedProductKeysRows().Count()
                                )
                                .Select((pk) =>
                                    new { Key = pk, Features = new HashSet<int>(pk.ProductsRow.GetProductFeaturesRows().Select((pf) => pf.FeatureId)) }
                                );

                            if (availableProductKeys.Any()) {
                                // Looks for an assignment the client already holds whose product
                                // features are a proper subset of an available key's product.
                                // Example: the client holds a key for product {A}, feature B is
                                // granted, and a key for {A,B} is free; the {A} assignment is
                                // deleted and the {A,B} key is taken. Otherwise the free key whose
                                // product has the fewest features is used.
                                var replacee = cf.ClientsRow.GetClientAssignedProductKeysRows().Where((r) => !r.ProductKeysRow.IsProductIdNull())
                                    .Select((r) => new { ProductKey = availableProductKeys.FirstOrDefault((pk) => pk.Features.IsProperSupersetOf(productFeatures[r.ProductKeysRow.ProductId])), Assignment = r })
                                    .FirstOrDefault((r) => r.ProductKey != null);

                                VcLicenseServerData.LicenseData.ProductKeysRow pkBest;
                                if (replacee != null) {
                                    replacee.Assignment.Delete();
                                    pkBest = replacee.ProductKey.Key;
                                } else {
                                    pkBest = availableProductKeys.OrderBy((pk) => pk.Features.Count).First().Key;
                                }

                                capk = data.ClientAssignedProductKeys.AddClientAssignedProductKeysRow(cf.ClientsRow, pkBest, now);
                            } else {
                                // Try to replace the oldest assigned product key with another

                                var replacee = data.ClientAssignedProductKeys.Where(
                                    (r) => r.RowState != DataRowState.Deleted && !r.ProductKeysRow.IsProductIdNull() && compatibleProducts.Contains(r.ProductKeysRow.ProductId)
                                ).OrderBy(
                                    (r) => r.AssignmentDate
                                ).FirstOrDefault();

                                // The oldest assignment of a compatible key, whichever client
                                // holds it, moves to this client with a fresh date, which puts it
                                // last in age order.
                                if (replacee != null) {
                                    var replaceeKey = replacee.ProductKeysRow;
                                    replacee.Delete();
                                    capk = data.ClientAssignedProductKeys.AddClientAssignedProductKeysRow(cf.ClientsRow, replaceeKey, now);
                                }
                            }
                        } else {
                            // The refreshed date keeps a key in active use from being the oldest
                            // candidate for takeover.
                            capk.AssignmentDate = now;
                        }

                        // The product name is emitted only when the key belongs to a product; if
                        // no feature row matched, cf is null and the map stays empty.
                        if (capk != null) {
                            if (!capk.ProductKeysRow.IsProductIdNull()) {
                                outStrings["product"] = capk.ProductKeysRow.ProductsRow.Name;
                            }
                            outStrings["activeKey"] = K30.FilterKey(capk.ProductKeysRow.Code);
                        }
                    }

                    // Each data write also deletes commuter rows that have passed their end date.
                    RemoveExpiredCommuterClients(data);
                });

                return new SfntStringFilter().EncodeStringMap(outStrings);
            });

            _logHelper.TryOperationNoThrow(5159, () => {
                // A refresh and a first acquire are logged as different event types, both with an
                // expiration of holdTime seconds from now.
                var type = isUpdate ? VcLicenseServerData.LicenseUsageEventType.Refresh : VcLicenseServerData.LicenseUsageEventType.Acquire;
                var logEntry = new VcLicenseServerData.UsageLogEntry {
                    Timestamp = now,
                    EventType = type,
                    Client = hostName,
                    User = userName,
                    FeatureName = featureName,
                    FeatureVersion = featureVersion,
                    Expiration = now.AddSeconds(holdTime)
                };
                _accessContext.AddUsageLogEntry(logEntry);
            });

            return outData;
        }

        /// <summary>
        /// Releases a seat only when an in-memory holding exists for this feature and machine.
        /// GetClientExpiration runs before the purge, so a holding that has expired but is still
        /// listed counts. If the holding was already purged, no ReleaseDate is written and the log
        /// entry has a null host name.
        /// </summary>
        void ILicenseServerAccess.OnClientFeatureReleased(int machine, String userName, String featureName, String featureVersion) {

            DateTime now = DateTime.UtcNow;
            string hostName = null;

            _logHelper.TryOperation(5160, () => {

                _accessContext.WriteDataOrThrow((data) => {

                    var f = data.Features.FirstOrDefault((r) => r.RowState != DataRowState.Deleted && r.Name == featureName && r.Version == featureVersion);

                    if (f != null) {

                        var expiration = GetClientExpiration(f.Id, machine);
                        if (expiration != null) {
                            var cf = f.GetClientFeaturesRows().FirstOrDefault((r) => r.ClientId == machine);
                            hostName = data.Clients.FindById(machine).HostName;

                            if (cf != null) {
                                cf.ReleaseDate = now;
                            }

                            CheckExpiredClients(now);
                            // Removes the holding from both the expiration list and every group
                            // set of the feature, freeing the seat for later checks.
                            RemoveClient(f.Id, machine);
                        }
                    }

                    RemoveExpiredCommuterClients(data);
                });
            });

            _logHelper.TryOperationNoThrow(5160, () => {
                var logEntry = new VcLicenseServerData.UsageLogEntry {
                    Timestamp = now,
                    EventType = VcLicenseServerData.LicenseUsageEventType.Release,
                    Client = hostName,
                    User = userName,
                    FeatureName = featureName,
                    FeatureVersion = featureVersion
                };
                _accessContext.AddUsageLogEntry(logEntry);
            });
        }

        /// <summary>
        /// Looks up the host name with read-only access, then logs a Failure event; the host name
        /// stays null if the lookup fails.
        /// </summary>
        void ILicenseServerAccess.LogLicenseFailure(int machine, String userName, String featureName, String featureVersion) {

            DateTime now = DateTime.UtcNow;
            string hostName = null;
            _logHelper.TryOperation(5169, () => {
                 var data = _accessContext.ReadDataOrThrow(false);
                 hostName = data.Clients.FindById(machine).HostName;
            });

            _logHelper.TryOperationNoThrow(5169, () => {
                var logEntry = new VcLicenseServerData.UsageLogEntry {
                    Timestamp = now,
                    EventType = VcLicenseServerData.LicenseUsageEventType.Failure,
                    Client = hostName,
                    User = userName,
                    FeatureName = featureName,
                    FeatureVersion = featureVersion
                };
                _accessContext.AddUsageLogEntry(logEntry);
            });
        }

        /// <summary>
        /// One seat holding. Expiration is the time after which CheckExpiredClients may drop it,
        /// and IsRenewed keeps the isUpdate flag of the grant.
        /// </summary>
        class ExpirationEntry {
            public DateTime Expiration { get; set; }
            public int FeatureId { get; set; }
            public int ClientId { get; set; }
            public bool IsRenewed { get; set; }
        }

        /// <summary>
        /// Matches the client by MachineId only, adopting a same-host row without one or adding a
        /// new row. It then runs the optional command: checkOut needs features and days and returns
        /// an encoded product map, and checkIn needs features and returns an empty string. Any
        /// other input also returns an empty string. Usage log entries are collected during the
        /// write and flushed after it.
        /// </summary>
        string ILicenseServerAccess.ProcessUpdate(String hostName, String hostAddress, String userName, String clientData) {

            List<VcLicenseServerData.UsageLogEntry> logEntries = new List<VcLicenseServerData.UsageLogEntry>();

            return _logHelper.TryOperation(5161, () => {

                string outData = "";
                string upperHostName = hostName.ToUpperInvariant();

                _accessContext.WriteDataOrThrow((data) => {

                    var stringFilter = new SfntStringFilter();
                    var dict = stringFilter.DecodeStringMap(clientData);

                    string machineId = dict["machineId"];
                    VcLicenseServerData.LicenseData.ClientsRow client = null;

                    // Unlike GetMachineMapping, an empty machineId is not special-cased here and
                    // is compared literally against MachineId.
                    client = data.Clients.FirstOrDefault((c) =>
                        c.RowState != DataRowState.Deleted && !c.IsMachineIdNull() && c.MachineId == machineId
                    );

                    if (client == null) {
                        client = data.Clients.FirstOrDefault((c) =>
                            c.RowState != DataRowState.Deleted && c.HostName == upperHostName && c.IsMachineIdNull()
                        );

                        if (client != null) {
                            client.MachineId = machineId;
                            client.HostAddress = hostAddress;
                            client.LastConnected = DateTime.UtcNow;
                        } else {
                            // A new row leaves OldMachineId null, because this path only deals
                            // with current machine ids.
                            client = data.Clients.AddClientsRow(upperHostName, machineId, hostAddress, true, "", DateTime.UtcNow, machineId);
                            client.SetOldMachineIdNull();
                            client.SetRemarksNull();
                        }
                    } else {
                        client.HostName = upperHostName;
                        client.HostAddress = hostAddress;
                        client.LastConnected = DateTime.UtcNow;
                    }

                    if (dict.ContainsKey("command")) {

                        var command = dict["command"];
                        if (command == "checkOut" && dict.ContainsKey("features") && dict.ContainsKey("days")) {

                            var features = dict["features"];
                            // Int32.Parse throws on a non-numeric days value, which stops the
                            // whole write inside TryOperation.
                            var days = Int32.Parse(dict["days"]);

                            outData = OnCommuterCodeIssued(data, client.Id, userName, features, days, logEntries);

                        } else if (command == "checkIn" && dict.ContainsKey("features")) {

                            var features = dict["features"];
                            OnCommuterCodeReturned(data, client.Id, userName, features, logEntries);
                            outData = "";

                        } else {
                            outData = "";
                        }

                    } else {
                        outData = "";
                    }

                    RemoveExpiredCommuterClients(data);
                });

                // Each entry is logged separately after the write finishes, so one failed log
                // entry does not skip the others.
                foreach (var entry in logEntries) {
                    _logHelper.TryOperationNoThrow(5161, () => {
                        _accessContext.AddUsageLogEntry(entry);
                    });
                }

                return outData;

            });
        }

        /// <summary>
        /// Only lowers the mapping count; the client row is left as it is.
        /// </summary>
        void ILicenseServerAccess.ReleaseMachineMapping(int machine) {

            _logHelper.TryOperation(5162, () => {
                lock (_dataCallbackLock) {
                    _machineCount -= 1;
                }
            });
        }

        void ILicenseServerAccess.SetServerInfo(String exePath, String computerId) {
            _logHelper.TryOperation(5163, () => {
                _accessContext.ServerInfo = new VcLicenseServerData.LicenseServerInfo {
                    ExePath = exePath,
                    ComputerId = computerId
                };
            });
        }

        int ILicenseServerAccess.TracingLevel {
            get {
                return _logHelper.TryOperation(5164, () =>
                    (int)_accessContext.Tracing
                );
            }
        }

        string ILicenseServerAccess.TraceFilePath {
            get {
                return _logHelper.TryOperation(5165, () =>
                    _accessContext.TraceFilePath
                );
            }
        }

        /// <summary>
        /// Dispose sets the timer and the context to null after disposing them, so a second Close
        /// does nothing more.
        /// </summary>
        void ILicenseServerAccess.Close() {
            _logHelper.TryOperation(5166, () => {
                ((IDisposable)this).Dispose();
            });
        }


        /// <summary>
        /// The timer is disposed before the context so that no new scheduled write starts against a
        /// disposed context.
        /// </summary>
        void IDisposable.Dispose() {
            if (_writeDataTimer != null) {
                _writeDataTimer.Dispose();
                _writeDataTimer = null;
            }

            if (_accessContext != null) {
                _accessContext.Dispose();
                _accessContext = null;
            }
        }

        /// <summary>
        /// Runs on a timer thread without taking _dataCallbackLock; Item3 of the returned tuple
        /// carries an error message, which is logged under code 5167 when it is not empty.
        /// </summary>
        private void WriteData(object arg) {

            var msg = _accessContext.WriteData((data) => {
                RemoveExpiredCommuterClients(data);
            }).Item3;

            if (!String.IsNullOrEmpty(msg)) {
                _logHelper.ParseError(5167, msg);
            }
        }

        private void RemoveExpiredCommuterClients(VcLicenseServerData.LicenseData data) {

            // Compares with the local date, so a row ending today at 23:59:59 survives until
            // tomorrow.
            var removable = data.CommuterClients.Where((cc) => cc.RowState != DataRowState.Deleted && cc.EndDate < DateTime.Today).ToArray();

            foreach (var r in removable) {
                r.Delete();
            }

            if (removable.Length != 0) {
                _isDataUnwritten = true;
            }
        }

        /// <summary>
        /// Returns the groups configured for the feature that the client belongs to. Explicit
        /// GroupClients membership is checked first, then whether the client's host address falls
        /// in one of a group's address ranges. A found group leaves the candidate set, so it is
        /// added only once, and each loop stops early when no candidates remain.
        /// </summary>
        private IEnumerable<int> CollectClientGroups(VcLicenseServerData.LicenseData dataContext, int clientId, int featureId) {

            var candidateGroupIds = dataContext.GroupFeatures.Where((gf) =>
                gf.RowState != DataRowState.Deleted && gf.FeatureId == featureId
            ).Select((gf) =>
                gf.GroupId
            ).ToHashSet();

            var resultGroupIds = new HashSet<int>();
            foreach (var c in dataContext.GroupClients.Where((c) => c.RowState != DataRowState.Deleted)) {
                if (c.ClientId == clientId && candidateGroupIds.Contains(c.GroupId)) {
                    resultGroupIds.Add(c.GroupId);
                    candidateGroupIds.Remove(c.GroupId);
                    if (candidateGroupIds.Count == 0) {
                        break;
                    }
                }
            }

            if (candidateGroupIds.Count > 0) {

                // The client address is parsed once; the bounds of each range are parsed per row.
                var addressBytes = VcLicenseServerData.AddressHelper.ParseAddress(dataContext.Clients.FindById(clientId).HostAddress);
                foreach (var r in dataContext.GroupAddressRanges.Where((r) => r.RowState != DataRowState.Deleted)) {
                    if (candidateGroupIds.Contains(r.GroupId) &&
                        VcLicenseServerData.AddressHelper.IsInsideAddressRange(
                            addressBytes,
                            VcLicenseServerData.AddressHelper.ParseAddress(r.FirstAddress),
                            VcLicenseServerData.AddressHelper.ParseAddress(r.LastAddress)
                        )) {
                        resultGroupIds.Add(r.GroupId);
                        candidateGroupIds.Remove(r.GroupId);
                        if (candidateGroupIds.Count == 0) {
                            break;
                        }
                    }
                }

            }
            return resultGroupIds;
        }

        /// <summary>
        /// Iterates over a copy, because emptied groups are removed from groupDict inside the loop;
        /// an emptied feature map is removed too, so _clients keeps only non-empty entries.
        /// </summary>
        private void RemoveClientFromGroups(int featureId, int clientId) {

            if (_clients.TryGetValue(featureId, out var groupDict)) {
                foreach (var pair in groupDict.ToArray()) {
                    var clients = pair.Value;
                    clients.Remove(clientId);
                    if (clients.Count == 0) {
                        groupDict.Remove(pair.Key);
                    }
                }
                if (groupDict.Count == 0) {
                    _clients.Remove(featureId);
                }
            }

        }

        private void RemoveClient(int featureId, int clientId) {
            var key = (featureId, clientId);
            if (_expirationNodes.TryGetValue(key, out var node)) {
                // A node already unlinked has a null List, so it is only removed when it is still
                // part of _expiration.
                if (node.List == _expiration) {
                    _expiration.Remove(node);
                }
                _expirationNodes.Remove(key);
            }
            RemoveClientFromGroups(featureId, clientId);
        }

        /// <summary>
        /// Pops holdings from the front while they expired strictly before now. Entries are in
        /// grant order and the scan stops at the first one not yet expired, so an entry behind a
        /// later-expiring one stays until that one goes.
        /// </summary>
        private void CheckExpiredClients(DateTime now) {

            while (_expiration.Count > 0 && _expiration.First.Value.Expiration < now) {

                var entry = _expiration.First.Value;
                _expiration.RemoveFirst();
                _expirationNodes.Remove((entry.FeatureId, entry.ClientId));

                RemoveClientFromGroups(entry.FeatureId, entry.ClientId);
            }
        }

        /// <summary>
        /// Returns the listed holding even if its time has passed, because expiry is only applied
        /// by CheckExpiredClients.
        /// </summary>
        private ExpirationEntry GetClientExpiration(int featureId, int clientId) {
            if (_expirationNodes.TryGetValue((featureId, clientId), out var node)) {
                return node.Value;
            }
            return null;
        }

        /// <summary>
        /// RemoveClient runs first, so a renewal replaces the old holding and old group memberships
        /// instead of adding a second one; the new entry goes to the end of the expiration list.
        /// </summary>
        private void AddClient(int featureId, int clientId, IEnumerable<int> groups, DateTime expiration, bool isUpdate) {
            RemoveClient(featureId, clientId);

            if (!_clients.TryGetValue(featureId, out var groupDict)) {
                groupDict = new Dictionary<int, HashSet<int>>();
                _clients[featureId] = groupDict;
            }
            foreach (var groupId in groups) {
                if (!groupDict.TryGetValue(groupId, out var clients)) {
                    clients = new HashSet<int>();
                    groupDict[groupId] = clients;
                }
                clients.Add(clientId);
            }

            var entry = new ExpirationEntry {
                Expiration = expiration,
                FeatureId = featureId,
                ClientId = clientId,
                IsRenewed = isUpdate
            };
            var node = _expiration.AddLast(entry);
            _expirationNodes[(featureId, clientId)] = node;
        }

        /// <summary>
        /// Returns the live set from _clients, not a copy, or null when nobody holds the feature
        /// through that group.
        /// </summary>
        private ISet<int> GetCurrentGroupFeatureClients(int groupId, int featureId) {
            if (_clients.TryGetValue(featureId, out var groupDict) && groupDict.TryGetValue(groupId, out var clients)) {
                return clients;
            } else {
                return null;
            }
        }

        /// <summary>
        /// Decides a grant in order. An unknown feature gives null and a commute on a product
        /// containing it gives true. A missing or non-granting client row gives false, and disabled
        /// group access control gives true. Otherwise the group seat checks decide.
        /// </summary>
        private bool? CheckFeatureFromDatabase(VcLicenseServerData.LicenseData data, int machine, String featureName, String featureVersion, int seatsFree, bool serverSaysItsOk) {

            DateTime now = DateTime.UtcNow;

            CheckExpiredClients(now);

            var feature = data.Features.FirstOrDefault((f) => f.RowState != DataRowState.Deleted && f.Name == featureName && f.Version == featureVersion);

            if (feature == null) {
                return null;
            }

            var featureProducts = new HashSet<int>(feature.GetProductFeaturesRows().Select((r) => r.ProductId));
            if (data.CommuterClients.Where((cc) => cc.RowState != DataRowState.Deleted && cc.ClientId == machine && featureProducts.Contains(cc.ProductId)).Any()) {
                return true;
            }

            if (!(data.Clients.FindById(machine)?.GrantLicense ?? false)) {
                return false;
            }

            if (!_accessContext.IsGroupAccessControlEnabled) {
                return true;
            }

            var clientGroups = CollectClientGroups(data, machine, feature.Id).ToHashSet();

            // For each group configured for the feature: a non-member group withholds its reserved
            // seats minus its current holders, for example reserve 3 with 1 holder withholds 2.
            // CurrentSeatCount leaves out this machine if it already holds a seat, and
            // TakeSeatCount is 1 only in member groups.
            var currentGroupStates = data.GroupFeatures.Where((gf) =>
                gf.RowState != DataRowState.Deleted && gf.FeatureId == feature.Id
            ).Select((gf) => {
                var clients = GetCurrentGroupFeatureClients(gf.GroupId, gf.FeatureId);
                var hasClient = clients?.Contains(machine) ?? false;
                var takeSeatCount = hasClient ? 1 : 0;
                var currentCount = clients?.Count ?? 0;

                var isGroupMember = clientGroups.Contains(gf.GroupId);

                return new {
                    GroupId = gf.GroupId,
                    ReservedSeatCount = isGroupMember ? 0 : gf.ReservedSeatCount - currentCount,
                    MaxSeatCount = gf.IsMaxSeatCountNull() ? (int?)null : gf.MaxSeatCount,
                    CurrentSeatCount = currentCount - takeSeatCount,
                    HasSeat = hasClient,
                    TakeSeatCount = isGroupMember ? 1 : 0,
                    IsMember = isGroupMember
                };
            }).ToArray();

            // When ungrouped clients get no licenses, a client outside every group of this feature
            // is refused.
            if (!_accessContext.AreLicensesGrantedToUngroupedClients) {
                if (!currentGroupStates.Any((gf) => gf.IsMember)) {
                    return false;
                }
            }

            // No new seat is needed if the machine already holds one in some group, or if no seats
            // are free but the caller's prettyPleaseWithSugarOnTop flag, passed in as
            // serverSaysItsOk, is set.
            bool isUsingSeat = currentGroupStates.Any(gf => gf.HasSeat) || (seatsFree == 0 && serverSaysItsOk);
            // Example for the group limit check: a member group with MaxSeatCount 5 and 5 other
            // holders refuses a client not yet using a seat, because 5 + 1 > 5.
            int reserve = isUsingSeat ? 0 : 1;

            // Can fail because of one failed group
            if (currentGroupStates.FirstOrDefault(gf => gf.IsMember && gf.MaxSeatCount != null && gf.CurrentSeatCount + (isUsingSeat ? 0 : gf.TakeSeatCount) > gf.MaxSeatCount.Value) != null) {
                return false;
            }

            // Can fail because reserved seats in total are larger than free seats
            if (currentGroupStates.Sum(gf => gf.ReservedSeatCount) + reserve > seatsFree) {
                // Example: 4 free seats, two non-member groups withholding 2 each and a reserve of
                // 1 give 5 > 4, so the grant is refused; a group with more holders than its
                // reserve counts negative and lowers the sum.
                return false;
            }

            return true;

        }

        /// <summary>
        /// The features string is split on '#' into items and each item on '$' into a name and a
        /// version; items without exactly two parts are dropped, so "A$1#B$2" yields (A,1) and
        /// (B,2). A product is chosen only if its feature set equals the matched ids exactly. The
        /// commute ends at 23:59:59 local time, commuteDays after today.
        /// </summary>
        private string OnCommuterCodeIssued(VcLicenseServerData.LicenseData data, int machine, String userName, String features, int commuteDays, List<VcLicenseServerData.UsageLogEntry> logEntries) {

            var outStrings = new Dictionary<string, string>();

            var fsNames = features.Split('#').Select((fs) => fs.Split('$')).Where((fs) => fs.Length == 2).ToArray();
            var featureSet = new HashSet<int>(fsNames.Join(
                data.Features.Where((f) => f.RowState != DataRowState.Deleted),
                (fs) => (fs[0], fs[1]),
                (f) => (f.Name, f.Version),
                (fs, f) => f.Id
            ));

            var product = data.Products.FirstOrDefault(p =>
                p.RowState != DataRowState.Deleted && featureSet.SetEquals(p.GetProductFeaturesRows().Select(pf => pf.FeatureId))
            );

            if (product != null) {

                var now = DateTime.UtcNow;
                var endTime = DateTime.Today.AddDays(commuteDays) + new TimeSpan(23, 59, 59);

                // An existing commute of this client for the product is reused and gets new start
                // and end dates, instead of a second row being added.
                var commuterClient = product.GetCommuterClientsRows().FirstOrDefault(cc => !cc.IsClientIdNull() && cc.ClientId == machine);
                var client = data.Clients.FindById(machine);

                // One checkout entry is logged per well-formed requested pair, including pairs
                // that matched no feature, with the local end time converted to UTC.
                logEntries.AddRange(fsNames.Select((fs) => new VcLicenseServerData.UsageLogEntry {
                    Timestamp = now,
                    EventType = VcLicenseServerData.LicenseUsageEventType.CommuteCheckout,
                    Client = client.HostName,
                    User = userName,
                    FeatureName = fs[0],
                    FeatureVersion = fs[1],
                    Expiration = endTime.ToUniversalTime()
                }));

                if (commuterClient == null) {
                    commuterClient = data.CommuterClients.AddCommuterClientsRow(DateTime.Today, endTime, product, client, userName);
                }

                // activeKey is only returned when this client already has a key assigned for the
                // product; no key is assigned here.
                var ckey = data.ClientAssignedProductKeys.FirstOrDefault(
                    (r) => r.RowState != DataRowState.Deleted && !r.ProductKeysRow.IsProductIdNull() && r.ClientId == machine && r.ProductKeysRow.ProductId == product.Id
                );
                outStrings["product"] = product.Name;

                if (ckey != null) {
                    outStrings["activeKey"] = K30.FilterKey(ckey.ProductKeysRow.Code);
                }                

                commuterClient.StartDate = DateTime.Today;
                commuterClient.EndDate = endTime;
            }

            return new SfntStringFilter().EncodeStringMap(outStrings);
        }

        /// <summary>
        /// Uses the same parsing and exact product match as the checkout. It deletes this client's
        /// commuter row for the product and logs one check-in per requested pair. Without a
        /// matching product nothing is logged or deleted.
        /// </summary>
        private void OnCommuterCodeReturned(VcLicenseServerData.LicenseData data, int machine, string userName, string features, List<VcLicenseServerData.UsageLogEntry> logEntries) {

            var fsNames = features.Split('#').Select((fs) => fs.Split('$')).Where((fs) => fs.Length == 2).ToArray();
            var featureSet = new HashSet<int>(fsNames.Join(
                data.Features.Where((f) => f.RowState != DataRowState.Deleted),
                (fs) => (fs[0], fs[1]),
                (f) => (f.Name, f.Version),
                (fs, f) => f.Id
            ));


            var product = data.Products.FirstOrDefault(p =>
                p.RowState != DataRowState.Deleted && featureSet.SetEquals(p.GetProductFeaturesRows().Select(pf => pf.FeatureId))
            );

            if (product != null) {

                var now = DateTime.UtcNow;

                var commuterClient = product.GetCommuterClientsRows().FirstOrDefault(cc => !cc.IsClientIdNull() && cc.ClientId == machine);
                var client = data.Clients.FindById(machine);

                logEntries.AddRange(fsNames.Select((fs) => new VcLicenseServerData.UsageLogEntry {
                    Timestamp = now,
                    EventType = VcLicenseServerData.LicenseUsageEventType.CommuteCheckin,
                    Client = client.HostName,
                    User = userName,
                    FeatureName = fs[0],
                    FeatureVersion = fs[1]
                }));

                if (commuterClient != null) {
                    commuterClient.Delete();
                }
            }
        }

    }
}
