/*
 * Backs the editor for one license group: its name, the features and products it reserves seats
 * for, the clients that belong to it directly and the IP address ranges that pull clients in.
 * Refresh reads a LicenseData set and builds child view models for features, clients, address
 * ranges and products. A negative Id marks a group that has not been saved yet. Changes raised by
 * the child view models are passed on as notifications for the derived properties. SaveChanges
 * runs Validate, then writes the group row and its feature, client and range rows inside the
 * owner's WriteLicenseData callback, and refreshes the owner's ViewDetails when the write
 * succeeds.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;

using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
    internal class GroupDetailsViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Validation errors that the UI reports for product cells. Being a set, a duplicate add or
        /// a missing remove changes nothing and raises no notification.
        /// </summary>
        private readonly HashSet<ValidationError> _productErrors = new HashSet<ValidationError>();
        /// <summary>
        /// Supplies Manager for writes, TryAsync, OperationStatus and ViewDetails to SaveChanges.
        /// </summary>
        private readonly LicenseServerViewModel _owner;
        /// <summary>
        /// Each range in this collection is subscribed to AddressRange_PropertyChanged. Every path
        /// that removes or clears ranges unsubscribes them first.
        /// </summary>
        private readonly ObservableCollection<GroupAddressRangeViewModel> _addressRanges = new ObservableCollection<GroupAddressRangeViewModel>();
        private bool _canExcludeSelectedClients = false;
        private bool _canIncludeSelectedClients = false;
        /// <summary>
        /// Drives CanRemoveAddressRange and picks which range RemoveAddressRange deletes.
        /// </summary>
        private GroupAddressRangeViewModel _selectedAddressRange;
        private string _name;
        #region Data
        private GroupProductViewModel[] _products;
        /// <summary>
        /// One entry per non-deleted feature row, built in Refresh. Products are made from these,
        /// and SaveProducts writes their included flag, reserved count and max limit back.
        /// </summary>
        private GroupFeatureViewModel[] _features;
        private GroupClientViewModel[] _clients;
        #endregion
        #region column widths as bound for UI binding.
        /// <summary>
        /// Default widths in device-independent units. Each setter notifies only on a real change.
        /// </summary>
        private double _productColumnWidth = 234.0;
        private double _seatsColumnWidth = 60.0;
        private double _reservedColumnWidth = 60.0;
        private double _maxLimitColumnWidth = 60.0;
        #endregion

        #endregion

        #region Constructors
        /// <summary>
        /// Refresh runs immediately, so the feature, client, range and product lists are filled as
        /// soon as the view model is built.
        /// </summary>
        public GroupDetailsViewModel(LicenseServerViewModel owner, LicenseData data, int id)
        {
            _owner = owner;
            Id = id;
            Refresh(data);
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Negative for a group not yet saved. SaveChanges swaps in the id of the inserted row
        /// after a successful write.
        /// </summary>
        public int Id { get; private set; }

        #region Properties
        public string Name
        {
            get => _name;
            set
            {
                if (value != _name)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        #endregion

        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old array to the new one, so
        /// replaced products stop raising into this view model.
        /// </summary>
        public GroupProductViewModel[] Products
        {
            get => _products;
            private set
            {
                if (_products != value)
                {
                    if (_products != null)
                        foreach (GroupProductViewModel product in _products)
                            product.PropertyChanged -= Product_PropertyChanged;
                    _products = value;
                    if (_products != null)
                        foreach (GroupProductViewModel product in _products)
                            product.PropertyChanged += Product_PropertyChanged;
                    OnPropertyChanged(nameof(Products));
                    OnPropertyChanged(nameof(IncludedProducts));
                }
            }
        }
        /// <summary>
        /// A deferred query: each enumeration reads the current IsIncluded values, which is why a
        /// change to IsIncluded only needs a notification.
        /// </summary>
        public IEnumerable<GroupProductViewModel> IncludedProducts
        {
            get => Products.Where(p => p.IsIncluded == true);
        }
        /// <summary>
        /// Relays the two product properties that the group-level properties depend on.
        /// </summary>
        private void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(GroupProductViewModel.IsReservedCountOverLimit):
                    OnPropertyChanged(nameof(ProductWarning));
                    break;
                case nameof(GroupProductViewModel.IsIncluded):
                    OnPropertyChanged(nameof(IncludedProducts));
                    break;
            }
        }
        /// <summary>
        /// Replacing the array raises every property derived from clients, because each is a query
        /// over _clients.
        /// </summary>
        public GroupClientViewModel[] Clients
        {
            get => _clients;
            private set
            {
                if (_clients != value)
                {
                    if (_clients != null)
                        foreach (GroupClientViewModel client in _clients)
                            client.PropertyChanged -= Client_PropertyChanged;
                    _clients = value;
                    if (_clients != null)
                        foreach (GroupClientViewModel client in _clients)
                            client.PropertyChanged += Client_PropertyChanged;
                    OnPropertyChanged(nameof(Clients));
                    OnPropertyChanged(nameof(IncludedClients));
                    OnPropertyChanged(nameof(AvailableClients));
                    OnPropertyChanged(nameof(CanIncludeAllClients));
                    OnPropertyChanged(nameof(CanExcludeAllClients));
                    OnPropertyChanged(nameof(AreThereClientsIncludedBecauseOfIpAddress));
                }
            }
        }
        /// <summary>
        /// Only IsMember affects the included and available lists. IP-based inclusion is announced
        /// separately by UpdateClientAddressRanges.
        /// </summary>
        private void Client_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GroupClientViewModel.IsMember))
            {
                OnPropertyChanged(nameof(IncludedClients));
                OnPropertyChanged(nameof(AvailableClients));
                OnPropertyChanged(nameof(CanIncludeAllClients));
                OnPropertyChanged(nameof(CanExcludeAllClients));
            }
        }
        /// <summary>
        /// Shown only when some product reserves more seats than are available and no product error
        /// is present. Otherwise it is an empty string, so an error and the warning never appear
        /// together.
        /// </summary>
        public string ProductWarning
        {
            get
            {
                if (_products.Any(p => p.IsReservedCountOverLimit)
                    && !_productErrors.Any()) // this message is silenced if there are errors.
                    return "Not enough seats to fulfill requested reservation.";
                return "";
            }
        }
        /// <summary>
        /// Casts the ErrorContent of one error to string. HashSet order is not defined, so when
        /// several errors exist, which one is shown is not fixed.
        /// </summary>
        public string ProductError
        {
            get => _productErrors.Select(pe => (string)pe.ErrorContent).FirstOrDefault() ?? "";
        }
        /// <summary>
        /// Both properties are raised, since ProductWarning is hidden while any error exists.
        /// </summary>
        public void AddProductError(ValidationError error)
        {
            if (_productErrors.Add(error))
            {
                OnPropertyChanged(nameof(ProductError));
                OnPropertyChanged(nameof(ProductWarning));
            }
        }
        public void RemoveProductError(ValidationError error)
        {
            if (_productErrors.Remove(error))
            {
                OnPropertyChanged(nameof(ProductError));
                OnPropertyChanged(nameof(ProductWarning));
            }
        }
        /// <summary>
        /// IncludedClients and AvailableClients split _clients: a client is in the first only when
        /// IsMember equals true, and in the second otherwise.
        /// </summary>
        public IEnumerable<GroupClientViewModel> IncludedClients
        {
            get => _clients.Where(c => c.IsMember == true);
        }
        public IEnumerable<GroupClientViewModel> AvailableClients
        {
            get => _clients.Where(c => c.IsMember != true);
        }
        /// <summary>
        /// True when at least one client is included, e.g. 2 included and 5 available gives true
        /// for both this and CanIncludeAllClients.
        /// </summary>
        public bool CanExcludeAllClients
        {
            get => IncludedClients.Any();
        }
        public bool CanIncludeAllClients
        {
            get => AvailableClients.Any();
        }

        /// <summary>
        /// Not computed here; whoever tracks the client selection sets it, and the setter only
        /// notifies on change.
        /// </summary>
        public bool CanExcludeSelectedClients
        {
            get => _canExcludeSelectedClients;
            set
            {
                if (value != _canExcludeSelectedClients)
                {
                    _canExcludeSelectedClients = value;
                    OnPropertyChanged(nameof(CanExcludeSelectedClients));
                }
            }
        }

        public bool CanIncludeSelectedClients
        {
            get => _canIncludeSelectedClients;
            set
            {
                if (value != _canIncludeSelectedClients)
                {
                    _canIncludeSelectedClients = value;
                    OnPropertyChanged(nameof(CanIncludeSelectedClients));
                }
            }
        }

        /// <summary>
        /// ReferenceEquals is used so that selecting a different range with the same addresses
        /// still counts as a change.
        /// </summary>
        public GroupAddressRangeViewModel SelectedAddressRange
        {
            get => _selectedAddressRange;
            set
            {
                if (!ReferenceEquals(value, _selectedAddressRange))
                {
                    _selectedAddressRange = value;
                    OnPropertyChanged(nameof(SelectedAddressRange));
                    OnPropertyChanged(nameof(CanRemoveAddressRange));
                }
            }
        }

        /// <summary>
        /// Reflects the IsIncludedByIpAddress flags last set by UpdateClientAddressRangeMembership.
        /// </summary>
        public bool AreThereClientsIncludedBecauseOfIpAddress
        {
            get => _clients.Any(c => c.IsIncludedByIpAddress);
        }

        public bool CanRemoveAddressRange
        {
            get => _selectedAddressRange != null;
        }

        #region ColumnWidth
        public double ProductColumnWidth
        {
            get => _productColumnWidth;
            set
            {
                if (value != _productColumnWidth)
                {
                    _productColumnWidth = value;
                    OnPropertyChanged(nameof(ProductColumnWidth));
                }
            }
        }
        public double SeatsColumnWidth
        {
            get => _seatsColumnWidth;
            set
            {
                if (value != _seatsColumnWidth)
                {
                    _seatsColumnWidth = value;
                    OnPropertyChanged(nameof(SeatsColumnWidth));
                }
            }
        }
        public double ReservedColumnWidth
        {
            get => _reservedColumnWidth;
            set
            {
                if (value != _reservedColumnWidth)
                {
                    _reservedColumnWidth = value;
                    OnPropertyChanged(nameof(ReservedColumnWidth));
                }
            }
        }
        public double MaxLimitColumnWidth
        {
            get => _maxLimitColumnWidth;
            set
            {
                if (value != _maxLimitColumnWidth)
                {
                    _maxLimitColumnWidth = value;
                    OnPropertyChanged(nameof(MaxLimitColumnWidth));
                }
            }
        }
        #endregion
        /// <summary>
        /// Adds a blank range and selects it after it is in the collection. Client membership is
        /// not recomputed here. That happens once the range's addresses become valid and its
        /// PropertyChanged fires.
        /// </summary>
        public void AddAddressRange()
        {
            var range = new GroupAddressRangeViewModel("", "");
            range.PropertyChanged += AddressRange_PropertyChanged;
            _addressRanges.Add(range);
            OnPropertyChanged(nameof(AddressError));
            SelectedAddressRange = range;
        }
        /// <summary>
        /// Does nothing when no range is selected. The range is unsubscribed before removal, and
        /// membership is then recomputed from the ranges that remain.
        /// </summary>
        public void RemoveAddressRange()
        {
            if (_selectedAddressRange != null)
            {
                _selectedAddressRange.PropertyChanged -= AddressRange_PropertyChanged;
                _addressRanges.Remove(_selectedAddressRange);
                UpdateClientAddressRanges();
                OnPropertyChanged(nameof(AddressError));
                SelectedAddressRange = null;
            }
        }

        /// <summary>
        /// Items added straight into this list are not subscribed to AddressRange_PropertyChanged;
        /// AddAddressRange does that.
        /// </summary>
        public IList<GroupAddressRangeViewModel> AddressRanges { get => _addressRanges; }

        /// <summary>
        /// First non-empty error message in collection order, or an empty string when every range
        /// is valid.
        /// </summary>
        public string AddressError
        {
            get => _addressRanges.Where(ar => !string.IsNullOrEmpty(ar.ErrorMessage))
                                 .Select(ar => ar.ErrorMessage)
                                 .FirstOrDefault() ?? string.Empty;
        }
        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: name, product errors, then
        /// address ranges. Each range's Validate is called first so that ranges the user never
        /// edited still get error messages. For example, an empty name returns code 5428 and skips
        /// the range validation. On success, result is empty.
        /// </summary>
        public bool Validate(out string result)
        {
            result = "";
            if (string.IsNullOrEmpty(_name))
            {
                result = "5428: Group name cannot be empty.";
                return false;
            }
            if (!string.IsNullOrEmpty(ProductError))
            {
                result = "5429: Product seat count invalid: \n" + ProductError;
                return false;
            }
            foreach (var range in _addressRanges)
                range.Validate();
            if (!string.IsNullOrEmpty(AddressError))
            {
                result = "5430: Address range invalid: \n" + AddressError;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Logged under 5478 and run through the owner's TryAsync. The returned string is the
        /// validation message when Validate fails, and otherwise whatever WriteLicenseData returns
        /// for the callback.
        /// </summary>
        public async Task<string> SaveChanges()
        {
            return await LogHelper.LogAsyncOperation(5478, "Group '" + _name + "' settings saved.", "Unable to save group '" + _name + "' settings",
                async () =>
                {
                    string result = "";
                    await _owner.TryAsync(async () =>
                    {
                        _owner.OperationStatus = "Saving group settings...";
                        if (Validate(out result))
                        {
                            // Stays null unless the callback fully succeeded, so it doubles as the
                            // success flag after the write.
                            LicenseData ndata = null;
                            // Captured before the write because Id is replaced afterwards.
                            var isNew = Id < 0;
                            var newId = 0;
                            // The callback returns an error string. An empty string means the
                            // group row was created or found and its child rows were saved.
                            result = await _owner.Manager.WriteLicenseData(data =>
                            {
                                string error;
                                LicenseData.GroupsRow group;

                                if (isNew)
                                {
                                    // Name uniqueness ignores deleted rows, so a name freed by a
                                    // pending delete can be reused.
                                    group = data.Groups.Where(g => g.RowState != DataRowState.Deleted && g.Name == _name).FirstOrDefault();
                                    if (group != null)
                                        error = "5426: A group with that name already exists.";
                                    else
                                    {
                                        error = "";
                                        group = data.Groups.AddGroupsRow(_name);
                                    }
                                }
                                else
                                {
                                    group = data.Groups.Where(g => g.RowState != DataRowState.Deleted && g.Id == Id).FirstOrDefault();
                                    if (group != null)
                                    {
                                        // A name match is allowed when it is this same group, so
                                        // saving without renaming does not fail.
                                        var group2 = data.Groups.Where(g => g.RowState != DataRowState.Deleted && g.Name == _name).FirstOrDefault();
                                        if (group2 != null && group2.Id != Id)
                                            error = "5427: Another group with that name exists.";
                                        else
                                        {
                                            group.Name = _name;
                                            error = "";
                                        }
                                    }
                                    else
                                        error = "5479: Group not found.";
                                }
                                // Child rows are written only after the group row exists, because
                                // they are added against that row.
                                if (error == "")
                                {
                                    SaveProducts(data, group, isNew);
                                    SaveClients(data, group, isNew);
                                    SaveIpAddressRanges(data, group, isNew);
                                    ndata = data;

                                    // The new id is read from the added row so it can be copied
                                    // into Id after the refresh.
                                    if (isNew)
                                        newId = group.Id;
                                }
                                return error;
                            });

                            // AcceptChanges commits the row states of the written set before the
                            // view is refreshed from it.
                            if (ndata != null)
                            {
                                ndata.AcceptChanges();
                                _owner.ViewDetails.Refresh(ndata);
                            }
                            if (isNew && ndata != null)
                                Id = newId;
                        }
                    });
                    return result;
                });
        }
        /// <summary>
        /// For each feature there are four cases: no row and included adds a row; a row and
        /// included updates counts; a row and not included deletes it; no row and not included does
        /// nothing. New groups skip the lookup because they have no rows yet. A feature that
        /// FindById no longer finds is skipped.
        /// </summary>
        private void SaveProducts(LicenseData data, LicenseData.GroupsRow group, bool isNew)
        {
            foreach (var feat in _features)
            {
                LicenseData.GroupFeaturesRow f = null;
                if (!isNew)
                    f = data.GroupFeatures.Where(gf => gf.RowState != DataRowState.Deleted && gf.FeatureId == feat.FeatureId && gf.GroupId == group.Id).FirstOrDefault();
                if (f == null)
                {
                    if (feat.IsIncluded)
                    {
                        var ff = data.Features.FindById(feat.FeatureId);
                        if (ff != null)
                        {
                            // The add call takes an int, so 0 fills the max-seat slot and is
                            // replaced with null when no limit is set.
                            f = data.GroupFeatures.AddGroupFeaturesRow(group, ff, feat.ReservedCount, feat.MaxLimitCount ?? 0); // updated below
                            if (feat.MaxLimitCount == null)
                                f.SetMaxSeatCountNull();
                        }
                    }
                }
                else
                {
                    if (feat.IsIncluded)
                    {
                        f.ReservedSeatCount = feat.ReservedCount;
                        if (feat.MaxLimitCount != null)
                            f.MaxSeatCount = feat.MaxLimitCount.Value;
                        else
                            f.SetMaxSeatCountNull();
                    }
                    else
                        f.Delete();
                }
            }
        }
        /// <summary>
        /// Same add, keep or delete pattern as SaveProducts, keyed by client id. An existing row is
        /// deleted only when IsMember is false, and a row is added only when it is true.
        /// </summary>
        private void SaveClients(LicenseData data, LicenseData.GroupsRow group, bool isNew)
        {
            foreach (var cc in Clients)
            {
                LicenseData.GroupClientsRow gc = null;
                if (!isNew)
                    gc = group.GetGroupClientsRows().Where(row => row.RowState != DataRowState.Deleted && row.ClientId == cc.Id).FirstOrDefault();
                if (gc == null)
                {
                    if (cc.IsMember == true)
                    {
                        var c = data.Clients.FindById(cc.Id);
                        if (c != null)
                            gc = data.GroupClients.AddGroupClientsRow(group, c);
                    }
                }
                else
                {
                    if (cc.IsMember == false)
                        gc.Delete();
                }
            }
        }

        /// <summary>
        /// Matches ranges to rows by position. With 3 stored rows and 2 ranges, rows 0 and 1 are
        /// overwritten and row 2 is deleted. With 1 row and 3 ranges, row 0 is overwritten and two
        /// rows are added.
        /// </summary>
        private void SaveIpAddressRanges(LicenseData data, LicenseData.GroupsRow group, bool isNew)
        {
            LicenseData.GroupAddressRangesRow[] rows;

            if (!isNew)
                rows = group.GetGroupAddressRangesRows();
            else
                rows = Array.Empty<LicenseData.GroupAddressRangesRow>();

            int j = 0;
            foreach (var gavm in _addressRanges)
            {
                if (j < rows.Length)
                {
                    var gaRow = rows[j++];
                    gaRow.FirstAddress = gavm.LowAddress;
                    gaRow.LastAddress = gavm.HighAddress;
                }
                else
                {
                    data.GroupAddressRanges.AddGroupAddressRangesRow(group, gavm.LowAddress, gavm.HighAddress);
                }
            }

            // j counts the rows reused, so every row past it is no longer needed.
            for (int i = j; i < rows.Length; i++)
            {
                rows[i].Delete();
            }
        }

        /// <summary>
        /// Available seats start at each feature's TotalCount. For a saved group, only other
        /// groups' reservations are subtracted, so the group can keep its own. For example, total
        /// 10, another group reserves 3 and this group reserves 2, giving 7 available here.
        /// </summary>
        private void Refresh(LicenseData data)
        {
            var featuresAvailable = data.Features.Where(f => f.RowState != DataRowState.Deleted).
                ToDictionary(f => f.Id, f => f.TotalCount);
            if (Id >= 0)
            {
                var group = data.Groups.Where(g => g.RowState != DataRowState.Deleted && g.Id == Id).FirstOrDefault();
                if (group != null)
                {
                    Name = group.Name;
                    // Reserved seats of this group are available...
                    foreach (var gf in data.GroupFeatures.Where(gf => gf.RowState != DataRowState.Deleted && gf.GroupId != Id))
                        featuresAvailable[gf.FeatureId] -= gf.ReservedSeatCount;

                    // Lookups by feature and client id. ToDictionary throws if the group has two
                    // rows for the same id.
                    var includedFeatures = group.GetGroupFeaturesRows().ToDictionary(gf => gf.FeatureId);
                    var includedClients = group.GetGroupClientsRows().ToDictionary(gc => gc.ClientId);
                    // turn ip address ranges into numeric (low, high) address pairs
                    var includedIpRanges = group.GetGroupAddressRangesRows()
                        .Select(gar =>
                        {
                            // Only ranges whose two ends both parse to a result at or above Valid
                            // are used. The others become null and are filtered out below.
                            var r1 = AddressHelper.ParseAddress(gar.FirstAddress, out var a1);
                            var r2 = AddressHelper.ParseAddress(gar.LastAddress, out var a2);

                            if ((int)r1 >= (int)AddressHelper.ParseResult.Valid &&
                                (int)r2 >= (int)AddressHelper.ParseResult.Valid)
                            {
                                return Tuple.Create(a1, a2);
                            }
                            else
                            {
                                return default;
                            }
                        }).Where(r => r != null).ToArray();

                    // gfr is null for features the group does not include, which gives reserved 0
                    // and no max limit.
                    _features = data.Features.Where(f => f.RowState != DataRowState.Deleted).Select(f=>
                    {
                        var id = f.Id;
                        var avail = featuresAvailable[f.Id];
                        var productIds = f.GetProductFeaturesRows().Select(pf => pf.ProductId).ToArray();
                        var included = includedFeatures.TryGetValue(f.Id, out var gfr);
                        var reservedCount = gfr?.ReservedSeatCount ?? 0;
                        var maxLimitCount = (gfr == null || gfr.IsMaxSeatCountNull()) ?  (int?)null : gfr.MaxSeatCount;
                        return new GroupFeatureViewModel(id, avail, productIds, included, reservedCount, maxLimitCount);
                    }).ToArray();
                    // Direct membership comes from the group's client rows. IP-based inclusion is
                    // set just after, from the stored ranges parsed above.
                    Clients = data.Clients.Where(c => c.RowState != DataRowState.Deleted).Select(c =>
                    {
                        return new GroupClientViewModel
                        {
                            Id = c.Id,
                            HostName = c.HostName,
                            IsMember = includedClients.TryGetValue(c.Id, out var gcr),
                            IpAddress = c.IsHostAddressNull() ? "" : c.HostAddress
                        };
                    }).ToArray();
                    // Update whether the client is included by ip address or not.
                    UpdateClientAddressRangeMembership(includedIpRanges);
                    // Old ranges are unsubscribed before clearing so discarded view models no
                    // longer call back into this one.
                    foreach (GroupAddressRangeViewModel ar in _addressRanges)
                    {
                        ar.PropertyChanged -= AddressRange_PropertyChanged;
                    }
                    _addressRanges.Clear();
                    foreach (var gavm in group.GetGroupAddressRangesRows().Select(gar => new GroupAddressRangeViewModel(gar.FirstAddress, gar.LastAddress)))
                    {
                        gavm.PropertyChanged += AddressRange_PropertyChanged;
                        _addressRanges.Add(gavm);
                    }
                    OnPropertyChanged(nameof(AddressError));
                }
            }
            else  // New Group (until validated and saved)
            {
                // A new group has no reservations of its own, so every existing reservation is
                // subtracted.
                foreach (var gf in data.GroupFeatures.Where(g => g.RowState != DataRowState.Deleted))
                    featuresAvailable[gf.FeatureId] -= gf.ReservedSeatCount;

                _features = data.Features.Where(f => f.RowState != DataRowState.Deleted).Select(f =>
                {
                    return new GroupFeatureViewModel(
                        featureId: f.Id,
                        availableCount: featuresAvailable[f.Id],
                        productIds: f.GetProductFeaturesRows().Select(pf => pf.ProductId).ToArray(),
                        isIncluded: false,
                        reservedCount: 0,
                        maxLimitCount: null);
                }).ToArray();
                Clients = data.Clients.Where(c => c.RowState != DataRowState.Deleted).Select(c =>
                {
                    return new GroupClientViewModel
                    {
                        Id = c.Id,
                        HostName = c.HostName,
                        IsMember = false,
                        IpAddress = c.IsHostAddressNull() ? "" : c.HostAddress,
                        IsIncludedByIpAddress = false
                    };
                }).ToArray();
                // A new group starts with no ranges. Unsubscribing first keeps any previous ones
                // from calling back.
                foreach (GroupAddressRangeViewModel ar in _addressRanges)
                {
                    ar.PropertyChanged -= AddressRange_PropertyChanged;
                }
                _addressRanges.Clear();
                OnPropertyChanged(nameof(AddressError));
            }

            // Raised once after either branch, because both replace the clients.
            OnPropertyChanged(nameof(AreThereClientsIncludedBecauseOfIpAddress));

            // Only products with at least one non-deleted key that names a product are offered.
            var keyedProducts = data.ProductKeys.Where(pk => pk.RowState != DataRowState.Deleted && !pk.IsProductIdNull())
                .Select(pk => pk.ProductId)
                .Distinct()
                .ToHashSet();

            // Each product is passed as its name and its feature ids. Assigning Products rewires
            // the product subscriptions and raises IncludedProducts.
            Products = GroupProductViewModel.MakeProductViewModels(this, _features,
                data.Products.Where(p => p.RowState != DataRowState.Deleted && keyedProducts.Contains(p.Id))
                .Select(p => Tuple.Create(p.Name, p.GetProductFeaturesRows().Select(pf => pf.FeatureId).ToArray())));
        }
        /// <summary>
        /// Each client decides its own IP-based inclusion from the given (low, high) numeric pairs.
        /// </summary>
        private void UpdateClientAddressRangeMembership(IEnumerable<Tuple<ulong[], ulong[]>> includedRanges)
        {
            foreach (var c in _clients)
                c.UpdateRangeMembership(includedRanges);
        }
        /// <summary>
        /// A change to ErrorMessage always refreshes AddressError. For any of the three properties,
        /// membership is recomputed only when the range is currently fully valid.
        /// </summary>
        private void AddressRange_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(GroupAddressRangeViewModel.ErrorMessage):
                {
                    OnPropertyChanged(nameof(AddressError));
                    var ar = (GroupAddressRangeViewModel)sender;

                    if (!ar.IsHighAddressInvalid &&
                        !ar.IsLowAddressInvalid &&
                        string.IsNullOrEmpty(ar.ErrorMessage))
                        UpdateClientAddressRanges();
                }
                break;
                case nameof(GroupAddressRangeViewModel.LowAddress):
                case nameof(GroupAddressRangeViewModel.HighAddress):
                {
                    var ar = (GroupAddressRangeViewModel)sender;
                    if (!ar.IsHighAddressInvalid &&
                        !ar.IsLowAddressInvalid &&
                        string.IsNullOrEmpty(ar.ErrorMessage))
                        UpdateClientAddressRanges();
                }
                break;
            }
        }
        /// <summary>
        /// Only valid ranges take part, using their numeric ends. The flag property is raised
        /// afterwards because membership may have changed.
        /// </summary>
        private void UpdateClientAddressRanges()
        {
            UpdateClientAddressRangeMembership(_addressRanges.Where(ar => !ar.IsHighAddressInvalid && !ar.IsLowAddressInvalid && string.IsNullOrEmpty(ar.ErrorMessage))
                .Select(ar => Tuple.Create(ar.LowAddressNumber, ar.HighAddressNumber)));
            OnPropertyChanged(nameof(AreThereClientsIncludedBecauseOfIpAddress));
        }
        /// <summary>
        /// Exposes the owning view model to callers that receive this view model.
        /// </summary>
        public LicenseServerViewModel Owner => _owner;

        #endregion
    }
}
