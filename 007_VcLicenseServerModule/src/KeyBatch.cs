/*
 * Holds the keys to deactivate, activate and renew, plus the LicenseServers flags they target.
 */
namespace VcLicenseServerModule
{
    public struct KeyBatch
    {
        public string[] KeysToDeactivate;
        public string[] KeysToActivate;
        public string[] KeysToRenew;
        public LicenseServers Servers;
    }
}
