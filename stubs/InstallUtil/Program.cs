// Stand-in for the .NET Framework's InstallUtil.exe, which runs an assembly's installers with the
// setup's parameters. Mono's installutil.exe takes no /Name=value parameters (it prints its usage)
// and gives the installers no InstallContext, so an installer that reads Context.Parameters cannot
// run under it. Installers run in turn, Install then Commit; a failure is printed and ends it.
// Usage: InstallUtil.exe [/u] [/Name=value ...] assembly.dll
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

static class Program
{
    static int Main(string[] args)
    {
        // The last argument is the assembly (a path here may begin with '/'); the others are options.
        var options = args.Take(args.Length - 1).Select(a => a.TrimStart('/', '-')).ToArray();
        bool uninstall = options.Any(o => o.Equals("u", StringComparison.OrdinalIgnoreCase) || o.Equals("uninstall", StringComparison.OrdinalIgnoreCase));
        try
        {
            var path = args.LastOrDefault();
            if (path == null || !File.Exists(path))
            {
                throw new FileNotFoundException("No assembly to install was found.", path);
            }
            var installerTypes = Assembly.LoadFrom(path).GetTypes()
                .Where(t => typeof(Installer).IsAssignableFrom(t) && (t.GetCustomAttribute<RunInstallerAttribute>()?.RunInstaller ?? false));
            foreach (var type in installerTypes)
            {
                var installer = (Installer)Activator.CreateInstance(type);
                // Mono's InstallContext(logFile, commandLine) lower-cases the values, so they are set here.
                installer.Context = new InstallContext();
                foreach (var option in options.Select(o => o.Split(new[] { '=' }, 2)))
                {
                    installer.Context.Parameters[option[0]] = option.Length == 2 ? option[1] : "true";
                }
                Console.WriteLine("{0} {1} ...", uninstall ? "Uninstalling" : "Installing", type.FullName);
                var state = new Hashtable();
                if (uninstall)
                {
                    installer.Uninstall(state);
                }
                else
                {
                    installer.Install(state);
                    installer.Commit(state);
                }
            }
            Console.WriteLine("The {0} has completed.", uninstall ? "uninstall" : "install");
            return 0;
        }
        catch (Exception ex)
        {
            Console.WriteLine("The {0} failed: {1}", uninstall ? "uninstall" : "install", ex);
            return 1;
        }
    }
}
