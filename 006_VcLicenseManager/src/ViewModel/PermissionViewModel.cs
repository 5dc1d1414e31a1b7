/*
 * Presents one product's permission as the combined state of its features. The constructor caches
 * how many features are fully allowed and how many are mixed, subscribes to each feature's change
 * event and registers itself as a back reference. Feature changes refresh those counts. Setting
 * Allowed writes through to the features while a flag suppresses the per-change notifications,
 * then raises one.
 */
using System;
using System.Linq;

namespace VcLicenseManager.ViewModel
{
    class PermissionViewModel : ViewModelBase
    {
        FeatureViewModel[] _features;

        /// <summary>
        /// These fields count the features whose Allowed is true and those whose Allowed is null;
        /// feature_PropertyChanged keeps them current.
        /// </summary>
        int _allowedCount;
        int _dividedCount;
        bool _settingFeature;

        public PermissionViewModel(int productId, string product, FeatureViewModel[] features)
        {
            ProductId = productId;
            Product = product;
            _features = features;
            _allowedCount = _features.Count(f => f.Allowed ?? false);
            _dividedCount = _features.Count(f => f.Allowed == null);
            foreach (var f in _features)
            {
                f.PropertyChanged += feature_PropertyChanged;
                f.AddBackReference(this);
            }
        }

        private void feature_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FeatureViewModel.Allowed))
            {
                int allowedCount = _features.Count(f => f.Allowed ?? false);
                int dividedCount = _features.Count(f => f.Allowed == null);

                // The cached counts are always replaced, but a notification is raised only when
                // "all allowed" or "any mixed" flips, when the displayed state can change.
                bool changed = allowedCount < _features.Length != _allowedCount < _features.Length || dividedCount > 0 != _dividedCount > 0;
                _allowedCount = allowedCount;
                _dividedCount = dividedCount;

                if (!_settingFeature && changed)
                    OnPropertyChanged(nameof(Allowed));
            }
        }

        public int ProductId { get; private set; }

        public string Product { get; private set; }

        public bool? Allowed
        {
            get
            {
                // With no features both sides are zero, so an empty permission reads as allowed.
                if (_allowedCount == _features.Length)
                    return true;
                else if (_dividedCount > 0)
                    return null;
                else return false;
            }
            set
            {
                // A null value matches neither branch and changes nothing.
                if (value ?? false)
                {
                    if (_allowedCount < _features.Length)
                    {
                        // While this flag is set, feature events still update the counts but raise
                        // nothing, so only the single notification below is sent.
                        _settingFeature = true;
                        foreach (var f in _features)
                            f.Allowed = true;

                        _settingFeature = false;
                        OnPropertyChanged(nameof(Allowed));
                    }
                }
                else if (!(value ?? true) && _allowedCount == _features.Length - _dividedCount)
                {
                    // This is reached only when no feature is fully denied. Only the features used
                    // by the fewest permissions are cleared: reference counts 1, 3, 1 give 1, so
                    // two features are cleared. DefaultIfEmpty yields 0 instead of throwing on an
                    // empty array.
                    int refCount = _features.Select(f => f.ReferenceCount).DefaultIfEmpty().Min();

                    _settingFeature = true;
                    foreach (var f in _features.Where(f => f.ReferenceCount == refCount))
                        f.Allowed = false;

                    _settingFeature = false;
                    OnPropertyChanged(nameof(Allowed));
                }
            }
        }
    }
}
