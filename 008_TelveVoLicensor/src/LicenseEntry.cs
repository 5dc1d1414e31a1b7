using System;

namespace TelveVo.Licensor
{
	partial struct LicenseEntry : IComparable
	{
		/// <summary>
		/// Kept beside DecodedString so both the encoded and decoded forms are held.
		/// </summary>
		public string LicenseString; // Encoded license string
		public string DecodedString; // Decoded version of the license string
		public string HashCode;
		/// <summary>
		/// A nullable value, so absence stays distinct from any real date.
		/// </summary>
		public DateTime? ExpirationDate; // Null if not exist in the license
		public Boolean IsExclusive;
	};

	public enum InitializationMode
	{
		Client,
		ServerManager
	}
}
