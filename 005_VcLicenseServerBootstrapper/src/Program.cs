using System.ServiceProcess;

namespace VcLicenseServerBootstrapper
{
    /// <summary>
    /// Hosts the single bootstrapper service under the Windows service control manager.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        private static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new BootstrapperService() });
        }
    }
}
