using System;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Reflection;

namespace Security.Tests.Licensor
{
    /// <summary>
    /// Composes the licensor as the hosts do: the file named by pointer size, loaded from the
    /// output folder into an AssemblyCatalog.
    /// </summary>
    internal static class LicensorHost
    {
        public static CompositionContainer Compose()
        {
            return new CompositionContainer(Catalog());
        }

        public static AssemblyCatalog Catalog()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, IntPtr.Size == 4 ? "VcLicensor32.dll" : "VcLicensor64.dll");
            return new AssemblyCatalog(Assembly.LoadFile(file));
        }
    }
}
