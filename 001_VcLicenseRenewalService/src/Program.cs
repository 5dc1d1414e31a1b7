namespace VcLicenseRenewalService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            // Blocks until the single renewal pass finishes, then the process exits.
            var helper = new LicenseRenewalHelper();
            helper.RenewNetworkKeys().Wait();
        }
    }
}
