using System;
using System.Data;
using System.Linq;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
    /// <summary>
    /// The current usage of one product, for the product usage dialog: each client that holds the
    /// product's licence now or has commuted it.
    /// </summary>
    internal class ProductDetailsViewModel : ViewModelBase
    {
        public ProductDetailsViewModel(LicenseServerViewModel owner, LicenseData data, int productId)
        {
            var product = data.Products.FindById(productId);
            // A client's held features are shared out over the products as the clients view does,
            // so a feature held for a larger product does not count as this product's use.
            var products = data.Products.Where(p => p.RowState != DataRowState.Deleted)
                .Select(p => new { p.Id, Features = p.GetProductFeaturesRows().Select(pf => pf.FeatureId).ToArray() })
                .Where(p => p.Features.Length > 0).ToArray();
            Clients = data.Clients.Where(c => c.RowState != DataRowState.Deleted).Select(c =>
            {
                var held = c.GetClientFeaturesRows()
                    .Where(cf => cf.IsReleaseDateNull() && !cf.IsGrantDateNull() && !cf.IsHoldTimeNull() && cf.GrantDate.AddSeconds(cf.HoldTime) > DateTime.UtcNow)
                    .Select(cf => cf.FeatureId);
                var isUsed = UsageCalculator.CalcUsage(held, products.Select(p => p.Id), products.Select(p => p.Features)).Contains(productId);
                var commuted = product.GetCommuterClientsRows().Where(cc => !cc.IsClientIdNull() && cc.ClientId == c.Id).ToArray();
                return new ClientUsage
                {
                    HostName = c.HostName,
                    Used = isUsed ? "Yes" : "",
                    CommutedUntil = commuted.Length > 0 ? commuted.Max(cc => cc.EndDate).ToString("yyyy-MM-dd") : ""
                };
            }).Where(u => u.Used != "" || u.CommutedUntil != "").ToArray();
        }

        public ClientUsage[] Clients { get; private set; }

        public class ClientUsage
        {
            public string HostName { get; set; }
            public string Used { get; set; }
            public string CommutedUntil { get; set; }
        }
    }
}
