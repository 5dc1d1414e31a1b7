using System;
using System.Linq;
using static VcLicenseServerData.LicenseData;
using VcLicenseServerModule;

namespace VcLicenseManager
{
    internal static class AvailabilityCalculator
    {
        public struct Availability
        {
            public bool IsSubproduct;
            public bool ShowProduct;
            public int DistinctActiveLicenses;
            public int TotalActiveLicenses;
            public int TotalCommuterLicenses;
            public int AvailableLicenses;
            public int CommutedLicenses;
            public FeatureActivationTypes ActivationTypes;
        }

        public static Availability CalculateAvailability(LicenseManager manager, ProductsRow product)
        {
            var today = DateTime.Today;
            Availability availability;

            // Get issued Product Keys with a License Code valid today
            var productKeys = product.GetProductKeysRows();
            // Only keys with an issued count and at least one license code covering today count as
            // active. A code with no end date stays valid from its start date on.
            var activeProductKeys = productKeys.Where(pk => !pk.IsIssuedCountNull() &&
                                                            pk.GetLicenseCodesRows().Any(lc => lc.StartDate.Date <= today &&
                                                                                               (lc.IsEndDateNull() || lc.EndDate.Date >= today)));

            // Get Product Features
            var productFeatures = product.GetProductFeaturesRows();

            // The product is shown whenever it has any product keys, even if none of them is
            // active today.
            availability.ShowProduct = productKeys.Any();

            if (activeProductKeys.Any())
            {
                availability.DistinctActiveLicenses = activeProductKeys.Sum(pk => pk.IssuedCount);
            }
            else
            {
                availability.DistinctActiveLicenses = 0;
            }

            // The total active licenses (and commuter) will be limited based on the feature with the smallest count.
            // Features are shared, so a product with a subset of product features will share some of the same features
            // as another product. Therefore, we use the smallest feature count among the product to define the total.
            if (productFeatures.Any())
            {
                // Features are shared between products, so the smallest count across this
                // product's features caps it. For example, feature totals of 10 and 4 give a total
                // of 4.
                availability.TotalActiveLicenses = productFeatures.Min(f => f.FeaturesRow.TotalCount);
                // The minimum is taken per feature, so the free count can come from a different
                // feature than the total. For example, features at 10/9 used and 4/0 used give 1
                // available.
                availability.AvailableLicenses = productFeatures.Min(f => f.FeaturesRow.TotalCount - f.FeaturesRow.UsedCount);
                availability.TotalCommuterLicenses = productFeatures.Min(f => manager.GetFeatureCommuterLimit(f.FeatureId));
                availability.CommutedLicenses = productFeatures.Min(f => f.FeaturesRow.CommutedCount);
            }
            else
            {
                availability.TotalActiveLicenses = 0;
                availability.AvailableLicenses = 0;
                availability.TotalCommuterLicenses = 0;
                availability.CommutedLicenses = 0;
            }

            // A product whose own issued keys come to fewer licenses than its features allow is
            // treated as a subproduct. It draws on features that a larger product also holds.
            availability.IsSubproduct = availability.DistinctActiveLicenses < availability.TotalActiveLicenses;

            // This is the union of activation types across all features. It stays None when the
            // product has no features.
            availability.ActivationTypes = productFeatures
                                             .Aggregate(FeatureActivationTypes.None,
                                                        (at, pf) => at | manager.GetFeatureActivationTypes(pf.FeatureId));

            return availability;
        }
    }
}
