/*
 * Keeps an in-memory store of license codes grouped by feature. Each feature's list is sorted by
 * expiration date, with undated codes last, and a hash-to-feature index is used to reject
 * duplicates. Codes enter one at a time through AddLicenseToStore, which also installs them into
 * the native features API. They can also enter in bulk through UpdateLicensesFromPersistence,
 * which adds them to the store only and drops installed codes missing from the persisted set.
 * AddStoreLicensesToSentinel later pushes the stored codes to the native API and prunes the ones
 * it rejects. All parsing, hashing and validation of codes goes through GetLicenseCodeInfo, most
 * public methods share one lock, and successful changes set a pending flag that
 * GetAndClearChangePending reads and resets.
 */
using TelveVo.Licensor.Internal.API;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace TelveVo.Licensor.Internal
{
    /// <summary>
    /// Exported to MEF as ILicenseContainer; the importing constructor below receives both native
    /// APIs.
    /// </summary>
    [Export(typeof(ILicenseContainer))]
    internal class LicenseContainer : ILicenseContainer
    {
        /// <summary>
        /// One stored code: the bare code text, its hash (the duplicate key), its end date from the
        /// native API (null when it has none) and whether the native API marks it exclusive.
        /// </summary>
        public struct LicenseEntry : IComparable
        {
            public string LicenseString;
            public string HashCode;
            public DateTime? ExpirationDate;
            public bool IsExclusive;

            /// <summary>
            /// Orders by expiration date, codes without one last; equal dates fall back to the
            /// hash, so two different codes never compare equal.
            /// </summary>
            public int CompareTo(object obj)
            {
                // Unboxing needs obj to be a LicenseEntry; any other type throws.
                var other = (LicenseEntry)obj;
                // Nullable inequality treats two missing dates as equal, so undated codes fall
                // through and are ordered among themselves by hash.
                if (ExpirationDate != other.ExpirationDate)
                {
                    if (!ExpirationDate.HasValue) return 1;
                    if (!other.ExpirationDate.HasValue) return -1;
                    return ExpirationDate.Value.CompareTo(other.ExpirationDate.Value);
                }
                // An ordinal comparison keeps the order independent of culture; it gives zero only
                // when both date and hash match, which BinarySearch in InternalAddLicense treats
                // as already present.
                return string.CompareOrdinal(HashCode, other.HashCode);
            }
        }

        private INativeFeaturesApi _nativeFeaturesApi;
        private INativeBorrowApi _nativeBorrowApi;

        // Feature name + version -> (hash + license code) map
        private Dictionary<FeatureEntry, List<LicenseEntry>> _installedLicenses;
        /// <summary>
        /// Features whose expired borrowed licenses have already been cleaned through the borrow
        /// API, so cleaning runs at most once per feature until Clear; the value is the bool that
        /// call returned.
        /// </summary>
        private Dictionary<FeatureEntry, bool> _cleanedFeatures;

        // All licenses in _installedLicenses are in this map.
        // Used to avoid installing duplicates to license licenses.
        private readonly Dictionary<string, FeatureEntry> _installedHashes;
        /// <summary>
        /// Guards the maps, the count and the pending flag in the methods that take it.
        /// </summary>
        private readonly object _licenseServerInfoLock;
        /// <summary>
        /// Set when a single add or remove changes the store, or when AddStoreLicensesToSentinel
        /// drops rejected codes; cleared by a persistence reload and by GetAndClearChangePending.
        /// </summary>
        private bool _isConfigChangePending;
        /// <summary>
        /// Number of stored entries, kept in step with each list insert and removal rather than
        /// recomputed.
        /// </summary>
        private int _installedLicenseCount;

        /// <summary>
        /// MEF calls this constructor with both native APIs; the store starts empty until an add or
        /// a persistence update.
        /// </summary>
        [ImportingConstructor]
        public LicenseContainer([Import] INativeBorrowApi nativeBorrowApi, [Import] INativeFeaturesApi nativeFeaturesApi)
        {
            _installedLicenses = new Dictionary<FeatureEntry, List<LicenseEntry>>();
            _cleanedFeatures = new Dictionary<FeatureEntry, bool>();
            _installedHashes = new Dictionary<string, FeatureEntry>();
            _licenseServerInfoLock = new object();
            _isConfigChangePending = false;
            _installedLicenseCount = 0;

            _nativeBorrowApi = nativeBorrowApi;
            _nativeFeaturesApi = nativeFeaturesApi;

        }

        /// <summary>
        /// Parses, stores and installs the code into the native features API in one step, and
        /// returns true only when it was newly stored. Parsing runs outside the lock and throws
        /// LicenseException for a code the native API rejects; a rejection during the install is
        /// rethrown unless the new code sorts after an already valid one.
        /// </summary>
        public virtual bool AddLicenseToStore(DateTime now, string license)
        {
            bool success;

            LicenseEntry info = new LicenseEntry();
            FeatureEntry feature = new FeatureEntry();

            // Get hash code for license code
            // and check
            GetLicenseCodeInfo(license, ref info, ref feature);

            lock (_licenseServerInfoLock)
            {
                success = InternalAddLicense(now, info, feature, true);
                if (success)
                {
                    _isConfigChangePending = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Parses the code the same way an add does, so either a bracketed hash prefix or the
        /// native hash of the bare code selects the entry; an invalid code throws before anything
        /// is removed.
        /// </summary>
        public virtual bool RemoveLicenseFromStore(string license)
        {
            FeatureEntry feature = new FeatureEntry();
            LicenseEntry info = new LicenseEntry();
            GetLicenseCodeInfo(license, ref info, ref feature);
            return RemoveLicenseCode(info.HashCode, feature);
        }

        /// <summary>
        /// Rebuilds the store from persisted codes without touching the native API. Codes are
        /// grouped by feature, each hash seen is spared from removal, and installed hashes absent
        /// from the input are removed. Returns true if any entry was added or removed.
        /// </summary>
        public virtual bool UpdateLicensesFromPersistence(DateTime now, IEnumerable<string> licenses)
        {
            bool success = false;
            List<LicenseEntry> list = null;

            lock (_licenseServerInfoLock)
            {
                // Starts as every installed hash; whatever is still here after the persisted codes
                // are processed is removed below.
                Dictionary<string, FeatureEntry> hashesToRemove = new Dictionary<string, FeatureEntry>(_installedHashes);
                // Per-feature staging lists; an expired code is only kept while it is its
                // feature's sole entry.
                Dictionary<FeatureEntry, List<LicenseEntry>> sorted = new Dictionary<FeatureEntry, List<LicenseEntry>>();

                foreach (var license in licenses)
                {

                    try
                    {
                        LicenseEntry info = new LicenseEntry();
                        FeatureEntry feature = new FeatureEntry();

                        GetLicenseCodeInfo(license, ref info, ref feature);

                        list = null;

                        if (sorted.TryGetValue(feature, out list))
                        {
                            // Example for one feature: persisted A (expired), then B (expired
                            // later than A), then undated C gives [A], then [B] because the later
                            // expiry replaces A, then [C] because a valid code clears a lone
                            // expired one.
                            if (info.ExpirationDate.HasValue && info.ExpirationDate.Value < now)
                            {
                                // This is an expired license, only add it if we do not have a unexpired license.
                                if (list.Count == 1 && list[0].ExpirationDate.HasValue)
                                {
                                    // Keeps the later of two expired codes. An expired code is
                                    // dropped when the lone entry is undated or valid, or when
                                    // there are several entries.
                                    if (list[0].ExpirationDate.Value < info.ExpirationDate.Value)
                                    {
                                        list[0] = info;
                                    }
                                }
                            }
                            else
                            {
                                // A valid code replaces a lone expired entry; otherwise valid
                                // codes accumulate.
                                if (list.Count == 1 && list[0].ExpirationDate.HasValue)
                                {
                                    if (list[0].ExpirationDate.Value < now)
                                    {
                                        list.Clear();
                                    }
                                }
                                list.Add(info);
                            }
                        }
                        else
                        {
                            list = new List<LicenseEntry>();
                            list.Add(info);
                            sorted[feature] = list;
                        }
                    }
                    catch (LicenseException)
                    {
                        // Codes the native API rejects are skipped. Other exceptions escape before
                        // the store has been touched, since the store is only changed after this
                        // loop.
                        continue;
                    }
                }

                foreach (var sortByFeature in sorted)
                {
                    foreach (var installInfo in sortByFeature.Value)
                    {
                        LicenseEntry info = installInfo;
                        // The hash leaves the removal set even when the add below returns false,
                        // so a code that is already installed and still persisted stays in the
                        // store.
                        hashesToRemove.Remove(info.HashCode);

                        var feature = sortByFeature.Key;
                        // A store-only add with no native install; already installed hashes return
                        // false, so success reflects actual changes.
                        success |= InternalAddLicense(now, installInfo, feature, false);
                    }
                }

                // We need to remove licenses that were not returned by persistence
                // (or the configuration file) and not installed by us.
                foreach (var item in hashesToRemove)
                {
                    var featureVersion = item.Value;
                    success |= InternalRemoveLicense(item.Key, featureVersion);
                }
                // The store now mirrors persistence, so there is nothing pending to save.
                _isConfigChangePending = false;
            }
            return success;
        }

        /// <summary>
        /// For each feature, installs every non-exclusive code into the native features API in
        /// ascending expiry order. Only if none of those was installed does it try exclusive codes,
        /// starting from the latest-expiring end, until one succeeds. Codes the native API rejects
        /// are pruned from the lists as described below, and any prune returns true and marks a
        /// change pending.
        /// </summary>
        public virtual bool AddStoreLicensesToSentinel()
        {
            bool success = false;

            lock (_licenseServerInfoLock)
            {
                foreach (FeatureEntry featureEntry in _installedLicenses.Keys)
                {
                    FeatureEntry feature = featureEntry;
                    List<LicenseEntry> list = _installedLicenses[featureEntry];

                    bool hasLicense = true;
                    bool hasInstalled = false;

                    if (list.Count == 0)
                    {
                        continue;
                    }

                    // First install non exclusive licenses
                    for (Int32 i = 0; i < list.Count; i++)
                    {
                        LicenseEntry info = list[i];
                        if (info.IsExclusive)
                        {
                            continue;
                        }
                        try
                        {
                            success |= AddLicenseToSentinel(info.LicenseString);
                            hasInstalled = true;
                            // One installed non-exclusive code is enough to skip the exclusive
                            // pass for this feature.
                            hasLicense = false;
                        }
                        catch (LicenseException)
                        {
                            // Rejected codes are only pruned while nothing has been installed for
                            // this feature; after a success, later rejected codes stay stored.
                            if (!hasInstalled)
                            {
                                list.RemoveAt(i);
                                _installedLicenseCount--;
                                // Steps back so the entry that shifted into slot i is not skipped.
                                i--;
                                success = true;
                                _isConfigChangePending = true;
                            }
                            continue;
                        }
                    }

                    if (hasLicense)
                    {
                        // Walking backwards tries undated and latest-expiring exclusive codes
                        // first, and removing at i needs no index fix in this direction.
                        for (Int32 i = list.Count - 1; i >= 0; i--)
                        {
                            LicenseEntry info = list[i];
                            if (info.IsExclusive)
                            {
                                try
                                {
                                    success |= AddLicenseToSentinel(info.LicenseString);
                                    // Stops after the first exclusive code the native API accepts
                                    // without throwing, whatever bool it returned.
                                    break;
                                }
                                catch (LicenseException)
                                {
                                    list.RemoveAt(i);
                                    _installedLicenseCount--;
                                    success = true;
                                    _isConfigChangePending = true;
                                }
                            }
                        }
                    }
                }
            }

            return success;
        }

        /// <summary>
        /// Returns the bare code stored under this hash for the feature, or null when the hash is
        /// not installed or is not in that feature's list.
        /// </summary>
        public virtual String FindLicenseCode(string hashCode, FeatureEntry featureVersion)
        {
            string licenseCode = null;
            List<LicenseEntry> list = null;
            lock (_licenseServerInfoLock)
            {
                list = null;
                // A cheap index check runs before the linear scan of the feature's list.
                if (_installedHashes.ContainsKey(hashCode))
                {
                    if (_installedLicenses.TryGetValue(featureVersion, out list))
                    {
                        foreach (var item in list)
                        {
                            if (item.HashCode == hashCode)
                            {
                                licenseCode = item.LicenseString;
                                break;
                            }
                        }
                    }
                }
            }
            return licenseCode;
        }

        /// <summary>
        /// Removes one entry by hash and feature and flags a pending change; returns false when the
        /// hash is unknown or is not in that feature's list.
        /// </summary>
        public virtual bool RemoveLicenseCode(string hashCode, FeatureEntry featureVersion)
        {
            lock (_licenseServerInfoLock)
            {
                if (InternalRemoveLicense(hashCode, featureVersion))
                {
                    _isConfigChangePending = true;
                    return true;
                }
            }
            return false;
        }

        public virtual int GetLicenseCount()
        {
            lock (_licenseServerInfoLock)
            {
                return _installedLicenseCount;
            }
        }

        /// <summary>
        /// Copies the bare codes into a new array under the lock, in the list's ascending-expiry
        /// order, so later store changes do not alter the result; an unknown feature yields an
        /// empty array.
        /// </summary>
        public virtual IList<string> GetLicenseCodesForFeature(FeatureEntry featureVersion)
        {
            IList<string> licenseCodes = null;
            lock (_licenseServerInfoLock)
            {
                List<LicenseEntry> list = null;
                if (_installedLicenses.TryGetValue(featureVersion, out list))
                {
                    licenseCodes = new string[list.Count];
                    int licenseCodesIterator = 0;
                    foreach (var item in list)
                    {
                        licenseCodes[licenseCodesIterator++] = item.LicenseString;
                    }
                }
                else
                {
                    licenseCodes = new string[0];
                }
            }
            return licenseCodes;
        }

        public virtual IEnumerable<string> PersistLicenses()
        {
            // A lazy query over the live lists, evaluated when it is enumerated. Codes come out
            // bare, without any bracketed hash prefix, so a reload recomputes their hashes through
            // the native API.
            return _installedLicenses.SelectMany(pair => pair.Value.Select(item => item.LicenseString));
        }

        /// <summary>
        /// Empties the store and the cleaned-feature set, so the next native install for a feature
        /// cleans its borrowed licenses again; the pending flag is left as it was.
        /// </summary>
        public virtual void Clear()
        {
            _installedLicenses.Clear();
            _installedHashes.Clear();
            _installedLicenseCount = 0;
            _cleanedFeatures.Clear();
        }

        /// <summary>
        /// Derives a hash from a borrow period and a feature without touching the store. The text
        /// start-end#name$version, with both dates in DateTime.ToBinary form, is UTF-8 encoded
        /// without a BOM and hashed with MD5.
        /// </summary>
        public virtual String MakeBorrowedLicenseHash(DateTime startDate, DateTime endDate, string featureName, string featureVersion)
        {
            using (var md5 = MD5.Create())
            {
                StringBuilder builder = new StringBuilder();

                builder.Append(startDate.ToBinary().ToString());
                builder.Append("-");
                builder.Append(endDate.ToBinary().ToString());
                builder.Append("#");
                builder.Append(featureName);
                builder.Append("$");
                builder.Append(featureVersion);

                byte[] toHash = new UTF8Encoding(false).GetBytes(builder.ToString());
                // The first eight digest bytes are read as a UInt64 in machine byte order; X8 pads
                // to at least eight uppercase hex digits, and a large value gives up to sixteen.
                string hashCode = BitConverter.ToUInt64(md5.ComputeHash(toHash), 0).ToString("X8");

                return hashCode;
            }
        }

        /// <summary>
        /// Reads and resets the flag in one locked step, so a flagged change is reported to a
        /// single caller.
        /// </summary>
        public virtual bool GetAndClearChangePending()
        {
            bool change;
            lock (_licenseServerInfoLock)
            {
                change = _isConfigChangePending;
                _isConfigChangePending = false;
            }
            return change;
        }

        /// <summary>
        /// Asks the native API which feature the code belongs to. The first time a feature is seen
        /// since construction or Clear, expired borrowed licenses for its name and version are
        /// cleaned before the add. Returns the native add result; a LicenseException from the
        /// native calls reaches the caller.
        /// </summary>
        private bool AddLicenseToSentinel(String license)
        {
            NativeLicenseCodeInfo info = new NativeLicenseCodeInfo();
            info = _nativeFeaturesApi.GetLicenseCodeInfo(license);
            var featureVersion = info.Feature;

            if (!_cleanedFeatures.ContainsKey(featureVersion))
            {
                bool needsCleaning = _nativeBorrowApi.CleanExpiredBorrowedFeatureLicenses(featureVersion.Name, featureVersion.Version);
                _cleanedFeatures.Add(featureVersion, needsCleaning);
            }

            return _nativeFeaturesApi.AddFeatureLicense(license);
        }

        /// <summary>
        /// Splits an optional cached-hash prefix from the code, then fills the entry and feature
        /// from the native API. Example: "[AB12]x:CODE" gives endBracket 5 and the first colon
        /// after it at 7, so the hash is "AB12" and the code is "CODE"; any text between the
        /// bracket and the colon is dropped.
        /// </summary>
        private void GetLicenseCodeInfo(string licenseCode, ref LicenseEntry license, ref FeatureEntry feature)
        {
            string actualLicenseCode;
            string hashCode;
            if (licenseCode.Length > 0 && licenseCode[0] == '[')
            {
                int endBracket = licenseCode.IndexOf(']', 1);
                int colonPos;
                if (endBracket >= 0)
                {
                    colonPos = licenseCode.IndexOf(':', endBracket + 1);
                }
                else
                {
                    colonPos = -1;
                }
                // Without a closing bracket followed later by a colon, the whole input, bracket
                // included, is treated as the code and its hash is computed.
                if (endBracket >= 0 && colonPos >= 0)
                {
                    hashCode = licenseCode.Substring(1, endBracket - 1);
                    actualLicenseCode = licenseCode.Substring(colonPos + 1);
                }
                else
                {
                    // Ignore bracket and any misplaced colons.
                    actualLicenseCode = licenseCode;
                    hashCode = null;
                }
            }
            else
            {
                actualLicenseCode = licenseCode;
                hashCode = null;
            }

            NativeLicenseCodeInfo info = new NativeLicenseCodeInfo();
            if (hashCode == null)
            {
                // No cached hash code, so compute using API call
                hashCode = _nativeFeaturesApi.ComputeLicenseHash(actualLicenseCode);
            }

            // This will throw a LicenseException if the license code is invalid, or 
            // LicenseServerException if this API is unavailable.
            info = _nativeFeaturesApi.GetLicenseCodeInfo(actualLicenseCode);

            // The stored code never carries the prefix.
            license.LicenseString = actualLicenseCode;
            license.IsExclusive = info.IsExclusive;
            // A prefixed hash is used as given and is not checked against the code.
            license.HashCode = hashCode;
            license.ExpirationDate = info.EndDate;
            feature = info.Feature;
        }

        /// <summary>
        /// Inserts a new entry into its feature's sorted list and into the hash index, optionally
        /// installing it into the native API first. Returns false when the hash is already
        /// installed, the entry compares equal to one in the list, an expired code loses to a later
        /// or undated one, or the native add returns false.
        /// </summary>
        private bool InternalAddLicense(DateTime now, LicenseEntry license, FeatureEntry feature, bool addToSentinel)
        {
            List<LicenseEntry> list = null;
            bool isFirst;
            int index;
            int key;
            bool exception = false;

            if (!_installedHashes.ContainsKey(license.HashCode))
            {
                bool isExpired = license.ExpirationDate.HasValue ? license.ExpirationDate.Value < now : false;

                list = null;
                if (!_installedLicenses.TryGetValue(feature, out list))
                {
                    isFirst = true;
                    index = 0;
                }
                else
                {
                    // BinarySearch uses LicenseEntry.CompareTo; the complement of a negative
                    // result is the insertion point that keeps the list in order.
                    key = list.BinarySearch(license);
                    isFirst = key < 0;
                    index = isFirst ? ~key : key;
                    exception = false;

                    if (!isFirst)
                    {
                        return false;
                    }

                    // An expired code is accepted only when every stored entry is dated and
                    // expires no later than it does.
                    if (isExpired)
                    {
                        foreach (var item in list)
                        {
                            if (!item.ExpirationDate.HasValue ||
                                item.ExpirationDate.Value > license.ExpirationDate.Value)
                            {
                                // We have an existing license that will expire at a later date,
                                // so do not install this one.
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // Counts the expired entries at the front of the list; sorted order puts
                        // them before any valid or undated entry, so firstValid is the index of
                        // the first one that is not expired.
                        int firstValid = 0;
                        int i = 0;
                        for (; i < list.Count; ++i)
                        {
                            if (list[i].ExpirationDate.HasValue && list[i].ExpirationDate.Value < now)
                            {
                                ++firstValid;
                            }
                            else
                            {
                                break;
                            }
                        }

                        // True when the new code sorts after at least one valid entry. Example: in
                        // the list [expired E, valid V], a valid code expiring after V gets index
                        // 2 > firstValid 1, so a native rejection is tolerated; one expiring
                        // before V gets index 1, so the rejection is rethrown.
                        exception = index > firstValid;
                    }
                }

                if (addToSentinel)
                {
                    try
                    {
                        // The native result decides whether the entry is stored; when
                        // addToSentinel is false, isFirst is already true here.
                        isFirst = AddLicenseToSentinel(license.LicenseString);
                    }
                    catch (LicenseException)
                    {
                        if (!exception)
                        {
                            throw;
                        }

                        // The entry is stored anyway, even though the native API refused it.
                        isFirst = true;
                    }
                }

                if (isFirst)
                {
                    // The feature's list is created only once an entry is about to go in, so a
                    // failed first add leaves no empty list.
                    if (list == null)
                    {
                        list = new List<LicenseEntry>(0);
                        _installedLicenses.Add(feature, list);
                    }
                    list.Insert(index, license);
                    _installedHashes[license.HashCode] = feature;
                    _installedLicenseCount++;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Needs the hash both in the index and in the given feature's list, and removes it from
        /// both. It decrements the count and drops the feature key once its list is empty. Changing
        /// the list inside the loop is harmless because the method returns at once.
        /// </summary>
        private bool InternalRemoveLicense(string hashCode, FeatureEntry feature)
        {
            List<LicenseEntry> list = null;
            if (_installedHashes.ContainsKey(hashCode))
            {
                if (_installedLicenses.TryGetValue(feature, out list))
                {
                    int index = 0;
                    foreach (var info in list)
                    {
                        if (info.HashCode == hashCode)
                        {
                            _installedHashes.Remove(hashCode);
                            _installedLicenseCount--;
                            list.RemoveAt(index);
                            if (list.Count == 0)
                            {
                                _installedLicenses.Remove(feature);
                            }
                            return true;
                        }
                        index++;
                    }
                }
            }
            return false;
        }
    }
}
