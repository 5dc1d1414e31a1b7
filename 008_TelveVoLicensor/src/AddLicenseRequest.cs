/*
 * Holds a license string to be added and a LicenseWasAdded flag that starts false.
 */
using System.Runtime.InteropServices;

namespace TelveVo.Licensor
{
    internal class AddLicenseRequest : Request
    {
        private string _licenseString;
        private bool _licenseWasAdded;

        public AddLicenseRequest(string licenseString)
        {
            // The constructed flag makes the finally block dispose the base Request if an
            // assignment throws, before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                this._licenseString = licenseString;
                this._licenseWasAdded = false;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    base.Dispose(true);
            }
        }

        public bool LicenseWasAdded
        {
            [return: MarshalAs(UnmanagedType.U1)] get
            {
                return this._licenseWasAdded;
            }
        }
    }
}
