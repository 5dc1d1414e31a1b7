using System;
using System.IO;
using System.Linq;
using TelveVo.Licensor.FileTypes;
using VcLicenseServerData;
using VcLicenseServerModule;
using Xunit;

namespace Security.Tests.ServerModule
{
    public class FileHelperTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ServerModule" + Guid.NewGuid().ToString("N"));

        public FileHelperTests()
        {
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, _folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(StoragePaths.DataFolderVariable, null);
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void LicenseFileIsStoredPerServerAndReadBack()
        {
            // A fresh data folder holds no license files.
            Assert.False(FileHelper.HasStoredLicenseFiles);
            var timestamp = new DateTime(2024, 3, 1, 12, 0, 0, DateTimeKind.Utc);
            var status = new ActivationStatus();
            status.ActivatedProductKeys.Add(new ActivatedProductKey
            {
                CodeString = "KEY", NetworkLicenseCount = 5, RenewalStart = new ActivationDate { Date = timestamp },
                Features = { new FeatureInfo { Name = "Editor", Version = "1.0", Code = "CODE", Hash = "HASH" } }
            });

            // The file is stored under the server name, and that name is what enumeration returns.
            FileHelper.StoreLicenseFile("licenses_1.example", new LicenseFile { Timestamp = timestamp, ActivationStatus = status });

            Assert.Equal(new[] { "licenses_1.example" }, FileHelper.EnumerateStoredLicenseFiles());
            var file = FileHelper.GetStoredLicenseFile("licenses_1.example");
            Assert.Equal(timestamp, file.Timestamp);
            var key = file.ActivationStatus.ActivatedProductKeys.Single();
            // Values that were never set, such as TrialPeriodDays and ActivationExpiration, read
            // back as null rather than as defaults.
            Assert.Equal((5, (int?)null, timestamp, (DateTime?)null), (key.NetworkLicenseCount, key.TrialPeriodDays, key.RenewalStart.Date, key.ActivationExpiration));
            // An ActivationStart that was never set stays null rather than becoming an empty date.
            Assert.Null(key.ActivationStart);
            Assert.Equal("CODE", key.Features.Single().Code);
        }
    }
}
