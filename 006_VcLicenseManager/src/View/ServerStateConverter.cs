/*
 * Turns a bound ServerState into either a status word or a pack URI for a status image, chosen by
 * the converter parameter. Conversion runs one way only.
 */
using System;
using System.Reflection;
using System.Windows.Data;
using VcLicenseServerModule;

namespace VcLicenseManager.View
{
    class ServerStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The bound value must be a ServerState, since it is cast directly.
            ServerState state = (ServerState)value;
            // The images are resources of this assembly.
            string uriName = Assembly.GetExecutingAssembly().GetName().Name;
            string resourceName, image;

            switch (state)
            {
                case ServerState.Running:
                    image = "Server_running_48.png";
                    resourceName = "Running";
                    break;
                // Both failure states share the error image and the word "Error".
                case ServerState.ModulesFailed:
                case ServerState.HostFailed:
                    image = "Server_error_48.png";
                    resourceName = "Error";
                    break;
                case ServerState.Updating:
                    image = "Server_update_48.png";
                    resourceName = "Updating";
                    break;
                // Any state not listed above, including ones added later to the enum, shows as
                // "Stopped".
                default:
                    image = "Server_stopped_48.png";
                    resourceName = "Stopped";
                    break;
            }

            // The parameter is compared through ToString, so only the text "image" selects the URI
            // and any other parameter returns the word.
            if (parameter.ToString() == "image")
            {
                // A pack URI into this assembly, e.g. Running gives
                // "pack://application:,,,/VcLicenseManager;component/Resources/Server_running_48.png".
                return $"pack://application:,,,/{uriName};component/Resources/{image}";
            }

            return resourceName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Throws whenever called, so bindings that use this converter must not write back.
            throw new NotSupportedException();
        }
    }
}
