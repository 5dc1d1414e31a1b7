// Stand-in for the online activation services that the server module (007) calls: serves
// LicenseService1.NetworkClientServiceSoap and LicenseService2.IClientService over HTTP on
// 127.0.0.1 with BasicHttpBinding. Usage: mono ActivationService.exe [port] (default 8731).
using System;
using System.ServiceModel;
using System.Threading;

namespace ActivationService
{
    public static class Program
    {
        public const int DefaultPort = 8731;

        /// <summary>
        /// Opens both services under http://127.0.0.1:port/; disposing the result closes them.
        /// </summary>
        public static IDisposable Start(int port, ClientService clientService)
        {
            var soap = new ServiceHost(typeof(NetworkClientService));
            soap.AddServiceEndpoint(typeof(VcLicenseServerModule.LicenseService1.NetworkClientServiceSoap), new BasicHttpBinding(),
                $"http://127.0.0.1:{port}/NetworkClientService.asmx");
            var portal = new ServiceHost(clientService);
            portal.AddServiceEndpoint(typeof(VcLicenseServerModule.LicenseService2.IClientService), new BasicHttpBinding(),
                $"http://127.0.0.1:{port}/ClientService.svc");
            soap.Open();
            portal.Open();
            return new Hosts(soap, portal);
        }

        sealed class Hosts : IDisposable
        {
            readonly ServiceHost[] _hosts;
            public Hosts(params ServiceHost[] hosts) { _hosts = hosts; }
            public void Dispose() { foreach (var host in _hosts) host.Close(); }
        }

        static int Main(string[] args)
        {
            int port = DefaultPort;
            if (args.Length > 0 && !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("Usage: ActivationService.exe [port]");
                return 2;
            }
            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
            using (Start(port, new ClientService()))
            {
                Console.WriteLine($"Activation service stand-in listening on http://127.0.0.1:{port}/ (Ctrl+C stops it).");
                stop.WaitOne();
            }
            return 0;
        }
    }
}
