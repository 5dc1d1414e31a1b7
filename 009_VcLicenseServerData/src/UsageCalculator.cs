using System.Collections.Generic;
using System.Linq;

namespace VcLicenseServerData
{
    public static class UsageCalculator
    {
        /// <summary>
        /// The products a client's features are used through: the fewest products that cover the
        /// used features, picking each time the product that covers most of those still left (on a
        /// tie, the one with fewer features). Products and their feature id lists go pairwise;
        /// features in no product are left out.
        /// </summary>
        public static T[] CalcUsage<T>(IEnumerable<int> usedFeatureIds, IEnumerable<T> products, IEnumerable<int[]> productFeatureIds)
        {
            var left = new HashSet<int>(usedFeatureIds);
            var candidates = products.Zip(productFeatureIds, (product, features) => (Product: product, Features: features)).ToList();
            var used = new List<T>();
            while (true)
            {
                var best = candidates
                    .Select(c => (c.Product, c.Features, Covered: c.Features.Count(left.Contains)))
                    .Where(c => c.Covered > 0)
                    .OrderByDescending(c => c.Covered)
                    .ThenBy(c => c.Features.Length)
                    .FirstOrDefault();
                if (best.Features == null)
                {
                    return used.ToArray();
                }
                used.Add(best.Product);
                left.ExceptWith(best.Features);
            }
        }
    }
}
