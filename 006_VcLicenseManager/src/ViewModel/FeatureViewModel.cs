using System.Collections.Generic;
using System.Linq;

namespace VcLicenseManager.ViewModel
{
    class FeatureViewModel : ViewModelBase
    {
        bool[] _allowed;

        List<PermissionViewModel> _backReferences;

        /// <summary>
        /// Aggregates two <see cref="FeatureViewModel"/> to a new <see cref="FeatureViewModel"/>.
        /// The <see cref="Allowed"/> list will contain the values from a and b in the concatenated order.
        /// Back references will not be aggregated.
        /// </summary>
        public static FeatureViewModel Aggregate(FeatureViewModel a, FeatureViewModel b)
        {
            // Entry i of the result's permission ids lines up with entry i of the allowed values,
            // so a's entries come first, then b's.
            var permIds = a.PermissionIds.Concat(b.PermissionIds).ToArray();
            var allowed = a._allowed.Concat(b._allowed).ToArray();
            return new FeatureViewModel(permIds, a.FeatureId, allowed);
        }

        public FeatureViewModel(int[] permissionIds, int featureId, bool[] allowed)
        {
            PermissionIds = permissionIds;
            FeatureId = featureId;
            _allowed = allowed;
            _backReferences = new List<PermissionViewModel>();
        }

        public int[] PermissionIds { get; private set; }

        public int FeatureId { get; private set; }

        public bool? Allowed
        {
            get
            {
                // True only when every entry is true and false only when every entry is false; any
                // mix reports null. An empty array reports true.
                if (_allowed.All(a => a))
                    return true;
                else if (_allowed.All(a => !a))
                    return false;
                else return null;
            }
            set
            {
                // Assigning null is ignored, so the mixed state can only come from the entries
                // themselves.
                if (value.HasValue)
                {
                    bool changed = false;
                    for (int i = 0; i < _allowed.Length; i++)
                    {
                        if (_allowed[i] != value.Value)
                        {
                            _allowed[i] = value.Value;
                            changed = true;
                        }
                    }
                    // The event fires once per assignment and only when at least one entry
                    // flipped, which keeps subscribed permissions from recounting needlessly.
                    if (changed)
                        OnPropertyChanged(nameof(Allowed));
                }
            }
        }

        /// <summary>
        /// This returns the live array, so writes through it change this feature without raising a
        /// change event.
        /// </summary>
        public bool[] AllowedList { get { return _allowed; } }

        /// <summary>
        /// Adds a back reference to this feature (each feature is used by multiple <see cref="PermissionViewModel"/>).
        /// </summary>
        public void AddBackReference(PermissionViewModel backReference)
        {
            _backReferences.Add(backReference);
        }

        /// <summary>
        /// The number of back references of this feature (in how many permissions is this feature used).
        /// </summary>
        public int ReferenceCount { get { return _backReferences.Count; } }
    }
}
