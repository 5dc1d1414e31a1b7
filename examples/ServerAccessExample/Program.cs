using System;
using System.Collections.Generic;
using TelveVo.Licensor.Utility;
using VcLicenseServerAccess;

namespace ServerAccessExample
{
    /// <summary>
    /// Does the native licence server's part: it creates the plug-in, as the server does through
    /// COM, and calls it through ILicenseServerAccess for one client. Arguments: feature name and
    /// version (default "Feature" "1.0"); they must be in the server's data to be granted.
    /// </summary>
    static class Program
    {
        static void Main(string[] args)
        {
            string featureName = args.Length > 0 ? args[0] : "Feature";
            string featureVersion = args.Length > 1 ? args[1] : "1.0";
            var filter = new SfntStringFilter();
            string clientData = filter.EncodeStringMap(new Dictionary<string, string> { ["machineId"] = "EXAMPLE-MACHINE-ID" });

            ILicenseServerAccess access = new LicenseServerAccess();
            access.Initialize("VcLicenseServer");

            int machine = access.GetMachineMapping(false, "example-host", "127.0.0.1", clientData);
            Console.WriteLine("GetMachineMapping: client {0}", machine);

            bool allowed = access.CheckFeatureLicensingAllowed(machine, featureName, featureVersion, true, 1);
            Console.WriteLine("CheckFeatureLicensingAllowed {0} {1}: {2}", featureName, featureVersion, allowed);

            string granted = access.OnClientFeatureGranted(machine, "user", false, featureName, featureVersion, 300, 1);
            Console.WriteLine("OnClientFeatureGranted: \"{0}\"", granted);
            access.OnClientFeatureReleased(machine, "user", featureName, featureVersion);
            Console.WriteLine("OnClientFeatureReleased: done");

            string features = featureName + "$" + featureVersion;
            string checkOut = filter.EncodeStringMap(new Dictionary<string, string> {
                ["machineId"] = "EXAMPLE-MACHINE-ID", ["command"] = "checkOut", ["features"] = features, ["days"] = "3" });
            Console.WriteLine("ProcessUpdate checkOut: \"{0}\"", access.ProcessUpdate("example-host", "127.0.0.1", "user", checkOut));
            string checkIn = filter.EncodeStringMap(new Dictionary<string, string> {
                ["machineId"] = "EXAMPLE-MACHINE-ID", ["command"] = "checkIn", ["features"] = features });
            Console.WriteLine("ProcessUpdate checkIn: \"{0}\"", access.ProcessUpdate("example-host", "127.0.0.1", "user", checkIn));

            access.SetServerInfo(typeof(Program).Assembly.Location, "EXAMPLE-COMPUTER-ID");
            Console.WriteLine("SetServerInfo: done");
            access.Close();
            Console.WriteLine("Close: done");
        }
    }
}
