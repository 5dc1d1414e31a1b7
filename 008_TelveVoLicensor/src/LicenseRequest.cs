/*
 * Gives all license requests one static list of background entries, shared by every subclass and
 * instance; the update request exposes its own delinquent-handle list, which callers can add to
 * through the property.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace TelveVo.Licensor
{
	internal abstract class LicenseRequest : Request
	{
		protected static List<BackgroundLicenseEntry> _requestOnUpdateList = new List<BackgroundLicenseEntry>();

		public LicenseRequest()
		{
		}
	}

	internal partial class UpdateLicensesRequest : LicenseRequest
	{
		private readonly List<DelinquentHandle> _delinquentHandles = new List<DelinquentHandle>();
		public UpdateLicensesRequest()
		{
		}

		public IList<DelinquentHandle> DelinquentHandles => _delinquentHandles;
	}
}
