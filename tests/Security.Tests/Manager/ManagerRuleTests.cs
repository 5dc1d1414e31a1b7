using System;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Security.Tests.Licensor;
using VcLicenseManager;
using VcLicenseManager.ViewModel;
using VcLicenseServerData;
using VcLicenseServerModule;
using Xunit;

namespace Security.Tests.Manager
{
    /// <summary>
    /// The manager's rules that run without WPF: the view models are built on license data made
    /// here, with no owner, as their dialogs would build them.
    /// </summary>
    public class ManagerRuleTests
    {
        [Fact]
        public void ProductAvailabilityCountsKeysLicensedTodayAndTheScarcestFeature()
        {
            // The licensor's catalog is added so that LicenseManager's imports can be satisfied.
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(LicenseManager).Assembly), LicensorHost.Catalog());
            using (var container = new CompositionContainer(catalog))
            {
                var manager = container.GetExportedValue<LicenseManager>();
                var data = new LicenseData();
                DateTime today = DateTime.Today;
                var wide = data.Features.AddFeaturesRow("wide", "1.0", 1, true, 10, 9);
                var narrow = data.Features.AddFeaturesRow("narrow", "1.0", 0, true, 4, 0);
                var suite = data.Products.AddProductsRow("Suite");
                data.ProductFeatures.AddProductFeaturesRow(suite, wide);
                data.ProductFeatures.AddProductFeaturesRow(suite, narrow);
                var lite = data.Products.AddProductsRow("Lite");
                data.ProductFeatures.AddProductFeaturesRow(lite, wide);
                var unkeyed = data.Products.AddProductsRow("Unkeyed");
                Func<LicenseData.ProductsRow, string, int, LicenseData.ProductKeysRow> key = (product, code, count) =>
                    data.ProductKeys.AddProductKeysRow(code, product, count, today.AddYears(1), false, false, "", today, today, today, today, today, 0, today, today);
                // Suite: its total of 4 is narrow's 4 rather than wide's 10; its distinct count of
                // 3 is K1's count; K2 does not count because its code ended yesterday; 4 - 3
                // leaves 1 available.
                var current = key(suite, "K1", 3);
                data.LicenseCodes.AddLicenseCodesRow(wide, current, today.AddDays(-5), today, "h1", false, "c1", today);
                var ended = key(suite, "K2", 5);
                data.LicenseCodes.AddLicenseCodesRow(wide, ended, today.AddDays(-5), today.AddDays(-1), "h2", false, "c2", today);
                // K3 has no licence code, so Lite counts 0 distinct licences, while its total of
                // 10 comes from wide alone.
                key(lite, "K3", 2);

                var s = AvailabilityCalculator.CalculateAvailability(manager, suite);
                Assert.True(s.ShowProduct);
                Assert.Equal(3, s.DistinctActiveLicenses);
                Assert.Equal(4, s.TotalActiveLicenses);
                Assert.Equal(1, s.AvailableLicenses);
                Assert.Equal(0, s.CommutedLicenses);
                Assert.True(s.IsSubproduct);
                Assert.Equal(FeatureActivationTypes.None, s.ActivationTypes);

                var l = AvailabilityCalculator.CalculateAvailability(manager, lite);
                Assert.Equal(0, l.DistinctActiveLicenses);
                Assert.Equal(10, l.TotalActiveLicenses);
                Assert.Equal(1, l.CommutedLicenses);
                // A product with no key is not shown.
                Assert.False(AvailabilityCalculator.CalculateAvailability(manager, unkeyed).ShowProduct);
            }
        }

        [Fact]
        public void AddressRangeIsCheckedAsItIsTyped()
        {
            // A new range shows no error until Validate runs or an address is edited.
            var range = new GroupAddressRangeViewModel("", "");
            Assert.Equal("", range.ErrorMessage);
            Assert.False(range.Validate());
            Assert.Equal("First address is missing.", range.ErrorMessage);

            range.LowAddress = "10.0.0.9";
            range.HighAddress = "10.0.0.1";
            Assert.Equal("First address must be lower than last address.", range.ErrorMessage);
            Assert.True(range.IsLowAddressInvalid && range.IsHighAddressInvalid);
            // An IPv6 low address against an IPv4 high address cannot be compared.
            range.LowAddress = "::1";
            Assert.Equal("First and last addresses are incompatible.", range.ErrorMessage);
            range.LowAddress = "10.0.0.x";
            Assert.Equal("Low address is not a valid IP address.", range.ErrorMessage);

            range.LowAddress = "10.0.0.0";
            range.HighAddress = "10.0.3.255";
            Assert.Equal("", range.ErrorMessage);
            Assert.False(range.IsLowAddressInvalid || range.IsHighAddressInvalid);
            Assert.Equal("1024", range.AddressCountEstimate);
        }

        [Fact]
        public void ClientPermissionsFollowGroupsAndAddressRanges()
        {
            var data = new LicenseData();
            var pc1 = data.Clients.AddClientsRow("pc1", "m1", "10.0.0.5", true, "", DateTime.UtcNow, "");
            var pc2 = data.Clients.AddClientsRow("pc2", "m2", "10.1.0.5", false, "", DateTime.UtcNow, "");
            var lab = data.Groups.AddGroupsRow("Lab");
            data.GroupAddressRanges.AddGroupAddressRangesRow(lab, "10.0.0.1", "10.0.0.9");
            var ops = data.Groups.AddGroupsRow("Ops");
            data.GroupClients.AddGroupClientsRow(ops, pc1);

            var one = new ClientDetailsViewModel(null, data, new[] { pc1.Id });
            // The host name is shown in upper case, though it is stored as "pc1".
            Assert.Equal("PC1", one.HostName);
            Assert.True(one.IsClientEnabled);
            // Membership by address range cannot be changed per client; explicit membership can.
            var labEntry = one.Groups.Single(g => g.Name == "Lab");
            Assert.True(labEntry.IsMember);
            Assert.False(labEntry.IsMembershipEditable);
            var opsEntry = one.Groups.Single(g => g.Name == "Ops");
            Assert.True(opsEntry.IsMember);
            Assert.True(opsEntry.IsMembershipEditable);

            // Two clients that differ show the mixed state, which saving leaves as each client has it.
            var both = new ClientDetailsViewModel(null, data, new[] { pc1.Id, pc2.Id });
            Assert.Equal("[2 clients]", both.HostName);
            // Null means mixed: pc1 is enabled and pc2 is not, pc1 is in Ops and pc2 is not, and
            // only pc1 is in Lab's range.
            Assert.Null(both.IsClientEnabled);
            Assert.Null(both.Groups.Single(g => g.Name == "Ops").IsMember);
            Assert.Null(both.Groups.Single(g => g.Name == "Lab").IsMember);
            // An empty selection shows the client as enabled.
            Assert.True(new ClientDetailsViewModel(null, data, new int[0]).IsClientEnabled);
        }

        [Fact]
        public void GroupSeatsHonourEveryProductSharingAFeature()
        {
            // Feature 1 belongs to products A and B, feature 2 to A alone.
            var shared = new GroupFeatureViewModel(1, 5, new[] { 1, 2 }, true, 0, null);
            var own = new GroupFeatureViewModel(2, 5, new[] { 1 }, true, 0, null);
            var products = GroupProductViewModel.MakeProductViewModels(null, new[] { shared, own },
                new[] { Tuple.Create("A", new[] { 1, 2 }), Tuple.Create("B", new[] { 1 }) });
            var a = products[0];
            var b = products[1];

            // Leaving A out drops feature 2, which only A has; feature 1 stays because B still
            // includes it.
            a.IsIncluded = false;
            Assert.False(own.IsIncluded);
            Assert.True(shared.IsIncluded);
            Assert.True(b.IsIncluded);

            // B's reservation goes to the shared feature, yet A still reads 0.
            b.ReservedCount = 3;
            Assert.Equal(3, shared.ReservedCount);
            Assert.Equal(0, a.ReservedCount);
            // A count of 6 above the limit of 5 is accepted and flagged rather than refused.
            b.ReservedCount = 6;
            Assert.True(b.IsReservedCountOverLimit);
            // A limit of 2 is refused; a limit of 8 is accepted and passed on to the shared
            // feature.
            Assert.Throws<ArgumentException>(() => b.MaxLimitCount = 2);
            b.MaxLimitCount = 8;
            Assert.Equal(8, shared.MaxLimitCount);
        }

        [Fact]
        public void DenyingAProductDeniesItsLeastSharedFeatures()
        {
            // One client: a denied, b allowed; c is allowed for one of two clients.
            var a = new FeatureViewModel(new[] { 1 }, 1, new[] { false });
            var b = new FeatureViewModel(new[] { 1 }, 2, new[] { true });
            // c is allowed for client 1 and denied for client 2, so it starts out mixed.
            var c = new FeatureViewModel(new[] { 1, 2 }, 3, new[] { true, false });
            var product = new PermissionViewModel(1, "P", new[] { a, b, c });
            // Allowed through another product: no feature is denied outright any more.
            a.Allowed = true;

            // Denying the product denies all three features, whether they were allowed, mixed or
            // allowed elsewhere.
            product.Allowed = false;
            Assert.Equal(new bool?[] { false, false, false }, new[] { a.Allowed, b.Allowed, c.Allowed });

            var empty = new PermissionViewModel(2, "Empty", new FeatureViewModel[0]);
            // A product with no features cannot be denied and stays allowed.
            empty.Allowed = false;
            Assert.True(empty.Allowed);
        }

        [Fact]
        public void MinifiedScriptsKeepTheirStatements()
        {
            // Comments are dropped along with the closing newline. Lines inside braces are joined
            // with ';', and top-level lines keep CRLF between them. "a # c" leaves "a " with its
            // space.
            Assert.Equal("function f {$a=1;$b=2;}\r\na \r\nb",
                PowerShellMinifier.MinifyScript("function f {\r\n    $a = 1 # one\r\n    $b = 2\r\n}\r\na # c\r\nb\r\n"));
            // Spaces next to braces go, but text inside a string stays as written.
            Assert.Equal("if ($a) {\"x$b\"}", PowerShellMinifier.MinifyScript("if ($a) { \"x$b\" }"));
            // A newline inside a string is kept with its indentation; the LF between statements
            // becomes CRLF.
            Assert.Equal("\"one\n  two\"\r\n$x", PowerShellMinifier.MinifyScript("\"one\n  two\"\n$x"));
            // Lines inside @( ) are joined with ';' even after the last item.
            Assert.Equal("$a = @(1,2;)", PowerShellMinifier.MinifyScript("$a = @(\n  1,\n  2\n)"));
            // A line ending in a pipe is joined with no ';', and paths and wildcards are left as
            // they are.
            Assert.Equal("{Get-Item x|Remove-Item *.txt;Set-Location ..\\x;}",
                PowerShellMinifier.MinifyScript("{\n  Get-Item x |\n  Remove-Item *.txt; Set-Location ..\\x\n}"));
        }
    }
}
