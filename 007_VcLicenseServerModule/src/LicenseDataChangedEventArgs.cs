using System;
using VcLicenseServerData;

namespace VcLicenseServerModule
{
	/// <summary>
	/// Contains information about changed License data
	/// </summary>
    public class LicenseDataChangedEventArgs : EventArgs
    {
		/// <summary>
		/// Keeps the given hash array reference as is, so a later change to the caller's array also
		/// shows up here.
		/// </summary>
		public LicenseDataChangedEventArgs( LicenseData data, byte [] hash )
		{
			Data = data;
            Hash = hash;
		}

		/// <summary>
		/// Gets new License Data
		/// </summary>
		public LicenseData Data { get; private set; }

		/// <summary>
		/// Gets hash of the License Data
		/// </summary>
		public byte[] Hash { get; private set; }
	}
}
