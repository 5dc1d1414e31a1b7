using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Reflection;
using TelveVo.Licensor;

namespace LicensorExample
{
    /// <summary>
    /// Does a product's part: it composes the licensor through MEF from the file that matches the
    /// process's pointer size, starts a standalone session and asks for a feature licence.
    /// Arguments: feature name and version (default "Feature" "1.0").
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string featureName = args.Length > 0 ? args[0] : "Feature";
            string featureVersion = args.Length > 1 ? args[1] : "1.0";
            string licensorFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IntPtr.Size == 4 ? "VcLicensor32.dll" : "VcLicensor64.dll");
            var container = new CompositionContainer(new AssemblyCatalog(Assembly.LoadFile(licensorFile)));

            using (var licensor = container.GetExportedValue<ILicensor>())
            {
                licensor.Initialize(LicensorSessionSettings.DefaultSettings);
                Console.WriteLine("Initialize: {0}", licensor.IsInitialized);
                try
                {
                    using (ILicense license = licensor.RequestLicense(NetworkServerMode.UseOnlyIfConnected, featureName, featureVersion))
                    {
                        Console.WriteLine("RequestLicense {0} {1}: {2}", featureName, featureVersion, license == null ? "no licence (emulated licensing)" : "valid " + license.IsValid);
                    }
                }
                catch (LicenseException ex)
                {
                    Console.WriteLine("RequestLicense {0} {1}: {2}: {3}", featureName, featureVersion, ex.GetType().Name, ex.Message);
                }

                ILicenseStore store = licensor.LicenseStore;
                var licenses = store.GetAllLicenses(LicenseLocations.Held).ToList();
                Console.WriteLine("Licences in the store: {0}", licenses.Count);
                foreach (ILicenseInfo info in licenses)
                {
                    Console.WriteLine("  {0} {1}, {2}, key {3}", info.FeatureName, info.FeatureVersion, info.Type, info.ProductKey);
                }
                Console.WriteLine("Network server: used {0}, host \"{1}\", port {2}, status {3}",
                    store.IsNetworkServerUsed, store.NetworkServerHost, store.NetworkServerPort, store.ServerStatus);

                Console.WriteLine("Machine id: {0}", container.GetExportedValue<IMachineIdFactory>().ThisMachine.RemoveSecret());
                licensor.Terminate();
                Console.WriteLine("Terminate: {0}", !licensor.IsInitialized);
            }
        }
    }
}
