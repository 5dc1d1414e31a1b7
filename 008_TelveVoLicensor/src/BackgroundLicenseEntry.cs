/*
 * Records a feature name and version together with a weak reference to a License, so keeping the
 * entry does not keep that License from being collected.
 */
using System;

namespace TelveVo.Licensor
{
	internal class BackgroundLicenseEntry
	{
		private WeakReference<License> _target;
		private string _featureName;
		private string _featureVersion;

		public BackgroundLicenseEntry(License target, string featureName, string featureVersion)
		{
			_target = new WeakReference<License>(target);
			_featureName = featureName;
			_featureVersion = featureVersion;
		}

		public WeakReference<License> Target => _target;

		public string FeatureName => _featureName;

		public string FeatureVersion => _featureVersion;
	}
}
