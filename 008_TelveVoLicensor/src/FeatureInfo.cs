using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
	/// <summary>
	/// Seat counts of one feature version, summed over the records the stores report for it.
	/// </summary>
	internal class FeatureInfo : IFeatureInfoImpl
	{
		private string _name;
		private string _version;
		private int _totalLicenseCount;
		private int _issuedLicenseCount;
		private int _borrowedLicenseCount;
		private int _borrowableLicensesAvailableCount;

		/// <summary>
		/// Sets the starting counts, and AddCounts then adds each further record's counts. For
		/// example, Initialize with a total of 5, then AddCounts(3, 1, 0, 2), gives a
		/// TotalLicenseCount of 8.
		/// </summary>
		public virtual void Initialize(string featureName, string featureVersion, int totalLicenseCount, int issuedLicenseCount,
			int borrowedLicenseCount, int borrowableLicensesAvailableCount)
		{
			_name = featureName;
			_version = featureVersion;
			_totalLicenseCount = totalLicenseCount;
			_issuedLicenseCount = issuedLicenseCount;
			_borrowedLicenseCount = borrowedLicenseCount;
			_borrowableLicensesAvailableCount = borrowableLicensesAvailableCount;
		}

		public virtual void AddCounts(int total, int issued, int borrowed, int borrowableAvailable)
		{
			// Each count is a plain sum with no range check, so a negative argument lowers it.
			_totalLicenseCount += total;
			_issuedLicenseCount += issued;
			_borrowedLicenseCount += borrowed;
			_borrowableLicensesAvailableCount += borrowableAvailable;
		}

		public virtual string Name => _name;

		public virtual string Version => _version;

		public virtual int TotalLicenseCount => _totalLicenseCount;

		public virtual int IssuedLicenseCount => _issuedLicenseCount;

		public virtual int BorrowedLicenseCount => _borrowedLicenseCount;

		public virtual int BorrowableLicensesAvailableCount => _borrowableLicensesAvailableCount;
	}
}

namespace TelveVo.Licensor.Internal
{
	[Export(typeof(IFactory<IFeatureInfoImpl>))]
	internal class FeatureInfoFactory : IFactory<IFeatureInfoImpl>
	{
		public virtual IFeatureInfoImpl CreateInstance() => new FeatureInfo();
	}
}
