/*
 * Works out which product keys take part in license-server batch work by matching caller-supplied
 * key strings against the non-deleted ProductKeys rows of a LicenseData. Every public method does
 * the same join: each key passes through K30.FilterKey and is compared with a row's Code. A key
 * with no matching row is dropped, and a key given twice yields its row twice. GetKeyBatch uses
 * the private end-date helper to order keys for activation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VcLicenseServerData;
using TelveVo.Licensor.Utility;

namespace VcLicenseServerModule
{
    static class BatchHelper
    {
        /// <summary>
        /// Keeps matched rows that lack a LicenseServer or an ActivationPeriod. Duplicate input
        /// keys stay duplicated in the result.
        /// </summary>
        public static string[] GetKeysToValidate(this LicenseData licenseData, IEnumerable<string> keys) => keys
            .Join(licenseData.ProductKeys.Where(pk => pk.RowState != System.Data.DataRowState.Deleted),
                  sk => K30.FilterKey(sk),
                  pk => pk.Code,
                  (sk, pk) => pk)
            .ToArray()
            .Where(pk => pk.IsLicenseServerNull() || pk.IsActivationPeriodNull())
            .Select(pk => pk.Code)
            .ToArray();

        public static LicenseServers GetKeyLicenseServers(this LicenseData licenseData, IEnumerable<string> keys)
        {
            // Returns None unless at least one matched row has a LicenseServer value. An empty or
            // fully unmatched key list therefore gives None.
            if (!keys
                .Join(licenseData.ProductKeys.Where(pk => pk.RowState != System.Data.DataRowState.Deleted),
                      sk => K30.FilterKey(sk),
                      pk => pk.Code,
                      (sk, pk) => pk)
                .Any(pk => !pk.IsLicenseServerNull()))
                return LicenseServers.None;

            return LicenseServers.LicenseTelvevoNet;
        }

        /// <summary>
        /// Unlike GetKeysToValidate, this keeps only rows that have a LicenseServer set.
        /// </summary>
        public static string[] GetKeysToGetPermission(this LicenseData licenseData, IEnumerable<string> keys) => keys
            .Join(licenseData.ProductKeys.Where(pk => pk.RowState != System.Data.DataRowState.Deleted),
                  sk => K30.FilterKey(sk),
                  pk => pk.Code,
                  (sk, pk) => pk)
            .ToArray()
            .Where(pk => !pk.IsLicenseServerNull())
            .Select(pk => pk.Code)
            .ToArray();

        /// <summary>
        /// Fills exactly one of the three key lists according to batchOp and leaves the other two
        /// empty, never null.
        /// </summary>
        public static KeyBatch GetKeyBatch(this LicenseData licenseData, BatchOperation batchOp, IEnumerable<string> keys, DateTime today)
        {
            var batch = new KeyBatch();

            var licenseServerKeys = keys
                .Join(licenseData.ProductKeys.Where(pk => pk.RowState != System.Data.DataRowState.Deleted),
                      sk => K30.FilterKey(sk),
                      pk => pk.Code,
                      (sk, pk) => pk)
                .ToArray();

            switch (batchOp)
            {
                case BatchOperation.Activate:
                    batch.KeysToDeactivate = Array.Empty<string>();
                    // Keys whose effective activation end comes soonest are listed first. Distinct
                    // runs after the ordering, so each code keeps its earliest position.
                    batch.KeysToActivate = licenseServerKeys
                        .OrderBy(pk => GetEffectiveActivationEnd(pk, today))
                        .Select(pk => pk.Code)
                        .Distinct()
                        .ToArray();
                    batch.KeysToRenew = Array.Empty<string>();
                    break;

                case BatchOperation.Deactivate:
                // Any operation value not handled elsewhere is treated as a deactivation. Every
                // matched key is listed, including duplicates.
                default:
                    batch.KeysToDeactivate = licenseServerKeys
                        .Select(pk => pk.Code)
                        .ToArray();
                    batch.KeysToActivate = Array.Empty<string>();
                    batch.KeysToRenew = Array.Empty<string>();
                    break;

                case BatchOperation.Renew:
                    batch.KeysToDeactivate = Array.Empty<string>();
                    batch.KeysToActivate = Array.Empty<string>();
                    // Only keys bound to a license server can be renewed.
                    batch.KeysToRenew = licenseServerKeys
                        .Where(pk => !pk.IsLicenseServerNull())
                        .Select(pk => pk.Code)
                        .ToArray();
                    break;
            }

            return batch;
        }

        /// <summary>
        /// Gives the date on which an activation made today would end, capped by the key's
        /// expiration date. A missing expiration counts as DateTime.MaxValue.
        /// </summary>
        static DateTime GetEffectiveActivationEnd(LicenseData.ProductKeysRow productKey, DateTime today)
        {
            var expirationDate = DateTime.MaxValue;
            if (!productKey.IsExpirationDateNull())
                expirationDate = productKey.ExpirationDate;

            // The period comes from the first source that applies: the stored ActivationPeriod,
            // then the renewal span, then the activation span. Each span is used only if it ends
            // before the expiration. The int cast drops partial days.
            var activationPeriod = 0;
            if (!productKey.IsActivationPeriodNull())
            {
                activationPeriod = productKey.ActivationPeriod;
            }
            else if (!productKey.IsServerInfoRenewalStartNull() &&
                     !productKey.IsServerInfoRenewalEndNull() &&
                     productKey.ServerInfoRenewalEnd < expirationDate)
            {
                activationPeriod = (int)(productKey.ServerInfoRenewalEnd - productKey.ServerInfoRenewalStart).TotalDays;
            }
            else if (!productKey.IsServerInfoActivationStartNull() &&
                     !productKey.IsServerInfoActivationEndNull() &&
                     productKey.ServerInfoActivationEnd < expirationDate)
            {
                activationPeriod = (int)(productKey.ServerInfoActivationEnd - productKey.ServerInfoActivationStart).TotalDays;
            }

            // Example: a renewal span of 30 days that ends before the expiration gives today plus
            // 30 days, unless that is later than the expiration. A period of zero or less leaves
            // MaxValue, so the expiration is returned.
            var endDate = DateTime.MaxValue;
            if (activationPeriod > 0)
                endDate = today.AddDays(activationPeriod);

            if (endDate < expirationDate)
                return endDate;

            return expirationDate;
        }
    }
}
