using System;

namespace VcLicenseServerData
{
    /// <summary>
    /// One line of the usage log. Expiration is left empty for releases, failures and check-ins.
    /// </summary>
    public class UsageLogEntry
    {
        public DateTime Timestamp { get; set; }
        public LicenseUsageEventType EventType { get; set; }
        public string Client { get; set; }
        public string User { get; set; }
        public string FeatureName { get; set; }
        public string FeatureVersion { get; set; }
        public DateTime? Expiration { get; set; }

        public override string ToString()
        {
            return string.Join("\t", Timestamp.ToString("o"), EventType, Client, User, FeatureName, FeatureVersion, Expiration?.ToString("o"));
        }
    }
}
