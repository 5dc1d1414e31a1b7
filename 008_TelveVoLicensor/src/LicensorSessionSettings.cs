/*
 * Exposes the network server timeout as a TimeSpan, while RequestHandler keeps it in whole
 * seconds.
 */
using System;

namespace TelveVo.Licensor
{
    internal class LicensorSessionSettings : ILicensorSessionSettings
    {
        public LicensorSessionSettings()
        {
        }

        public virtual TimeSpan NetworkServerTimeoutInterval
        {
            get
            {
                return TimeSpan.FromSeconds(RequestHandler.GetNetworkLicenseTimeout());
            }
            set
            {
                // The int cast truncates: 2.9 seconds is stored as 2.
                RequestHandler.SetNetworkLicenseTimeout((int)value.TotalSeconds);
            }
        }
    }
}
