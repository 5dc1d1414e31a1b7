/*
 * Builds the view models behind license groups: feature seat settings that several products share,
 * product views that combine those features, and the group list with client, used and reserved
 * seat counts. A GroupProductViewModel reads its values as aggregates over the
 * GroupFeatureViewModel instances it shares with other products. It recomputes them lazily once a
 * feature's PropertyChanged sets a dirty flag. Writing a product value pushes changes into its
 * features, and a feature's SynchronizeValues asks each subscribed product for the value it needs.
 * GroupsViewModel.Refresh walks products from most to least specific so seats are counted once,
 * and RemoveSelectedGroups deletes a group together with its child rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using VcLicenseServerData;
using VcLicenseServerModule;

namespace VcLicenseManager.ViewModel
{
	internal class GroupFeatureViewModel : ViewModelBase
	{
		/// <summary>
		/// Raised by RequestPropertyValue; each GroupProductViewModel built over this feature
		/// subscribes and may raise the proposed value in place.
		/// </summary>
		public event EventHandler<PropertyValueRequestedEventArgs> PropertyValueRequested;

		public GroupFeatureViewModel(int featureId, int availableCount, int[] productIds, bool isIncluded, int reservedCount, int? maxLimitCount)
		{
			FeatureId = featureId;
			AvailableCount = availableCount;
			_isIncluded = isIncluded;
			_reservedCount = reservedCount;
			_maxLimitCount = maxLimitCount;

			// Sort key of the product count, then the sorted product ids, each as four digits; for
			// product ids {12, 3} it gives "0002" + "0003" + "0012". An ordinal sort therefore
			// puts features shared by fewer products first.
			ShareGroupSortSpec = string.Format("{0:d4}", productIds.Length) + string.Join("", productIds.OrderBy(pi => pi).Select(pi => pi.ToString("d4")));
		}

		public int FeatureId { get; private set; }

		private bool _isIncluded;
		public bool IsIncluded
		{
			get
			{
				return _isIncluded;
			}
			set
			{
				if (value != _isIncluded)
				{
					_isIncluded = value;
					OnPropertyChanged("IsIncluded");
				}
			}
		}

		private int _reservedCount;
		public int ReservedCount
		{
			get
			{
				return _reservedCount;
			}
			set
			{
				if (value != _reservedCount)
				{
					_reservedCount = value;
					OnPropertyChanged("ReservedCount");
				}
			}
		}

		private int? _maxLimitCount;
		public int? MaxLimitCount
		{
			get
			{
				return _maxLimitCount;
			}
			set
			{
				if (value != _maxLimitCount)
				{
					_maxLimitCount = value;
					OnPropertyChanged("MaxLimitCount");
				}
			}
		}

		public int AvailableCount { get; private set; }

		public string ShareGroupSortSpec { get; private set; }

		/// <summary>
		/// Writes the backing fields directly, so no PropertyChanged is raised. Each value starts
		/// from its default, and each subscribed product raises it to what that product requires.
		/// </summary>
		public void SynchronizeValues()
		{
			_isIncluded = RequestPropertyValue("IsIncluded", false);
			_reservedCount = RequestPropertyValue("ReservedCount", 0);
			// For the maximum, starting at 0 and taking Max over products yields the largest
			// product maximum, and any product without a maximum turns the result to null.
			_maxLimitCount = RequestPropertyValue<int?>("MaxLimitCount", 0);
		}

		private T RequestPropertyValue<T>(string property, T initialValue)
		{
			var e = new PropertyValueRequestedEventArgs(property, initialValue);
			if (PropertyValueRequested != null)
				PropertyValueRequested(this, e);
			// With no subscriber the initial value comes back unchanged; the cast also works for a
			// null int? value.
			return (T)e.Value;
		}
	}

	internal class GroupProductViewModel : ViewModelBase
	{
		/// <summary>
		/// Products that share a feature id get the same GroupFeatureViewModel instance, which is
		/// how a change through one product reaches the others. ToDictionary throws on a duplicate
		/// FeatureId, and the lookup throws when a product names a feature not in features.
		/// </summary>
		public static GroupProductViewModel[] MakeProductViewModels(GroupDetailsViewModel owner, IEnumerable<GroupFeatureViewModel> features, IEnumerable<Tuple<string, int[]>> products)
		{
			var featureDict = features.ToDictionary(f => f.FeatureId);
			return (from p in products
					select new GroupProductViewModel(owner, p.Item1, (from fi in p.Item2 select featureDict[fi]).ToArray()))
				.ToArray();
		}

		public GroupProductViewModel(GroupDetailsViewModel owner, string product, GroupFeatureViewModel[] features)
		{
			Owner = owner;
			Product = product;
			_features = features;
			// Everything starts dirty so the first read computes each aggregate from the features.
			_isIsIncludedDirty = _isAvailableCountDirty = _isMaxLimitCountDirty = _isReservedCountDirty = true;
			foreach (var f in _features)
			{
				f.PropertyChanged += Feature_PropertyChanged;
				f.PropertyValueRequested += Feature_PropertyValueRequested;
			}
			_areFeaturesBeingChanged = false;
		}

		/// <summary>
		/// Answers a feature's SynchronizeValues with this product's own aggregate. The proposed
		/// value is only ever raised here, never lowered.
		/// </summary>
		private void Feature_PropertyValueRequested(object sender, PropertyValueRequestedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "MaxLimitCount":
					{
						// A null product maximum means unlimited, so the feature must be unlimited
						// too; otherwise the larger of the two maximums wins.
						UpdateMaxLimitCount();
						var proposed = (int?)e.Value;
						if (!proposed.HasValue)
							// no maximum is always fine
							break;
						if (_maxLimitCount == null)
						{
							e.Value = null;
							break;
						}
						e.Value = Math.Max(proposed.Value, _maxLimitCount.Value);
						break;
					}

				case "IsIncluded":
					{
						UpdateIsIncluded();
						var proposed = (bool)e.Value;
						if (!proposed && _isIncluded)
							// forcibly included if another product requires it included
							e.Value = true;
						break;
					}

				case "ReservedCount":
					{
						UpdateReservedCount();
						var proposed = (int)e.Value;
						if (_reservedCount > proposed)
							// forcibly reserved if another product requires the seats reserved
							e.Value = _reservedCount;
						break;
					}
			}
		}

		public string Product { get; private set; }

		private GroupFeatureViewModel[] _features;
		private bool _areFeaturesBeingChanged;
		private bool _isIsIncludedDirty;
		private bool _isAvailableCountDirty;
		private bool _isReservedCountDirty;
		private bool _isMaxLimitCountDirty;

		private bool _isIncluded;
		/// <summary>
		/// Reads as true only when every feature is included.
		/// </summary>
		public bool? IsIncluded
		{
			get
			{
				UpdateIsIncluded();
				return _isIncluded;
			}

			set
			{
				UpdateIsIncluded();
				var newValue = value == true;
				if (newValue != _isIncluded)
				{
					_isIncluded = newValue;
					// Including sets every feature. Excluding clears only the features shared by
					// the fewest products, which is enough to make the All check false while
					// leaving features other products rely on.
					UpdateFeatures(delegate
					{
						if (newValue)
						{
							foreach (var f in _features)
								f.IsIncluded = true;
						}
						else
						{
							foreach (var f in SmallestShareGroup)
								f.IsIncluded = false;
						}
					});
					OnPropertyChanged("IsIncluded");
				}
			}
		}

		private int _reservedCount;
		/// <summary>
		/// Reads as the smallest reserved count among the features.
		/// </summary>
		public int ReservedCount
		{
			get
			{
				UpdateReservedCount();
				return _reservedCount;
			}

			set
			{
				UpdateReservedCount();
				if (value < 0)
					throw new ArgumentException("Reserved seat count cannot be negative.");
				if (MaxLimitCount != null && value > MaxLimitCount.Value)
					throw new ArgumentException("Reserved seat count cannot be larger than maximum seat count.");
				if (value != _reservedCount)
				{
					_reservedCount = value;
					// All features are first raised to at least the new value. Then the
					// least-shared group is set exactly, which is the only step that can lower a
					// count. Example: A reserves 5 and is shared, B reserves 2 and is not; setting
					// 3 leaves A at 5 and B at 3, so the minimum reads 3.
					UpdateFeatures(delegate
					{
						foreach (var f in _features)
							// increasing the overall reserved license count may require other products to reserve licenses
							f.ReservedCount = Math.Max(value, f.ReservedCount);
						foreach (var f in SmallestShareGroup)
							f.ReservedCount = value;
					});
					OnPropertyChanged("ReservedCount");
					OnPropertyChanged("IsReservedCountOverLimit");
				}
			}
		}

		/// <summary>
		/// Raised only from the ReservedCount setter; a reservation of 0 never counts as over the
		/// limit.
		/// </summary>
		public bool IsReservedCountOverLimit { get { return ReservedCount > 0 && ReservedCount > AvailableCount; } }

		public bool IsAvailableCountNegative { get { return AvailableCount < 0; } }

		private int _availableCount;
		public int AvailableCount
		{
			get
			{
				UpdateAvailableCount();
				return _availableCount;
			}
		}

		private int? _maxLimitCount;
		/// <summary>
		/// Reads as the smallest non-null feature maximum, or null (no maximum) when every feature
		/// is unlimited.
		/// </summary>
		public int? MaxLimitCount
		{
			get
			{
				UpdateMaxLimitCount();
				return _maxLimitCount;
			}

			set
			{
				UpdateMaxLimitCount();
				// A null value compares false here, so clearing the maximum passes this check.
				if (value < 0)
					throw new ArgumentException("Maximum seat count cannot be negative.");
				if (value != null && value.Value < ReservedCount)
					throw new ArgumentException("Maximum seat count cannot be smaller than reserved seat count.");
				if (value != _maxLimitCount)
				{
					_maxLimitCount = value;
					UpdateFeatures(delegate
					{
						// increasing the overall maximum license count may require other products to be increased too
						foreach (var f in _features)
						{
							// A feature is left alone when it is unlimited or already at least the
							// new maximum. A null value reaches every feature and makes them all
							// unlimited. Example: set to 10 with A at 20 and B at 5, so A is
							// skipped and B becomes 10.
							if (value != null && (f.MaxLimitCount == null || f.MaxLimitCount.Value >= value.Value))
								continue;
							f.MaxLimitCount = value;
						}
						foreach (var f in SmallestShareGroup)
							f.MaxLimitCount = value;
					});
					OnPropertyChanged("MaxLimitCount");
				}
			}
		}

		public GroupDetailsViewModel Owner { get; set; }

		/// <summary>
		/// The features shared by the fewest products, ties broken by lowest product ids through
		/// the key string. First throws when the product has no features.
		/// </summary>
		private IEnumerable<GroupFeatureViewModel> SmallestShareGroup
		{
			get
			{
				return
					_features.GroupBy(f => f.ShareGroupSortSpec)
						.OrderBy(g => g.Key)
						.First();
			}
		}

		/// <summary>
		/// Changes this product makes through UpdateFeatures are ignored because its cached values
		/// were already set. Changes made through another product sharing the feature mark the
		/// aggregate dirty and notify the view.
		/// </summary>
		private void Feature_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (_areFeaturesBeingChanged)
				return;
			switch (e.PropertyName)
			{
				case "IsIncluded":
					{
						_isIsIncludedDirty = true;
						OnPropertyChanged("IsIncluded");
						break;
					}

				case "ReservedCount":
					{
						_isReservedCountDirty = true;
						OnPropertyChanged("ReservedCount");
						break;
					}

				case "AvailableCount":
					{
						_isAvailableCountDirty = true;
						OnPropertyChanged("AvailableCount");
						break;
					}

				case "MaxLimitCount":
					{
						_isMaxLimitCountDirty = true;
						OnPropertyChanged("MaxLimitCount");
						break;
					}
			}
		}

		/// <summary>
		/// The finally block resets the flag even if a feature setter throws, so later feature
		/// changes are not silently dropped.
		/// </summary>
		private void UpdateFeatures(Action update)
		{
			_areFeaturesBeingChanged = true;
			try { update(); }
			finally { _areFeaturesBeingChanged = false; }
		}

		private void UpdateIsIncluded()
		{
			if (_isIsIncludedDirty)
			{
				_isIncluded = _features.All(f => f.IsIncluded);
				_isIsIncludedDirty = false;
			}
		}

		private void UpdateReservedCount()
		{
			if (_isReservedCountDirty)
			{
				// Min throws on an empty feature list; the other aggregates share that
				// precondition.
				_reservedCount = _features.Min(f => f.ReservedCount);
				_isReservedCountDirty = false;
			}
		}

		private void UpdateAvailableCount()
		{
			if (_isAvailableCountDirty)
			{
				_availableCount = _features.Min(f => f.AvailableCount);
				_isAvailableCountDirty = false;
			}
		}

		private void UpdateMaxLimitCount()
		{
			if (_isMaxLimitCountDirty)
			{
				if (_features.Any(f => f.MaxLimitCount != null))
					_maxLimitCount = _features.Where(f => f.MaxLimitCount != null).Min(f => f.MaxLimitCount.Value);
				else
					_maxLimitCount = null;
				_isMaxLimitCountDirty = false;
			}
		}
	}

	internal class GroupsViewModel : DetailsViewModel
	{
		public GroupsViewModel(LicenseServerViewModel parent)
			: base(parent)
		{
            _selectedGroups = new GroupViewModel[0];
        }

		private readonly ItemList<GroupViewModel> _groups = new ItemList<GroupViewModel>();
		public IList<GroupViewModel> Groups { get { return _groups; } }

        private GroupViewModel[] _selectedGroups;
	    public GroupViewModel[] SelectedGroups
	    {
            get { return _selectedGroups; }
	        set
	        {
                if(_selectedGroups != value)
                {
	                _selectedGroups = value;
                    OnPropertyChanged("SelectedGroups");
                }
	        }
	    }

		class ProductUsageInfo
		{
			public HashSet<int> Features;
			public int DistinctAvailableSeats;
			public int DistinctUsedSeats;
			public int DistinctReservedSeats;
		}

		public override void Refresh(LicenseData data)
		{
			var productUsage = new List<ProductUsageInfo>();
            // most specific products first
			var sortedProducts = (from p in data.Products
								  where p.RowState != DataRowState.Deleted
								  let availability = AvailabilityCalculator.CalculateAvailability(Parent.Manager, p)
								  let features = new HashSet<int>((from pf in p.GetProductFeaturesRows() select pf.FeatureId))
								  select new { Availability = availability, Features = features })
				.OrderByDescending(p => p.Features.Count);
		    foreach (var p in sortedProducts)
			{
				var distinctAvailableSeats = p.Availability.DistinctActiveLicenses;
				// Seats in use (active minus available), minus seats already credited to earlier
				// products whose features contain these. Example: product {1,2} uses 4 and product
				// {1} shows 6 in use, so {1} is credited 2.
				var distinctUsedSeats = p.Availability.TotalActiveLicenses - p.Availability.AvailableLicenses - productUsage.Where(u => u.Features.IsSupersetOf(p.Features)).Sum(u => u.DistinctUsedSeats);
				productUsage.Add(new ProductUsageInfo { Features = p.Features, DistinctAvailableSeats = distinctAvailableSeats, DistinctUsedSeats = distinctUsedSeats });
			}

			var clientIps = (from c in data.Clients
							 where c.RowState != DataRowState.Deleted
							 select new { Id = c.Id, Address = c.IsHostAddressNull() ? null : AddressHelper.ParseAddress(c.HostAddress) })
							 .ToArray();

		    _groups.Refresh(data, data.Groups.Where(g => g.RowState != DataRowState.Deleted).Select(g =>
			{
				var groupFeatureRows = g.GetGroupFeaturesRows();
				var features = new HashSet<int>((from gf in groupFeatureRows select gf.FeatureId));
				var usedCount = 0;
				var reservedCount = 0;
				var isReservationShort = false;
				var addressRanges = g.GetGroupAddressRangesRows();
				// Clients whose address falls in any of the group's ranges, joined with clients
				// assigned to the group directly; the HashSet counts a client in both only once.
				var matchingClientIds = new HashSet<int>((from c in clientIps where c.Address != null && addressRanges.Any(ar => AddressHelper.IsInsideAddressRange(c.Address, AddressHelper.ParseAddress(ar.FirstAddress), AddressHelper.ParseAddress(ar.LastAddress))) select c.Id));
				matchingClientIds.UnionWith(from gc in g.GetGroupClientsRows() select gc.ClientId);
				// Entries are rewritten for each group in order, so every earlier entry already
				// holds this group's value before Take(index) reads it.
				for (var index = 0; index < productUsage.Count; index++)
				{
					var entry = productUsage[index];
					// Only products whose features are all in the group count towards it; one left
					// out holds no seats of this group for the products after it.
					if (!entry.Features.IsSubsetOf(features))
					{
						entry.DistinctReservedSeats = 0;
						continue;
					}
					// The reservation is the lowest ReservedSeatCount among the group's rows for
					// this product's features, minus what earlier superset products already took.
					// Example: 5 seats reserved on features 1 and 2 gives product {1,2} 5 and
					// product {1} 5 - 5 = 0.
					entry.DistinctReservedSeats = (from gf in groupFeatureRows
						join f in entry.Features on gf.FeatureId equals f
						select gf.ReservedSeatCount)
							.DefaultIfEmpty(0).Min()
						- productUsage.Take(index).Where(u => u.Features.IsSupersetOf(entry.Features)).Sum(u => u.DistinctReservedSeats);
					reservedCount += entry.DistinctReservedSeats;
					usedCount += entry.DistinctUsedSeats;
					// A product with fewer distinct seats than its share of the reservation flags
					// the group, which adds the "*" marker and the remark.
					if (entry.DistinctAvailableSeats < entry.DistinctReservedSeats)
						isReservationShort = true;
				}
				var clientCountStr = matchingClientIds.Count.ToString();
				var usedCountStr = usedCount.ToString();
				var reservedCountStr = isReservationShort ? (reservedCount.ToString() + "*") : reservedCount.ToString();
				var remarks = isReservationShort ? "* Not enough licenses to fill reservation." : "";
				return new GroupViewModel { Id = g.Id, Name = g.Name, ClientCount = clientCountStr, UsedCount = usedCountStr, ReservedCount = reservedCountStr, Remarks = remarks };
			}));
		}

	    public async Task<string> RemoveSelectedGroups()
	    {
	        string result = "";

            await Parent.TryAsync(async delegate ()
	        {
	            if (SelectedGroups.Length > 0)
	            {
	                // Only the first selected group is removed.
	                var groupId = SelectedGroups[0].Id;

	                LicenseData ndata = null;
	                // ndata keeps the data instance that was written, so the changes can be
	                // accepted and the details view refreshed with it afterwards.
	                result = await Parent.Manager.WriteLicenseData(delegate (LicenseData data)
	                {
	                    ndata = data;
	                    string message = "";
	                    // When the group no longer exists the message stays empty, and the caller
	                    // takes the same path as a removal.
	                    var group = data.Groups.FirstOrDefault(g => g.RowState != DataRowState.Deleted && g.Id == groupId);
	                    if(group!=null)
	                    {
	                        message = LogHelper.LogOperation(5480, "Group '" + group.Name + "' removed.", "Could not remove group '" + group.Name + "'", delegate ()
	                        {
	                            // Feature, client and address range rows are deleted before the
	                            // group row they belong to.
	                            foreach (var row in group.GetGroupFeaturesRows())
	                                row.Delete();
	                            foreach (var row in group.GetGroupClientsRows())
	                                row.Delete();
	                            foreach (var row in group.GetGroupAddressRangesRows())
	                                row.Delete();
	                            group.Delete();
	                            return "";
	                        });
	                    }
	                    return message;
	                });
	                // An empty string is treated as success; any other text is passed back to the
	                // caller as the result.
	                if (result == "")
	                {
	                    if (ndata != null)
	                    {
	                        ndata.AcceptChanges();
	                        Parent.ViewDetails.Refresh(ndata);
	                    }
	                    Parent.IdleStatus = "Group removed.";
	                }
	                else
	                {
	                    Parent.IdleStatus = "Group removal failed.";
	                }
	            }
	        });
	        return result;
	    }
    }

	/// <summary>
	/// Values are held as display strings, so ReservedCount can carry the "*" marker set in
	/// Refresh.
	/// </summary>
	internal class GroupViewModel : ItemViewModel
	{
		[Refreshable]
		public int Id { get; set; }

		[Refreshable]
		public string Name { get; set; }

		[Refreshable]
		public string ClientCount { get; set; }

		[Refreshable]
		public string ReservedCount { get; set; }

		[Refreshable]
		public string UsedCount { get; set; }

		[Refreshable]
		public string Remarks { get; set; }
	}

	internal abstract class InteractiveViewModel : ViewModelBase
	{
		public abstract MessageBoxResult OnMessageBoxRequested(string message, string title, MessageBoxButton button, MessageBoxImage image);
	}
}
