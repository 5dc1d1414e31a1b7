using System.Collections.Generic;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// The handles of the licenses this licensor holds, with where each came from; the renewal
	/// service renews them all.
	/// </summary>
	[Export(typeof(IHandleStore))]
	internal class HandleStore : IHandleStore
	{
		private readonly List<HandleEntry> _localHandles = new List<HandleEntry>();

		public virtual void AddHandle(uint handle, string featureName, string featureVersion, LicenseLocations source)
		{
			lock (_localHandles)
			{
				_localHandles.Add(new HandleEntry { Handle = handle, FeatureName = featureName, FeatureVersion = featureVersion, Source = source });
			}
		}

		public virtual void RemoveHandle(uint handle)
		{
			lock (_localHandles)
			{
				_localHandles.RemoveAll(entry => entry.Handle == handle);
			}
		}

		/// <summary>
		/// A copy, so the caller may enumerate it while handles come and go.
		/// </summary>
		public virtual IEnumerable<HandleEntry> Handles
		{
			get
			{
				lock (_localHandles)
				{
					return _localHandles.ToArray();
				}
			}
		}

		/// <summary>
		/// Returns the first entry, or null when no handles are held.
		/// </summary>
		public virtual HandleEntry? SomeLicenseHandle
		{
			get
			{
				lock (_localHandles)
				{
					HandleEntry? someLicenseHandle = null;
					if (_localHandles.Count > 0)
					{
						someLicenseHandle = _localHandles[0];
					}
					return someLicenseHandle;
				}
			}
		}
	}
}
