using System;

namespace TelveVo.Licensor
{
	/// <summary>
	/// Represents one license handle managed by the LicensorServer.exe
	/// </summary>
	struct HandleEntry
	{
		/// <summary>
		/// Licensor license system handle
		/// </summary>
		public UInt32 Handle;

		/// <summary>
		/// Feature name that this handle is targeted to
		/// </summary>
		public string FeatureName;
		/// <summary>
		/// Feature version that this handle is targeted to
		/// </summary>
		public string FeatureVersion;
		/// <summary>
		/// Where this license was loaded from
		/// </summary>
		public LicenseLocations Source;
	}
}
