using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Licenses the server could not serve again in the background; the renewal service takes them
	/// all, retries them and puts back those that fail again.
	/// </summary>
	[Export(typeof(IPendingReacquireQueue))]
	internal class PendingReacquireQueue : IPendingReacquireQueue
	{
		private readonly List<PendingReacquireLicense> _licenses = new List<PendingReacquireLicense>();

		public virtual void AddPendingReacquireLicense(ILicenseImpl license, string featureName, string featureVersion)
		{
			lock (_licenses)
			{
				_licenses.Add(new PendingReacquireLicense { License = license, FeatureName = featureName, FeatureVersion = featureVersion });
			}
		}

		public virtual IEnumerable<PendingReacquireLicense> RemovePendingReacquireLicenses()
		{
			lock (_licenses)
			{
				var licenses = _licenses.ToArray();
				_licenses.Clear();
				return licenses;
			}
		}

		public virtual void AddPendingReacquireLicenses(IEnumerable<PendingReacquireLicense> licenses)
		{
			lock (_licenses)
			{
				_licenses.AddRange(licenses);
			}
		}
	}
}
