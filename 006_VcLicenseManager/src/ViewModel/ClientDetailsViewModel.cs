/*
 * Builds an editable view of one client, several clients at once, or a new client (empty ids) from
 * the license data, and writes the edits back. The constructor calls Refresh, which merges product
 * usage across the selected clients, works out a three-state membership for each group and a
 * three-state license grant, and fills the host and computer fields. SaveChanges validates the
 * name and, inside the owner's write callback, either adds a new client row with its memberships
 * or updates grant and memberships for each existing id. A null three-state value means the
 * selected clients disagree, and saving leaves that setting untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VcLicenseServerData;
using VcLicenseServerModule;

namespace VcLicenseManager.ViewModel
{
    using LicenseData = VcLicenseServerData.LicenseData;

    class ClientDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Characters that make a host name invalid, checked after upper-casing; the space is
        /// included, so a multi-word name is rejected.
        /// </summary>
        static readonly string _disallowedChars = "\\/:*?\"<>|,~!@#$%^&'.(){} ";

        private readonly LicenseServerViewModel _owner;
        private string _hostName;

        public ClientDetailsViewModel(LicenseServerViewModel owner, LicenseData data, int[] ids)
        {
            Ids = ids;
            this._owner = owner;
            Refresh(data);
        }

        public LicenseServerViewModel Owner => this._owner;

        public int[] Ids { get; private set; }

        /// <summary>
        /// The name can be typed only when creating a new client; with one or more ids it is shown
        /// but not editable.
        /// </summary>
        public bool IsHostNameReadOnly => this.Ids.Length != 0;

        public string HostName
        {
            get
            {
                return this._hostName;
            }
            set
            {
                if (this._hostName != value)
                {
                    this._hostName = value;
                    OnPropertyChanged("HostName");
                }
            }
        }

        public string ComputerId { get; private set; }

        public string OldComputerId { get; private set; }

        public string LastConnected { get; private set; }

        /// <summary>
        /// Null means the selected clients have mixed grant flags; on save a null value leaves each
        /// client's GrantLicense as it is.
        /// </summary>
        public bool? IsClientEnabled { get; set; }

        public Usage[] UsedProducts { get; private set; }

        public ClientGroupViewModel[] Groups { get; private set; }

        /// <summary>
        /// Yields an empty string when the write succeeds, otherwise a message prefixed with a
        /// numeric code such as "5409" or "5410".
        /// </summary>
        public async System.Threading.Tasks.Task<string> SaveChanges()
        {
            return await LogHelper.LogAsyncOperation(5456,
                "Client settings for '" + this.HostName + "' saved.",
                "Unable to save client settings for '" + this.HostName + "'.",
            async () =>
            {
                string result = "";

                await this._owner.TryAsync(async () =>
                {
                    this._owner.OperationStatus = "Saving client settings...";

                    // The upper-cased name is both validated and stored for a new client, while
                    // the duplicate search below compares ignoring case.
                    var hostName = this.HostName.ToUpperInvariant();

                    // Validation is skipped for several ids because HostName then holds a label
                    // like "[3 clients]", whose space would fail the character check.
                    if (this.Ids.Length < 2)
                    {
                        if (hostName.Length < 2 || hostName.Any(c => _disallowedChars.Contains(c)))
                        {
                            result = "5409: Invalid computer name.";
                            return;
                        }
                    }

                    // Stays null when the callback returns early on a duplicate name, so the
                    // commit and refresh below are skipped.
                    LicenseData ndata = null;

                    result = await this._owner.Manager.WriteLicenseData(
                        (data) =>
                        {
                            if (this.Ids.Length < 2)
                            {
                                if (this.Ids.Length == 1)
                                {
                                    this.SavePermissions(data);
                                }
                                else
                                {
                                    // Rows already marked deleted are ignored, so a name freed by
                                    // a pending delete can be reused.
                                    var client = data.Clients.FirstOrDefault(c => c.RowState != System.Data.DataRowState.Deleted && string.Equals(c.HostName, hostName, StringComparison.OrdinalIgnoreCase));
                                    if (client != null)
                                    {
                                        return "5410: A client with that name already exists.";
                                    }

                                    // The row is created with empty strings and DateTime.MinValue,
                                    // then the machine ids and last-connected time are set to null
                                    // so the new client shows as never connected.
                                    client = data.Clients.AddClientsRow(hostName, "", "",
                                        this.IsClientEnabled ?? false, "", DateTime.MinValue, "");
                                    client.SetMachineIdNull();
                                    client.SetOldMachineIdNull();
                                    client.SetLastConnectedNull();

                                    this.SavePermissionsToNew(data, client);
                                }
                            }
                            else
                            {
                                this.SavePermissions(data);
                            }

                            ndata = data;

                            return "";
                        });

                    // AcceptChanges commits the row states, so added rows become unchanged and
                    // deleted rows are removed, before the owner's details view is rebuilt from
                    // the same data.
                    if (result == "" && ndata != null)
                    {
                        ndata.AcceptChanges();
                        this._owner.ViewDetails.Refresh(ndata);
                    }
                });

                return result;
            });
        }

        /// <summary>
        /// A new client has no memberships yet, so only groups marked as member get a GroupClients
        /// row; false and mixed values add nothing.
        /// </summary>
        private void SavePermissionsToNew(LicenseData data, LicenseData.ClientsRow client)
        {
            if (this.IsClientEnabled != null)
            {
                client.GrantLicense = this.IsClientEnabled.Value;
            }

            foreach (var g in this.Groups)
            {
                if (g.IsMembershipEditable)
                {
                    if (g.IsMember != null)
                    {
                        if (g.IsMember.Value)
                        {
                            var group = data.Groups.FirstOrDefault(dg => dg.RowState != System.Data.DataRowState.Deleted && dg.Id == g.Id);
                            if (group != null)
                            {
                                data.GroupClients.AddGroupClientsRow(group, client);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each id, applies the grant flag and reconciles group membership: a row is added when
        /// the group is ticked and none exists, and deleted when it is unticked and one exists. Ids
        /// whose client row is missing are skipped.
        /// </summary>
        private void SavePermissions(LicenseData data)
        {
            for (int i = 0; i < this.Ids.Length; i++)
            {
                var id = this.Ids[i];
                var client = data.Clients.FindById(id);

                if (client == null)
                    continue;

                // Keyed by GroupId, so a client with two rows for the same group would make
                // ToDictionary throw.
                var existingGroupClients = client.GetGroupClientsRows()
                            .ToDictionary(gc => gc.GroupId);

                if (this.IsClientEnabled.HasValue)
                {
                    client.GrantLicense = this.IsClientEnabled.Value;
                }

                foreach (var g in this.Groups)
                {
                    // Groups whose membership follows from a client's address range are not
                    // editable and are never changed here.
                    if (g.IsMembershipEditable)
                    {
                        if (g.IsMember != null)
                        {
                            var existing = existingGroupClients.TryGetValue(g.Id, out var gcrow);

                            var group = data.Groups.FirstOrDefault(dg => dg.RowState != System.Data.DataRowState.Deleted && dg.Id == g.Id);
                            if (group != null)
                            {
                                if (g.IsMember.Value && !existing)
                                {
                                    var nrow = data.GroupClients.AddGroupClientsRow(group, client);
                                    // Keeps the lookup in step with the table so the next client's
                                    // pass sees the current state.
                                    existingGroupClients[g.Id] = nrow;
                                }
                                else if (!g.IsMember.Value & existing)
                                {
                                    gcrow.Delete();
                                    existingGroupClients.Remove(g.Id);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// One line of the usage list: a count of live uses, a commuted count shown as text or
        /// "N/A", and the latest end date as yyyy-MM-dd.
        /// </summary>
        public class Usage
        {
            int? _commuted;
            DateTime? _endDate;

            public Usage(int used, int? commuted, string product, DateTime? endDate)
            {
                Used = used;
                this._commuted = commuted;
                UpdateCommuted();
                Product = product;
                this._endDate = endDate;
            }

            public int Used { get; set; }
            public string Commuted { get; set; }
            public string Product { get; set; }
            public string EndDate
            {
                get
                {
                    if (this._endDate != null)
                    {
                        return this._endDate.Value.ToString("yyyy-MM-dd");
                    }
                    return "";
                }
            }

            /// <summary>
            /// Mutates and returns this instance so it can be used as the fold in Aggregate.
            /// Commuted counts add only while both sides have a value: 1 and 1 give 2, but 1 and
            /// null give null, and a null on this side stays null, shown as "N/A". The later of the
            /// two end dates is kept.
            /// </summary>
            public Usage AggregateWith(Usage other)
            {
                this.Used += other.Used;
                if (this._commuted != null && other._commuted != null)
                {
                    this._commuted += other._commuted.Value;
                    UpdateCommuted();
                }
                else if (this._commuted != null)
                {
                    this._commuted = null;
                    UpdateCommuted();
                }
                if (other._endDate != null)
                {
                    if (this._endDate == null || other._endDate.Value > this._endDate.Value)
                    {
                        this._endDate = other._endDate;
                    }
                }

                return this;
            }

            /// <summary>
            /// Keeps the displayed Commuted text in step with the nullable count.
            /// </summary>
            void UpdateCommuted()
            {
                if (this._commuted != null)
                {
                    Commuted = this._commuted.Value.ToString();
                }
                else
                {
                    Commuted = "N/A";
                }
            }
        }

        /// <summary>
        /// Rebuilds every displayed value from the data for the current ids and raises change
        /// notifications at the end.
        /// </summary>
        private void Refresh(LicenseData data)
        {
            DateTime? lastConnected = null;

            this.UsedProducts = null;

            var clients = Ids.Select(cid => data.Clients.FindById(cid)).ToArray();
            foreach (var c in clients)
            {
                if (!c.IsLastConnectedNull())
                {
                    // Keeps the most recent connection time across all selected clients.
                    if (lastConnected == null || c.LastConnected > lastConnected)
                    {
                        lastConnected = c.LastConnected;
                    }
                }

                // detect license server
                var pks = data.Products.Where(p => p.RowState != System.Data.DataRowState.Deleted).Select(p => new
                {
                    p.Name,
                    FirstKey = p.GetProductKeysRows().FirstOrDefault(),
                    Features = p.GetProductFeaturesRows().Select(pf => pf.FeatureId).ToArray()
                }).Where(p => p.Features.Length > 0).ToArray();

                // Only features still held count: not released, with a grant date and hold time,
                // and grant time plus hold seconds later than now in UTC. For example, a grant at
                // 10:00 with a hold of 3600 counts until 11:00 UTC.
                var usage = UsageCalculator.CalcUsage(
                    c.GetClientFeaturesRows()
                        .Where(cf => cf.IsReleaseDateNull() && !cf.IsGrantDateNull() && !cf.IsHoldTimeNull() &&
                                      cf.GrantDate.AddSeconds(cf.HoldTime) > DateTime.UtcNow)
                        .Select(f => f.FeatureId), pks.Select(p =>
                    {
                        return new
                        {
                            p.Name,
                            NewLicense = p.FirstKey != null && !p.FirstKey.IsLicenseServerNull() && p.FirstKey.LicenseServer == ServerBilly.NewLicenseServer
                        };
                    }), pks.Select(p => p.Features));

                // Commuter rows contribute Used 0 and Commuted 1 with their end date. Live uses
                // contribute Used 1 and Commuted 0 for old-license products, or a null commuted
                // count for new-license ones, which turns that product's commuted value into
                // "N/A". Entries are then grouped by product name and folded into one line per
                // product.
                var clientUsage = c.GetCommuterClientsRows().Select((cp) => new Usage(0, 1, cp.ProductsRow.Name, cp.EndDate))
                    .Concat(usage.Select(up => new Usage(1, (!up.NewLicense ? 0 : (int?)null), up.Name, null)))
                    .GroupBy(cp => cp.Product)
                    .Select(g =>
                    {
                        return g.Aggregate((a, b) => a.AggregateWith(b));
                    })
                    .ToArray();

                // The first client's lines are taken as they are; later clients are merged by
                // product name with the same fold.
                if (this.UsedProducts == null)
                {
                    this.UsedProducts = clientUsage;
                }
                else
                {
                    this.UsedProducts = this.UsedProducts
                        .Concat(clientUsage)
                        .GroupBy(cp => cp.Product)
                        .Select(g =>
                        {
                            return g.Aggregate((a, b) => a.AggregateWith(b));
                        }).ToArray();
                }
            }

            // Each parsed address sits at the same index as its client, and therefore as its id,
            // which the Zip below relies on.
            var clientIps = clients.Select(c => !c.IsHostAddressNull() ? VcLicenseServerData.AddressHelper.ParseAddress(c.HostAddress) : null).ToArray();

            this.Groups = data.Groups.Where(g => g.RowState != System.Data.DataRowState.Deleted).Select(g =>
            {
                var ranges = g.GetGroupAddressRangesRows().Select(r => new
                {
                    First = VcLicenseServerData.AddressHelper.ParseAddress(r.FirstAddress),
                    Last = VcLicenseServerData.AddressHelper.ParseAddress(r.LastAddress)
                }).ToArray();

                var groupClients = g.GetGroupClientsRows().Select(gc => gc.ClientId).ToHashSet();

                // Membership is implied by address when any selected client falls inside one of
                // the group's ranges, so the checkbox is then locked.
                var editable = !clientIps.Any(ip => ranges.Any(r =>
                    ip != null && VcLicenseServerData.AddressHelper.IsInsideAddressRange(ip, r.First, r.Last)));

                // A client counts as a member when it is listed explicitly or its address is
                // inside a range; Checkify turns the per-client answers into true, false or null
                // (mixed), with false when there are no ids.
                bool? hasMembers = Checkify(Ids.Zip(clientIps, (id, address) => groupClients.Contains(id) ||
                    ranges.Any(r =>
                        address != null && VcLicenseServerData.AddressHelper.IsInsideAddressRange(address, r.First, r.Last))), false);

                var cgvm = new ClientGroupViewModel();
                cgvm.Name = g.Name;
                cgvm.Id = g.Id;
                cgvm.IsMember = hasMembers;
                cgvm.IsMembershipEditable = editable;

                return cgvm;

            }).ToArray();

            // A new client starts out enabled.
            if (this.Ids.Length == 0)
            {
                this.IsClientEnabled = true;
            }
            else
            {
                // Shows true or false when all selected clients agree and null when they differ.
                this.IsClientEnabled = Checkify(clients.Select(c => c.GrantLicense), true);
            }

            if (Ids.Length == 1)
            {
                var client = data.Clients.FindById(this.Ids[0]);
                HostName = client.HostName.ToUpperInvariant();
                if (client.IsMachineIdNull())
                {
                    ComputerId = "";
                }
                else
                {
                    ComputerId = client.MachineId;
                }
                if (client.IsOldMachineIdNull())
                {
                    OldComputerId = "";
                }
                else
                {
                    OldComputerId = client.OldMachineId;
                }
            }
            else
            {
                if (Ids.Length > 1)
                {
                    // For example, three ids show "[3 clients]".
                    HostName = string.Format("[{0} clients]", Ids.Length);
                }
                else
                {
                    HostName = "";
                }
                ComputerId = "";
                // Only with no ids does the loop above never run, so the usage list would
                // otherwise stay null.
                if (UsedProducts == null)
                {
                    UsedProducts = new Usage[0];
                }
            }

            if (lastConnected != null)
            {
                // Converted to local time before formatting as yyyy-MM-dd HH:mm:ss.
                lastConnected = lastConnected.Value.ToLocalTime();
                LastConnected = lastConnected.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            {
                LastConnected = "";
            }

            // These properties have private setters that raise nothing themselves, so the view is
            // told about them here.
            OnPropertyChanged("HostName");
            OnPropertyChanged("ComputerId");
            OnPropertyChanged("UsedProducts");
            OnPropertyChanged("Groups");
            OnPropertyChanged("LastConnected");
        }

        /// <summary>
        /// Reduces a sequence of flags to a three-state value: [true, true] gives true, [true,
        /// false] gives null, and an empty sequence gives defaultValue.
        /// </summary>
        private static bool? Checkify(IEnumerable<bool> input, bool? defaultValue)
        {
            var it = input.GetEnumerator();
            if (!it.MoveNext())
            {
                return defaultValue;
            }
            var first = it.Current;
            while (it.MoveNext())
            {
                if (it.Current != first)
                {
                    return null;
                }
            }
            return first;
        }
    }
}
