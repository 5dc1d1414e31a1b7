/*
 * License info filled from two native structs passed by reference, with calls to return, borrow
 * for a number of days, issue a remote borrow and clean up expired borrows.
 */
using System;

namespace TelveVo.Licensor.Internal.API
{
	internal interface ILicenseInfoImpl : ILicenseInfo
	{
		void Initialize(ref NativeLicenseInfo info, ref NativeFeatureSummaryInfo finfo);
		void Return();
		void Borrow(int borrowTimeDays);
		String IssueRemoteBorrowedLicense(String targetComputerLockCode, int borrowTimeDays);
		void CleanExpiredBorrowedLicense();
	}
}
