using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// An entry for a license store.
	/// </summary>
	internal interface ILicenseContainer
	{
		/// <summary>
		/// Adds a license to the store.  The license string is checked
		/// first.
		/// </summary>
		/// <param name="now">The time that will be used to check
		/// license expiry.</param>
		/// <param name="license">The license string to add.</param>
		/// <returns>True if the license was deemed OK and was added to
		/// the store.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool AddLicenseToStore(DateTime now, string license);

		/// <summary>
		/// Removes the license hash and feature entries from the map.
		/// </summary>
		/// <param name="license">The license string.</param>
		/// <returns>True if the license was actually present.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool RemoveLicenseFromStore(string license);

		/// <summary>
		/// Updates the licenses that are present in the general
		/// store using the licenses in the local file store.  Only licenses which
		/// are deemed OK at the given time are used.
		/// </summary>
		/// <param name="licenses">All licenses to be updated.</param>
		/// <param name="now">The time to use when checking the licenses.</param>
		/// <returns>True if the current licenses were changed.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		bool UpdateLicensesFromPersistence(DateTime now, IEnumerable<string> licenses);

		/// <summary>
		/// Adds the licenses in this store to the Sentinel layer.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool AddStoreLicensesToSentinel();

		/// <summary>
		/// Lookup and removal both key on a hash code plus one FeatureEntry.
		/// </summary>
		string FindLicenseCode(string hashCode, FeatureEntry featureVersion);
		/// <summary>
		/// Every bool on this interface crosses interop as a single byte.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool RemoveLicenseCode(string hashCode, FeatureEntry featureVersion);
		int GetLicenseCount();
        /// <summary>
        /// Returns every license code held for the given FeatureEntry.
        /// </summary>
        IList<String> GetLicenseCodesForFeature(FeatureEntry featureVersion);
		void Clear();
        /// <summary>
        /// Returns strings, the same element type that UpdateLicensesFromPersistence accepts.
        /// </summary>
        IEnumerable<string> PersistLicenses();

		/// <summary>
		/// The hash depends on both dates of the borrow period as well as the feature name and
		/// version.
		/// </summary>
		string MakeBorrowedLicenseHash(DateTime startDate, DateTime endDate, string featureName, string featureVersion);

		/// <summary>
		/// Reads and resets the pending flag in one call.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool GetAndClearChangePending();
	}
}
