using System;

namespace TelveVo.Licensor
{
	internal struct PendingRegistration
	{
		public RegisterAction Action;
		public string FeatureName;
		public string FeatureVersion;
		public ILicenseClient Client;

		public PendingRegistration(RegisterAction action, string featureName, string featureVersion, ILicenseClient client)
		{
			Action = action;
			FeatureName = featureName;
			FeatureVersion = featureVersion;
			Client = client;
		}
	}

	/// <summary>
	/// Holds the license weakly so this entry does not keep a License alive; a caller must expect
	/// TryGetTarget to fail once the license is collected.
	/// </summary>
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
