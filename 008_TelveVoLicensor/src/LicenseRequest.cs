using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace TelveVo.Licensor
{
	/// <summary>
	/// Shared base for license requests; both lists are static, so every request instance reads and
	/// writes the same handles and entries.
	/// </summary>
	internal abstract class LicenseRequest : Request
	{
		protected static List<HandleEntry> _localHandles = new List<HandleEntry>();
		protected static List<BackgroundLicenseEntry> _requestOnUpdateList = new List<BackgroundLicenseEntry>();

		public LicenseRequest()
		{
		}

		/// <summary>
		/// Returns the handle of the first local entry, or null when no handles are held.
		/// </summary>
		public static uint? SomeLicenseHandle
		{
			get
			{
				uint? someLicenseHandle = null;
				if (_localHandles.Count > 0)
				{
					HandleEntry handleEntry = _localHandles[0];
					someLicenseHandle = handleEntry.Handle;
				}
				return someLicenseHandle;
			}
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
