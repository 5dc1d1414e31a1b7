using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TelveVo.Licensor;
using TelveVo.Licensor.FileTypes;
using TelveVo.Licensor.Utility;
using VcLicenseServerData;
using VcLicenseServerModule;
using Xunit;

namespace Security.Tests.ServerModule
{
    public class DataHelperTests
    {
        /// <summary>
        /// Filtered codes from fixed serials, so the same keys come out on every run.
        /// </summary>
        private static readonly string Key1 = K30.FilterKey(LicenseKey.MakeKey(1001u));
        private static readonly string Key2 = K30.FilterKey(LicenseKey.MakeKey(1002u));
        private static readonly string Key3 = K30.FilterKey(LicenseKey.MakeKey(1003u));

        /// <summary>
        /// Deleted rows stay in their table with RowState Deleted until changes are accepted, so
        /// counts must skip them.
        /// </summary>
        private static IEnumerable<T> Live<T>(IEnumerable<T> rows) where T : DataRow => rows.Where(r => r.RowState != DataRowState.Deleted);

        /// <summary>
        /// The hash is derived from the code so the hashes that were collected can be matched to
        /// their codes.
        /// </summary>
        private static FeatureInfo Code(string code) => new FeatureInfo { Name = "Editor", Version = "1.0", Code = code, Hash = "hash-" + code };

        [Fact]
        public void LicenseFileBringsKeysAndCodesAndANewerFileWithoutTheKeyTakesThemAway()
        {
            var data = new LicenseData();
            var product = data.Products.AddProductsRow("Suite");
            var feature = data.Features.AddFeaturesRow("Editor", "1.0", 0, true, 0, 0);
            data.ProductFeatures.AddProductFeaturesRow(product, feature);
            // The same product-feature link is added twice; after the update only one live link is
            // left.
            data.ProductFeatures.AddProductFeaturesRow(product, feature);
            var fileTime = new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc);
            var status = new ActivationStatus();
            status.ActivatedProductKeys.Add(new ActivatedProductKey
            {
                CodeString = K30.FormatKey(Key1), ProductName = "Suite", NetworkLicenseCount = 5, TrialPeriodDays = 0,
                ActivationStart = new ActivationDate { Date = fileTime }, ActivationExpiration = fileTime.AddDays(30),
                Features = { Code("A") }, RenewalFeatures = new List<FeatureInfo> { Code("R") }
            });
            // UpdateFromLicenseFile adds the hash of every activation and renewal code to this
            // set.
            var hashes = new HashSet<string>();

            var codes = data.UpdateFromLicenseFile(fileTime, status, "licenses.example", hashes);

            // Features give Activation codes and RenewalFeatures give Renewal codes, the
            // activation codes first.
            Assert.Equal(new[] { ("A", CodeType.Activation), ("R", CodeType.Renewal) }, codes.Select(c => (c.Code, c.CodeType)));
            Assert.All(codes, c => Assert.Equal(Key1, c.ProductKeyCode));
            Assert.Equal(new[] { "hash-A", "hash-R" }, hashes.OrderBy(h => h));
            var key = data.ProductKeys.Single();
            Assert.Equal("licenses.example", key.LicenseServer);
            // IssuedCount comes from NetworkLicenseCount, and zero trial days means the key is not
            // a trial.
            Assert.Equal(5, key.IssuedCount);
            Assert.False(key.IsTrial);
            // The activation end is ActivationExpiration: the file time plus 30 days.
            Assert.Equal(fileTime.AddDays(30), key.ServerInfoActivationEnd);
            Assert.Same(product, key.ProductsRow);
            Assert.Single(Live(data.ProductFeatures));
            Assert.Equal(2, Live(key.GetLicenseCodesRows()).Count());

            // An older file changes nothing.
            Assert.Empty(data.UpdateFromLicenseFile(fileTime.AddDays(-1), new ActivationStatus(), "licenses.example", null));
            Assert.Equal(2, Live(key.GetLicenseCodesRows()).Count());

            // A newer file without the key: it was deactivated on the server.
            Assert.Empty(data.UpdateFromLicenseFile(fileTime.AddDays(1), new ActivationStatus(), "licenses.example", null));
            // The activation start is cleared and the key's codes are deleted, but the key row
            // stays.
            Assert.True(key.IsServerInfoActivationStartNull());
            Assert.Empty(Live(data.LicenseCodes));
        }

        [Fact]
        public void LicenseInfoBringsKeysAndCountsAndDropsNewTrialKeysThatLackTheProductsFeatures()
        {
            var data = new LicenseData();
            // A client holding Viewer; Viewer is issued no licences below, so this client feature
            // must go.
            var client = data.Clients.AddClientsRow("HOST", "machine", "10.0.0.5", true, "", DateTime.Today, "machine");
            var viewer = data.Features.AddFeaturesRow("Viewer", "1.0", 0, true, 0, 0);
            data.ClientFeatures.AddClientFeaturesRow(client, viewer, DateTime.Today, 60, DateTime.Today);
            // Key1 brings Suite's two features; Key2 is a trial of Suite with Editor only; Key3 is
            // a trial of Tool with two licences of Viewer.
            var licenses = new[]
            {
                LicenseOf(Key1, "Suite", "Editor"),
                LicenseOf(Key1, "Suite", "Viewer"),
                LicenseOf(Key2, "Suite", "Editor", 10),
                LicenseOf(Key3, "Tool", "Viewer", 20),
                LicenseOf(Key3, "Tool", "Viewer", 12.5),
            };
            var features = new[]
            {
                new Feature { Name = "Editor", TotalLicenseCount = 10, IssuedLicenseCount = 2, BorrowedLicenseCount = 1, BorrowableLicensesAvailableCount = 3 },
                new Feature { Name = "Viewer", TotalLicenseCount = 5 },
            };

            // The transient settings are keyed by feature id, and the trial days by key code.
            data.UpdateFromLicenseInfo(licenses, features, out var transient, out var trialDaysLeft);

            // Key2's trial covers only one of Suite's two features: no days left, and the new key goes.
            Assert.Equal(new Dictionary<string, int> { [Key2] = 0, [Key3] = 12 }, trialDaysLeft);
            Assert.Equal(new[] { Key1, Key3 }, data.ProductKeys.Select(pk => pk.Code));
            var key1 = data.ProductKeys.First();
            // The expiration date comes from ProductKeyExpirationDate, the period from
            // RenewalPeriodDays, and the count of 4 from LicenseCount.
            Assert.Equal(Expiration, key1.ExpirationDate);
            Assert.False(key1.IsPerpetual);
            Assert.Equal(30, key1.ActivationPeriod);
            Assert.Equal(4, key1.IssuedCount);
            Assert.True(data.ProductKeys.Last().IsTrial);

            var editor = data.Features.Single(f => f.Name == "Editor");
            // TotalLicenseCount, IssuedLicenseCount and BorrowedLicenseCount become the feature's
            // total, used and commuted counts.
            Assert.Equal((10, 2, 1), (editor.TotalCount, editor.UsedCount, editor.CommutedCount));
            Assert.Equal(FeatureActivationTypes.Both, transient[editor.Id].ActivationTypes);
            Assert.Equal(4, transient[editor.Id].CommuterLimit);
            Assert.Equal(FeatureActivationTypes.Both, transient[viewer.Id].ActivationTypes);
            // Viewer has no issued licences, so its client features are dropped.
            Assert.Empty(Live(data.ClientFeatures));
        }

        private static readonly DateTime Expiration = new DateTime(2030, 1, 1);

        /// <summary>A licence of a key that expires in 2030 and is activated for 30 days at a time; a trial one with days left.</summary>
        private static License LicenseOf(string key, string product, string feature, double? trialDaysLeft = null) => new License
        {
            ProductKey = key, ProductName = product, FeatureName = feature, LicenseCount = 4,
            ProductKeyExpiration = ExpirationType.Date, ProductKeyExpirationDate = Expiration, HasRenewalPeriod = true, RenewalPeriodDays = 30,
            Expiration = trialDaysLeft == null ? ExpirationType.Date : ExpirationType.Trial,
            ExpirationTimeLeft = trialDaysLeft == null ? (TimeSpan?)null : TimeSpan.FromDays(trialDaysLeft.Value)
        };

        /// <summary>
        /// Defaults to an available network licence of version 1.0, matching the feature rows, so
        /// each test sets only the fields it checks.
        /// </summary>
        private class License : ILicenseInfo
        {
            public string FeatureName { get; set; }
            public string FeatureVersion { get; set; } = "1.0";
            public DateTime StartDate { get; set; }
            public ExpirationType Expiration { get; set; }
            public DateTime? ExpirationDate { get; set; }
            public TimeSpan? ExpirationTimeLeft { get; set; }
            public bool IsAvailable { get; set; } = true;
            public bool IsBorrowedLicense { get; set; }
            public bool IsNetworkLicense { get; set; } = true;
            public int LicenseCount { get; set; }
            public LicenseType Type { get; set; }
            public int BorrowedLicenseCount { get; set; }
            public int MaximumBorrowTimeDays { get; set; }
            public bool HasRenewalPeriod { get; set; }
            public int? RenewalPeriodDays { get; set; }
            public bool IsRenewable { get; set; }
            public string ProductKey { get; set; }
            public string ProductName { get; set; }
            public ExpirationType ProductKeyExpiration { get; set; }
            public DateTime? ProductKeyExpirationDate { get; set; }
            public string ProductKeyLicenseType { get; set; }
            public DateTime? MaintenanceEndDate { get; set; }
            public string LicenseHash { get; set; }
            public string BorrowedLicenseIssuingServer { get; set; }
            public IList<IClientInfo> Clients { get; set; }
        }

        /// <summary>
        /// Version defaults to 1.0 so the name alone matches the feature rows.
        /// </summary>
        private class Feature : IFeatureInfo
        {
            public string Name { get; set; }
            public string Version { get; set; } = "1.0";
            public int TotalLicenseCount { get; set; }
            public int IssuedLicenseCount { get; set; }
            public int BorrowedLicenseCount { get; set; }
            public int BorrowableLicensesAvailableCount { get; set; }
        }
    }
}
