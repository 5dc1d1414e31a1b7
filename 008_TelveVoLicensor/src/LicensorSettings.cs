/*
 * Licensor configuration for XML serialization: whether to use a license server, its name and
 * port, and the installed license codes. [XmlRoot] without a name gives a root element named
 * LicensorSettings. UseLicenseServer is written as an attribute, name and port as elements, and
 * InstalledLicenses as an array of LicenseCode items.
 */
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace TelveVo.Licensor
{
    [XmlRoot]
    public sealed class LicensorSettings
    {
        private bool useLicenseServer;
        private string licenseServerName;
        private int licenseServerPort;
        private string[] installedLicenses;

        [XmlAttribute]
        public bool UseLicenseServer
        {
            // U1 marshals the bool as one byte for unmanaged callers; it has no effect on the XML
            // form.
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.useLicenseServer;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.useLicenseServer = value;
            }
        }

        [XmlElement]
        public string LicenseServerName
        {
            get
            {
                return this.licenseServerName;
            }
            set
            {
                this.licenseServerName = value;
            }
        }

        [XmlElement]
        public int LicenseServerPort
        {
            get
            {
                return this.licenseServerPort;
            }
            set
            {
                this.licenseServerPort = value;
            }
        }

        /// <summary>
        /// Each string in the array becomes its own LicenseCode element inside an InstalledLicenses
        /// element.
        /// </summary>
        [XmlArrayItem(typeof(string), ElementName = "LicenseCode")]
        [XmlArray]
        public string[] InstalledLicenses
        {
            get
            {
                return this.installedLicenses;
            }
            set
            {
                this.installedLicenses = value;
            }
        }
    }
}
