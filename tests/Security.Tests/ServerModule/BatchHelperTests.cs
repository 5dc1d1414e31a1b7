using System;
using System.Linq;
using TelveVo.Licensor.Utility;
using VcLicenseServerData;
using VcLicenseServerModule;
using Xunit;

namespace Security.Tests.ServerModule
{
    public class BatchHelperTests
    {
        private static readonly DateTime Today = new DateTime(2024, 6, 1);
        /// <summary>
        /// Filtered codes from serials 2001 to 2004; GetKeyBatch takes them in formatted form and
        /// returns them filtered.
        /// </summary>
        private static readonly string[] Keys = Enumerable.Range(1, 4).Select(i => K30.FilterKey(LicenseKey.MakeKey(2000u + (uint)i))).ToArray();

        /// <summary>
        /// Four keys: Keys[0] with nothing known; Keys[1] on a server, activated for 30 days at a
        /// time; Keys[2] on a server, whose last renewal ran 20 days; Keys[3] expiring on 10 June
        /// with a 60-day period and no server.
        /// </summary>
        private static LicenseData MakeData()
        {
            var data = new LicenseData();
            foreach (var code in Keys)
            {
                // Every key starts with the same server and all optional dates cleared below, so
                // only the fields set after the loop tell the keys apart.
                var key = data.ProductKeys.AddProductKeysRow(code, null, 1, Today, false, false, "licenses.example", Today, Today, Today,
                    Today, Today, 0, Today, Today);
                key.SetExpirationDateNull();
                key.SetActivationPeriodNull();
                key.SetServerInfoActivationStartNull();
                key.SetServerInfoActivationEndNull();
                key.SetServerInfoRenewalStartNull();
                key.SetServerInfoRenewalEndNull();
            }
            // The rows come out in insertion order, so keys[i] is the row for Keys[i].
            var keys = data.ProductKeys.ToArray();
            keys[0].SetLicenseServerNull();
            keys[1].ActivationPeriod = 30;
            keys[2].ServerInfoRenewalStart = new DateTime(2024, 1, 1);
            keys[2].ServerInfoRenewalEnd = new DateTime(2024, 1, 21);
            keys[3].SetLicenseServerNull();
            keys[3].ExpirationDate = new DateTime(2024, 6, 10);
            keys[3].ActivationPeriod = 60;
            return data;
        }

        [Fact]
        public void KeysAreActivatedInTheOrderTheirActivationWouldEnd()
        {
            var batch = MakeData().GetKeyBatch(BatchOperation.Activate, Keys.Select(K30.FormatKey), Today);

            // 10 June (expiration), 21 June (20-day renewal span), 1 July (30-day period), never.
            Assert.Equal(new[] { Keys[3], Keys[2], Keys[1], Keys[0] }, batch.KeysToActivate);
            Assert.Empty(batch.KeysToRenew);
            Assert.Empty(batch.KeysToDeactivate);
        }

        [Fact]
        public void KeysAreRenewedValidatedAndDeactivatedByTheirServerAndPeriod()
        {
            var data = MakeData();
            // The unknown code shows up in no result list, so codes that are not stored are
            // skipped.
            var keys = Keys.Concat(new[] { "unknown" }).ToArray();

            // Only Keys[1] and Keys[2] keep a server, and only they are renewed online.
            Assert.Equal(new[] { Keys[1], Keys[2] }, data.GetKeyBatch(BatchOperation.RenewOnline, keys, Today).KeysToRenew);
            Assert.Empty(data.GetKeyBatch(BatchOperation.RenewOnline, keys, Today).KeysToDeactivate);
            // Deactivation takes every stored key, with or without a server.
            Assert.Equal(Keys, data.GetKeyBatch(BatchOperation.Deactivate, keys, Today).KeysToDeactivate);
            // Keys[1] alone is left out of validation, and only the two keys with a server need
            // permission.
            Assert.Equal(new[] { Keys[0], Keys[2], Keys[3] }, data.GetKeysToValidate(keys));
            Assert.Equal(new[] { Keys[1], Keys[2] }, data.GetKeysToGetPermission(keys));
        }
    }
}
