using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace TelveVo.Licensor.FileTypes
{
    /// <summary>
    /// A licence file as a licence service hands it out for one server machine: the activation
    /// status of that machine's product keys at the time it was made.
    /// </summary>
    public class LicenseFile
    {
        public DateTime Timestamp { get; set; }
        public ActivationStatus ActivationStatus { get; set; }
    }

    public class ActivationStatus
    {
        public List<ActivatedProductKey> ActivatedProductKeys { get; set; } = new List<ActivatedProductKey>();
    }

    public class ActivatedProductKey
    {
        public string CodeString { get; set; }
        public string ProductName { get; set; }
        /// <summary>
        /// Null for a key that gives no network licences.
        /// </summary>
        public int? NetworkLicenseCount { get; set; }
        public int? TrialPeriodDays { get; set; }
        /// <summary>
        /// Null for a perpetual key.
        /// </summary>
        public DateTime? ProductKeyExpiration { get; set; }
        public ActivationDate ActivationStart { get; set; }
        public DateTime? ActivationExpiration { get; set; }
        public ActivationDate RenewalStart { get; set; }
        public ActivationDate RenewalExpiration { get; set; }
        public List<FeatureInfo> Features { get; set; } = new List<FeatureInfo>();
        /// <summary>
        /// Null when the key has no renewal.
        /// </summary>
        public List<FeatureInfo> RenewalFeatures { get; set; }
    }

    public class ActivationDate
    {
        public DateTime Date { get; set; }
    }

    /// <summary>
    /// A feature's licence code, as issued for an activation or a renewal.
    /// </summary>
    public class FeatureInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public string Code { get; set; }
        public string Hash { get; set; }
    }

    /// <summary>
    /// Reads and writes licence files as XML.
    /// </summary>
    public static class FileUtility
    {
        static readonly XmlSerializer Serializer = new XmlSerializer(typeof(LicenseFile));

        public static void WriteFile(LicenseFile file, TextWriter writer)
        {
            Serializer.Serialize(writer, file);
        }

        public static LicenseFile ReadFile(TextReader reader)
        {
            return (LicenseFile)Serializer.Deserialize(reader);
        }
    }
}
