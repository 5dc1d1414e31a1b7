/*
 * Merges license information into a LicenseData dataset through two extension methods.
 * UpdateFromLicenseInfo takes the licenses and feature counts reported at runtime. It creates or
 * links feature, product and product-key rows, drops trial keys whose product features no longer
 * match, and refreshes feature counts. It also returns per-feature activation data and the fewest
 * trial days left for each key. UpdateFromLicenseFile applies an activation status: it skips files
 * older than the LastProductKeyUpdate setting, upserts keys, products, features and license codes,
 * then clears the server data and codes of keys and product links the file no longer lists. Both
 * methods treat rows in Deleted state as absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VcLicenseServerData;
using TelveVo.Licensor;
using TelveVo.Licensor.FileTypes;
using TelveVo.Licensor.Utility;

namespace VcLicenseServerModule
{
	static class DataHelper
	{
		/// <summary>
		/// Works in four passes over the same dataset. First, a loop over licenses builds rows and
		/// collects trial data. Next, keys whose product features changed are zeroed and new ones
		/// removed. Then feature counts are reset and reloaded from features. Last, ClientFeatures
		/// rows for features with no issued licenses are deleted.
		/// </summary>
		public static void UpdateFromLicenseInfo(this LicenseData licenseData, IEnumerable<ILicenseInfo> licenses,
			IEnumerable<IFeatureInfo> features, out Dictionary<int, TransientFeatureInfo> transientFeatureInfo,
			out Dictionary<string, int> trialDaysLeft)
		{
			var usedFeatures = new HashSet<int>();
			// For each product key code, the sorted ids of features seen on trial licenses;
			// compared later against each product's stored feature list.
			var keysPerProductAndFeature = new Dictionary<string, List<int>>();
			// Codes of product keys created in this call; only these can be removed when their
			// trial days end at 0.
			var trialProductKeys = new Dictionary<string, bool>();
			transientFeatureInfo = new Dictionary<int, TransientFeatureInfo>();
			trialDaysLeft = new Dictionary<string, int>();

			Dictionary<int, string> productFeatures;
			List<string> productsChanged;

			foreach (var lic in licenses)
			{
				// Licenses with an empty product key, or that are not available, add nothing.
				if (lic.ProductKey == "" || !lic.IsAvailable)
					continue;

				var feature = licenseData.Features.FirstOrDefault(f => f.RowState != System.Data.DataRowState.Deleted && f.Name == lic.FeatureName && f.Version == lic.FeatureVersion);
				if (feature == null)
					feature = licenseData.Features.AddFeaturesRow(lic.FeatureName, lic.FeatureVersion, 0, true, 0, 0);

				// License code matched by hash; used only when the key fails the checksum, to
				// reach the key and product through the code's row.
				var lc = licenseData.LicenseCodes.FirstOrDefault(l => l.RowState != System.Data.DataRowState.Deleted && !l.IsHashNull() && l.Hash == lic.LicenseHash);

				var canonicalKey = K30.FilterKey(lic.ProductKey);
				// Keys that pass K30.Decode are handled from the license itself; others fall back
				// to the license code lookup below.
				var isValidChecksum = IsProductKeyChecksumValid(canonicalKey);

				LicenseData.ProductsRow product;
				LicenseData.ProductKeysRow productKey;
				if (isValidChecksum)
				{
					if (lic.ProductName != "")
					{
						product = licenseData.Products.FirstOrDefault(p => p.RowState != System.Data.DataRowState.Deleted && p.Name == lic.ProductName);
						if (product == null)
							product = licenseData.Products.AddProductsRow(lic.ProductName);
					}
					else
					{
						product = null;
					}

					productKey = licenseData.ProductKeys.FirstOrDefault(pk => pk.RowState != System.Data.DataRowState.Deleted && pk.Code == canonicalKey);
					// A new key row is only created when the license names a product; an existing
					// key is reused as found.
					if (productKey == null && product != null)
					{
						DateTime expirationDate;
						bool isPerpetual;
						if (lic.ProductKeyExpiration == ExpirationType.Date)
						{
							expirationDate = lic.ProductKeyExpirationDate.Value;
							isPerpetual = false;
						}
						else
						{
							// The row constructor needs a date even for perpetual keys; it is set
							// to null just below.
							expirationDate = DateTime.Today;
							isPerpetual = true;
						}

						int? activationPeriod;
						if (lic.HasRenewalPeriod)
							activationPeriod = lic.RenewalPeriodDays;
						else
							activationPeriod = null;

						bool isTrial = lic.Expiration == ExpirationType.Trial;

						productKey = licenseData.ProductKeys.AddProductKeysRow(canonicalKey, product, lic.LicenseCount, expirationDate,
							isPerpetual, isTrial, "", DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, DateTime.Now, 0, DateTime.Now, DateTime.Now);
						// The constructor filled these with DateTime.Now; a key created here has
						// no server data, so they are nulled.
						productKey.SetLicenseServerNull();
						productKey.SetServerInfoDateNull();
						productKey.SetServerInfoActivationStartNull();
						productKey.SetServerInfoActivationEndNull();
						productKey.SetServerInfoRenewalStartNull();
						productKey.SetServerInfoRenewalEndNull();
						productKey.SetServerInfoActivationInvalidatedNull();
						productKey.SetServerInfoRenewalInvalidatedNull();

						if (isPerpetual)
							productKey.SetExpirationDateNull();

						if (activationPeriod.HasValue)
							productKey.ActivationPeriod = activationPeriod.Value;
						else
							productKey.SetActivationPeriodNull();

						trialProductKeys.Add(productKey.Code, true);
					}
				}
				else if (lc != null && !lc.IsProductKeyIdNull())
				{
					productKey = lc.ProductKeysRow;
					if (!productKey.IsProductIdNull())
						product = productKey.ProductsRow;
					else
						product = null;
				}
				else
				{
					productKey = null;
					product = null;
				}

				if (productKey != null)
				{
					if (product != null)
					{
						// Keeps exactly one live link between product and feature: adds one if
						// there is none, otherwise deletes every link after the first, as
						// AssociateFeatureWithProduct does.
						var pfs = licenseData.ProductFeatures.Where(pf => pf.RowState != System.Data.DataRowState.Deleted && pf.ProductId == product.Id && pf.FeatureId == feature.Id);
						if (pfs.Count() == 0)
						{
							licenseData.ProductFeatures.AddProductFeaturesRow(product, feature);
						}
						else
						{
							foreach (var pf in pfs.Skip(1).ToArray())
							{
								if (pf.RowState != System.Data.DataRowState.Deleted)
									pf.Delete();
							}
						}
					}

					// Only checksum-valid keys take expiration and renewal data from the license,
					// so rows reached through a license code keep their stored values.
					if (isValidChecksum)
					{
						if (lic.ProductKeyExpiration == ExpirationType.Date)
						{
							productKey.IsPerpetual = false;
							productKey.ExpirationDate = lic.ProductKeyExpirationDate.Value;
							productKey.IsTrial = lic.Expiration == ExpirationType.Trial;
						}
						else
						{
							productKey.IsPerpetual = true;
							productKey.IsTrial = false;
							productKey.SetExpirationDateNull();
						}

						if (lic.HasRenewalPeriod)
							productKey.ActivationPeriod = lic.RenewalPeriodDays.Value;
						else
							productKey.SetActivationPeriodNull();
					}

					TransientFeatureInfo tfi = default(TransientFeatureInfo);

					if (lic.Expiration == ExpirationType.Trial)
					{
						List<int> features2;
						if (keysPerProductAndFeature.ContainsKey(productKey.Code))
						{
							features2 = keysPerProductAndFeature[productKey.Code];
						}
						else
						{
							features2 = new List<int>();
							keysPerProductAndFeature.Add(productKey.Code, features2);
						}

						// Keeps the list sorted without duplicates: BinarySearch returns the
						// complement of the insertion point when the id is missing. For example,
						// adding 5 to [3, 7] gives -2, ~(-2) = 1, and the list becomes [3, 5, 7].
						int i = features2.BinarySearch(feature.Id);
						if (i < 0)
							features2.Insert(~i, feature.Id);

						// Keeps the smallest day count per key, e.g. licenses with 12 and 5 days
						// leave 5. ExpirationTimeLeft must have a value for trial licenses.
						if (trialDaysLeft.ContainsKey(productKey.Code))
						{
							if (trialDaysLeft[productKey.Code] > lic.ExpirationTimeLeft.Value.Days)
								trialDaysLeft[productKey.Code] = lic.ExpirationTimeLeft.Value.Days;
						}
						else
						{
							trialDaysLeft.Add(productKey.Code, lic.ExpirationTimeLeft.Value.Days);
						}
						tfi.ActivationTypes = FeatureActivationTypes.Trial;
					}
					else
					{
						tfi.ActivationTypes = FeatureActivationTypes.Normal;
					}

					tfi.CommuterLimit = 0;
					// Several licenses for one feature are combined with TransientFeatureInfo's +
					// operator.
					if (transientFeatureInfo.ContainsKey(feature.Id))
					{
						transientFeatureInfo[feature.Id] += tfi;
					}
					else
					{
						transientFeatureInfo.Add(feature.Id, tfi);
					}
				}
			}

			// Maps each live product id to its feature ids, sorted and joined by commas. For
			// example, features 7 and 3 give "3,7", the same shape as the joined trial lists.
			productFeatures = licenseData.Products
				.Where(p => p.RowState != System.Data.DataRowState.Deleted)
				.Select(p => new { ProductId = p.Id, ProductFeatures = string.Join(",", p.GetProductFeaturesRows().Select(pf => pf.FeatureId).OrderBy(fi => fi).Select(fi => fi.ToString()).ToArray()) })
				.ToDictionary(p => p.ProductId, p => p.ProductFeatures);

			productsChanged = new List<string>();
			foreach (var trialPair in trialDaysLeft)
			{
				// Single expects exactly one live key with this code; every code in trialDaysLeft
				// came from a key row used in the loop above.
				var productKey = licenseData.ProductKeys.Single(pk => pk.RowState != System.Data.DataRowState.Deleted && pk.Code == trialPair.Key);
				// A key counts as changed when the trial licenses covered a different feature set
				// than its product holds, e.g. trial "3,5,7" against product "3,7". Keys without a
				// product are left alone.
				if (!productKey.IsProductIdNull() && productFeatures.ContainsKey(productKey.ProductId))
				{
					if (keysPerProductAndFeature.ContainsKey(trialPair.Key))
					{
						var features2 = keysPerProductAndFeature[trialPair.Key];
						if (string.Join(",", features2.Select(fi => fi.ToString())) != productFeatures[productKey.ProductId])
							productsChanged.Add(trialPair.Key);
					}
					else
					{
						productsChanged.Add(trialPair.Key);
					}
				}
			}

			// Changed keys are marked as having no trial days left.
			foreach (var pk in productsChanged)
			{
				if (trialDaysLeft.ContainsKey(pk))
					trialDaysLeft[pk] = 0;
			}

			// Keys created in this call that reach 0 days are removed. A row in Added state is
			// rejected, which takes it out of the table; any other row is marked Deleted.
			foreach (var trialKeyPair in trialDaysLeft)
			{
				if (trialKeyPair.Value == 0 && trialProductKeys.ContainsKey(trialKeyPair.Key))
				{
					var productKey = licenseData.ProductKeys.FirstOrDefault(pk => pk.RowState != System.Data.DataRowState.Deleted && pk.Code == trialKeyPair.Key);
					if (productKey.RowState == System.Data.DataRowState.Added)
						productKey.RejectChanges();
					else
					{
						if (productKey.RowState != System.Data.DataRowState.Deleted)
							productKey.Delete();
					}
				}
			}

			// Counts are zeroed first so that features no longer reported end at 0 rather than
			// keeping old values.
			foreach (var f in licenseData.Features.Where(f => f.RowState != System.Data.DataRowState.Deleted))
			{
				f.CommutedCount = 0;
				f.TotalCount = 0;
				f.UsedCount = 0;
			}

			usedFeatures = new HashSet<int>();
			// Creates or updates each reported feature's counts. Features with issued licenses are
			// recorded so their client rows survive the final cleanup.
			foreach (var feat in features)
			{
				var f = licenseData.Features.FirstOrDefault(fi => fi.RowState != System.Data.DataRowState.Deleted && fi.Name == feat.Name && fi.Version == feat.Version);
				if (f == null)
				{
					f = licenseData.Features.AddFeaturesRow(feat.Name, feat.Version, feat.BorrowedLicenseCount, true, feat.TotalLicenseCount, feat.IssuedLicenseCount);
				}
				else
				{
					f.CommutedCount = feat.BorrowedLicenseCount;
					f.TotalCount = feat.TotalLicenseCount;
					f.UsedCount = feat.IssuedLicenseCount;
				}
				if (feat.IssuedLicenseCount > 0)
					usedFeatures.Add(f.Id);

				TransientFeatureInfo tfi;
				if (transientFeatureInfo.ContainsKey(f.Id))
				{
					tfi = transientFeatureInfo[f.Id];
				}
				else
				{
					tfi = default(TransientFeatureInfo);
				}
				// CommuterLimit is the sum of available borrowable and borrowed counts, e.g. 3 and
				// 2 give 5. Features with no license entry get a fresh entry here.
				tfi.CommuterLimit += feat.BorrowableLicensesAvailableCount + feat.BorrowedLicenseCount;
				transientFeatureInfo[f.Id] = tfi;
			}

			// ToArray takes the rows before Delete changes the table.
			foreach (var cf in licenseData.ClientFeatures.Where(cf => cf.RowState != System.Data.DataRowState.Deleted && !usedFeatures.Contains(cf.FeatureId)).ToArray())
				cf.Delete();
		}

		/// <summary>
		/// Returns one CodeEntry per activation or renewal code, tagged with its type. timestamp is
		/// the file's time, and licenseServer marks which keys this file owns. licenseHashes, when
		/// given, collects the hash of each code processed.
		/// </summary>
		public static List<CodeEntry> UpdateFromLicenseFile(this LicenseData licenseData, DateTime timestamp,
			ActivationStatus status, string licenseServer, HashSet<string> licenseHashes)
		{
			var codesActivated = new List<CodeEntry>();
			var lastUpdate = licenseData.Settings.SingleOrDefault(s => s.RowState != System.Data.DataRowState.Deleted && s.Name == "LastProductKeyUpdate");
			if (lastUpdate != null)
			{
				// A stored time later than the file means the file is older, and the method
				// returns with nothing changed.
				var time = DateTime.Parse(lastUpdate.Value);
				if (time.ToUniversalTime() > timestamp)
					return codesActivated; // Data is newer than file time
			}

			var touchedKeyIds = new HashSet<int>();
			var touchedProductIds = new HashSet<int>();
			var productFeaturesSeen = new HashSet<Tuple<int, int>>();

			foreach (var pkinfo in status.ActivatedProductKeys)
			{
				// Product keys without a network license count are skipped entirely, so they are
				// not marked touched for the reset pass below.
				if (pkinfo.NetworkLicenseCount != null)
				{
					var canonicalKey = K30.FilterKey(pkinfo.CodeString);
					var pkr = licenseData.ProductKeys.SingleOrDefault(pk => pk.RowState != System.Data.DataRowState.Deleted && pk.Code == canonicalKey);

					// Trial keys are not written, but they are marked touched so the reset pass
					// leaves their existing row alone.
					if (pkinfo.TrialPeriodDays != null && pkinfo.TrialPeriodDays > 0)
					{
						if (pkr != null)
							touchedKeyIds.Add(pkr.Id);
						continue;
					}

					if (pkr == null)
					{
						// The product argument is null here; ProductId is set after the product
						// lookup below. A missing expiration means perpetual, and the UTC date
						// passed is nulled further down.
						pkr = licenseData.ProductKeys.AddProductKeysRow(
							canonicalKey,
							null,
							pkinfo.NetworkLicenseCount.Value,
							pkinfo.ProductKeyExpiration ?? DateTime.UtcNow,
							pkinfo.ProductKeyExpiration == null,
							pkinfo.TrialPeriodDays != null && pkinfo.TrialPeriodDays > 0,
							licenseServer,
							timestamp,
							timestamp,
							timestamp,
							timestamp,
							timestamp,
							0,
							timestamp,
							timestamp);
						if (pkinfo.ActivationStart != null)
							pkr.ServerInfoActivationStart = pkinfo.ActivationStart.Date;
						else
							pkr.SetServerInfoActivationStartNull();
						if (pkinfo.ActivationExpiration != null)
							pkr.ServerInfoActivationEnd = pkinfo.ActivationExpiration.Value;
						else
							pkr.SetServerInfoActivationEndNull();
						if (pkinfo.RenewalStart != null)
							pkr.ServerInfoRenewalStart = pkinfo.RenewalStart.Date;
						else
							pkr.SetServerInfoRenewalStartNull();
						if (pkinfo.RenewalExpiration != null)
							pkr.ServerInfoRenewalEnd = pkinfo.RenewalExpiration.Date;
						else
							pkr.SetServerInfoRenewalEndNull();
						if (pkinfo.ProductKeyExpiration == null)
							pkr.SetExpirationDateNull();
						pkr.SetActivationPeriodNull();
						pkr.SetServerInfoActivationInvalidatedNull();
						pkr.SetServerInfoRenewalInvalidatedNull();
					}
					else
					{
						// An existing key keeps its license server if it already has one; count,
						// expiration, trial and perpetual flags always follow the file.
						if (pkr.IsLicenseServerNull())
							pkr.LicenseServer = licenseServer;
						pkr.IssuedCount = pkinfo.NetworkLicenseCount.Value;
						if (pkinfo.ProductKeyExpiration != null)
							pkr.ExpirationDate = pkinfo.ProductKeyExpiration.Value;
						else
							pkr.SetExpirationDateNull();
						pkr.IsTrial = pkinfo.TrialPeriodDays != null && pkinfo.TrialPeriodDays > 0;
						pkr.IsPerpetual = pkinfo.ProductKeyExpiration == null;
						// Server dates are only replaced when the file is newer than the stored
						// server data, and the invalidated flags are cleared with them.
						if (pkr.IsServerInfoDateNull() || pkr.ServerInfoDate < timestamp)
						{
							pkr.ServerInfoDate = timestamp;
							pkr.SetServerInfoActivationInvalidatedNull();
							pkr.SetServerInfoRenewalInvalidatedNull();
							if (pkinfo.ActivationStart != null)
							{
								pkr.ServerInfoActivationStart = pkinfo.ActivationStart.Date;
								if (pkinfo.ActivationExpiration != null)
									pkr.ServerInfoActivationEnd = pkinfo.ActivationExpiration.Value;
								else
									pkr.SetServerInfoActivationEndNull();
							}
							else
							{
								pkr.SetServerInfoActivationStartNull();
								pkr.SetServerInfoActivationEndNull();
							}
							if (pkinfo.RenewalStart != null)
							{
								pkr.ServerInfoRenewalStart = pkinfo.RenewalStart.Date;
								if (pkinfo.RenewalExpiration != null)
									pkr.ServerInfoRenewalEnd = pkinfo.RenewalExpiration.Date;
								else
									pkr.SetServerInfoRenewalEndNull();
							}
							else
							{
								pkr.SetServerInfoRenewalStartNull();
								pkr.SetServerInfoRenewalEndNull();
							}
						}
					}

					// Products are matched by name and created if missing. Each is recorded so
					// that its unlisted feature links can be removed later.
					var product = licenseData.Products.SingleOrDefault(p => p.RowState != System.Data.DataRowState.Deleted && p.Name == pkinfo.ProductName)
						?? licenseData.Products.AddProductsRow(pkinfo.ProductName);
					pkr.ProductId = product.Id;
					touchedProductIds.Add(product.Id);
					foreach (var finfo in pkinfo.Features)
					{
						var feature = AssociateFeatureWithProduct(licenseData, product, finfo, productFeaturesSeen);

						// Features without a code only get the product link. A feature with a code
						// creates the license code for its hash, or moves the existing one to this
						// key.
						if (!string.IsNullOrEmpty(finfo.Code))
						{
							var lc = licenseData.LicenseCodes.FirstOrDefault(l => l.RowState != System.Data.DataRowState.Deleted && !l.IsHashNull() && l.Hash == finfo.Hash);
							if (lc == null)
							{
								// New codes start and end today, then take the activation dates
								// from the status; without an activation expiration the end date
								// is null.
								lc = licenseData.LicenseCodes.AddLicenseCodesRow(feature, pkr, DateTime.Today, DateTime.Today, finfo.Hash, false, finfo.Code, timestamp);
								if (pkinfo.ActivationStart?.Date != null)
									lc.StartDate = pkinfo.ActivationStart.Date;
								if (pkinfo.ActivationExpiration != null)
									lc.EndDate = pkinfo.ActivationExpiration.Value;
								else
									lc.SetEndDateNull();
								lc.SetIsLocallyInvalidNull();
							}
							else
							{
								// An existing code keeps its dates; only its key and code string
								// are refreshed.
								lc.ProductKeysRow = pkr;
								lc.CodeString = finfo.Code;
							}
							licenseHashes?.Add(finfo.Hash);

							codesActivated.Add(new CodeEntry(finfo.Code, pkr.Code, CodeType.Activation));
						}
					}

					// Renewal features go through the same steps, but take renewal dates and are
					// reported as CodeType.Renewal.
					if (pkinfo.RenewalFeatures != null)
					{
						foreach (var finfo in pkinfo.RenewalFeatures)
						{
							var feature = AssociateFeatureWithProduct(licenseData, product, finfo, productFeaturesSeen);

							if (!string.IsNullOrEmpty(finfo.Code))
							{
								var lc = licenseData.LicenseCodes.FirstOrDefault(l => l.RowState != System.Data.DataRowState.Deleted && !l.IsHashNull() && l.Hash == finfo.Hash);
								if (lc == null)
								{
									lc = licenseData.LicenseCodes.AddLicenseCodesRow(feature, pkr, DateTime.Today, DateTime.Today, finfo.Hash, false, finfo.Code, timestamp);
									if (pkinfo.RenewalStart?.Date != null)
										lc.StartDate = pkinfo.RenewalStart.Date;
									if (pkinfo.RenewalExpiration?.Date != null)
										lc.EndDate = pkinfo.RenewalExpiration.Date;
									else
										lc.SetEndDateNull();
									lc.SetIsLocallyInvalidNull();
								}
								else
								{
									lc.ProductKeysRow = pkr;
									lc.CodeString = finfo.Code;
								}
								licenseHashes?.Add(finfo.Hash);

								codesActivated.Add(new CodeEntry(finfo.Code, pkr.Code, CodeType.Renewal));
							}
						}
					}

					touchedKeyIds.Add(pkr.Id);
				}
			}

			// Keys owned by this server or by none, not listed in the file, and holding older
			// server data lose their server dates and all their license codes. Keys of another
			// server are left alone.
			foreach (var pk in licenseData.ProductKeys.Where(pk => pk.RowState != System.Data.DataRowState.Deleted && !touchedKeyIds.Contains(pk.Id) && (pk.IsLicenseServerNull() || pk.LicenseServer == licenseServer) && (pk.IsServerInfoDateNull() || pk.ServerInfoDate < timestamp)).ToArray())
			{
				pk.ServerInfoDate = timestamp;
				pk.SetServerInfoActivationStartNull();
				pk.SetServerInfoActivationEndNull();
				pk.SetServerInfoRenewalStartNull();
				pk.SetServerInfoRenewalEndNull();
				pk.SetServerInfoActivationInvalidatedNull();
				pk.SetServerInfoRenewalInvalidatedNull();
				foreach (var lc in pk.GetLicenseCodesRows().Where(lc => lc.RowState != System.Data.DataRowState.Deleted).ToArray())
					lc.Delete();
			}

			// Removes product links to features the file did not list for a product it did list.
			foreach (var productId in touchedProductIds)
			{
				foreach (var pf in licenseData.ProductFeatures.Where(pf => pf.RowState != System.Data.DataRowState.Deleted && pf.ProductId == productId && !productFeaturesSeen.Contains(Tuple.Create(productId, pf.FeatureId))).ToArray())
					pf.Delete();
			}

			// The file time is stored in round-trip format so DateTime.Parse can read it at the
			// start of the next call.
			if (lastUpdate == null)
				lastUpdate = licenseData.Settings.AddSettingsRow("LastProductKeyUpdate", timestamp.ToString("o"));
			else
				lastUpdate.Value = timestamp.ToString("o");

			return codesActivated;
		}

		/// <summary>
		/// Finds or creates the feature by name and version and keeps exactly one live link to the
		/// product. It also records the pair in productFeaturesSeen for the cleanup at the end of
		/// UpdateFromLicenseFile.
		/// </summary>
		private static LicenseData.FeaturesRow AssociateFeatureWithProduct(LicenseData licenseData, LicenseData.ProductsRow product, FeatureInfo finfo, HashSet<Tuple<int, int>> productFeaturesSeen)
		{
			var feature = licenseData.Features.SingleOrDefault(f => f.RowState != System.Data.DataRowState.Deleted && f.Name == finfo.Name && f.Version == finfo.Version)
								?? licenseData.Features.AddFeaturesRow(finfo.Name, finfo.Version, 0, true, 0, 0);
			var pfs = licenseData.ProductFeatures.Where(pf => pf.RowState != System.Data.DataRowState.Deleted && pf.ProductId == product.Id && pf.FeatureId == feature.Id);
			if (pfs.Count() == 0)
			{
				licenseData.ProductFeatures.AddProductFeaturesRow(product, feature);
			}
			else if (pfs.Count() > 1)
			{
				// Skip(1) keeps the first link. ToArray takes a snapshot, because deleting a row
				// added in this pass removes it from the table the lazy query runs over.
				foreach (var e in pfs.Skip(1).ToArray())
				{
					if (e.RowState != System.Data.DataRowState.Deleted)
						e.Delete();
				}
			}

			productFeaturesSeen.Add(Tuple.Create(product.Id, feature.Id));
			return feature;
		}

		/// <summary>
		/// A key is valid when K30.Decode returns a non-null result for it.
		/// </summary>
		internal static bool IsProductKeyChecksumValid(string productKey)
		{
			return new K30().Decode(productKey) != null;
		}
	}
}
