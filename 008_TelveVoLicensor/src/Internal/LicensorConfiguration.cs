using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// The session life cycle. Initialize starts the native module, the renewal service and, for a
	/// client, the internal store from the saved configuration; a server manager works with the
	/// license server on this machine at the port it was given. Terminate saves a changed
	/// configuration and stops what Initialize started. Sessions are counted, so only the last
	/// Terminate stops them.
	/// </summary>
	/// <remarks>
	/// The configuration is kept per user; WriteDefaultSettings writes the same for every user of
	/// the machine, which is read when a user has none of his own.
	/// </remarks>
	[Export(typeof(ILicensorConfiguration))]
	internal class LicensorConfiguration : ILicensorConfiguration
	{
		private const string SettingsFileName = "LicensorSettings.xml";
		private const string DefaultSettingsFileName = "LicensorSharedSettings.xml";

		private readonly ILicenseContainer _licenseContainer;
		private readonly INativeInitApi _nativeInitApi;
		private readonly IRenewalService _renewalService;
		private readonly IServerConnectionManager _serverConnectionManager;
		private readonly IStorageService _storageService;
		private readonly ITraceConfiguration _traceConfiguration;
		private readonly ITracing _tracing;
		private readonly object _lock = new object();
		private int _shareCount;

		[ImportingConstructor]
		public LicensorConfiguration([Import] ILicenseContainer licenseContainer, [Import] INativeInitApi nativeInitApi,
		                             [Import] IRenewalService renewalService, [Import] IServerConnectionManager serverConnectionManager,
		                             [Import] IStorageService storageService, [Import] ITraceConfiguration traceConfiguration,
		                             [Import] ITracing tracing)
		{
			_licenseContainer = licenseContainer;
			_nativeInitApi = nativeInitApi;
			_renewalService = renewalService;
			_serverConnectionManager = serverConnectionManager;
			_storageService = storageService;
			_traceConfiguration = traceConfiguration;
			_tracing = tracing;
		}

		public virtual event EventHandler IsInitializedChanged;

		public virtual event EventHandler ConfigurationChanged;

		public virtual void Initialize(DateTime now, bool localMode, ILicensorSessionSettings settings)
		{
			lock (_lock)
			{
				if (_shareCount > 0)
				{
					_shareCount++;
					return;
				}
				if (settings != null)
				{
					ServerSettings serverSettings = _serverConnectionManager.Settings;
					serverSettings.ServerConnectionTimeout = (int)settings.NetworkServerTimeoutInterval.TotalSeconds;
					_serverConnectionManager.Settings = serverSettings;
				}
				if (settings is LicensorSessionSettings sessionSettings)
				{
					_tracing.SetTraceFilePath(_traceConfiguration.SetTraceFilePath(sessionSettings.TraceFilePath, false).FilePath);
					_tracing.SetTraceLevel(_traceConfiguration.SetTraceLevel(sessionSettings.TraceLevel, false).Level);
				}
				_nativeInitApi.InitializeModule();
				_serverConnectionManager.UseLocalStore = localMode;
				if (localMode)
				{
					ReadConfiguration(now);
				}
				else
				{
					_serverConnectionManager.SetLicenseServer(true, Environment.MachineName, _serverConnectionManager.Settings.ServerPort);
				}
				_renewalService.Start();
				_shareCount = 1;
			}
			IsInitializedChanged?.Invoke(this, EventArgs.Empty);
		}

		public virtual void Terminate()
		{
			lock (_lock)
			{
				if (_shareCount == 0 || --_shareCount > 0)
				{
					return;
				}
				_renewalService.Stop();
				bool changed = _licenseContainer.GetAndClearChangePending() | _serverConnectionManager.GetAndClearChangePending();
				if (changed && _serverConnectionManager.UseLocalStore)
				{
					WriteConfiguration();
				}
				_licenseContainer.Clear();
				_nativeInitApi.FinalizeModule();
			}
			IsInitializedChanged?.Invoke(this, EventArgs.Empty);
		}

		public virtual bool IsInitialized()
		{
			lock (_lock)
			{
				return _shareCount > 0;
			}
		}

		/// <summary>
		/// Reads the user's configuration, or else the machine's defaults: the license server to
		/// use and the stored license codes, which are loaded into the native module.
		/// </summary>
		public virtual bool ReadConfiguration(DateTime now)
		{
			bool useSharedScope = !_storageService.DoesFileExist(SettingsFileName, false);
			string fileName = useSharedScope ? DefaultSettingsFileName : SettingsFileName;
			LicensorSettings settings = null;
			if (_storageService.DoesFileExist(fileName, useSharedScope))
			{
				_storageService.AccessSettings(fileName, useSharedScope, FileMode.Open, FileAccess.Read,
					(stream, arg) => settings = (LicensorSettings)new XmlSerializer(typeof(LicensorSettings)).Deserialize(stream), null);
			}
			if (settings == null)
			{
				return false;
			}
			_serverConnectionManager.SetLicenseServer(settings.UseLicenseServer, settings.LicenseServerName, settings.LicenseServerPort);
			_serverConnectionManager.GetAndClearChangePending();
			_licenseContainer.UpdateLicensesFromPersistence(now, settings.InstalledLicenses ?? new string[0]);
			_licenseContainer.AddStoreLicensesToSentinel();
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

        /// <summary>
        /// Writes the server settings and the installed licenses as XML. An IOException on write is
        /// ignored, so a failed save leaves the earlier file in place.
        /// </summary>
        private bool WriteSettings(string fileName, bool useSharedScope)
		{
			// Serializer to write configuration.
			XmlSerializer serializer = new XmlSerializer(typeof(LicensorSettings));
			LicensorSettings settings = new LicensorSettings();

			// Prepare settings
			ServerSettings serverSettings = _serverConnectionManager.Settings;
			settings.UseLicenseServer = serverSettings.IsServerUsed;
			settings.LicenseServerName = serverSettings.ServerHost;
			settings.LicenseServerPort = serverSettings.ServerPort;
			settings.InstalledLicenses = _licenseContainer.PersistLicenses().ToArray();

			// Store settings in the default persistence location
			try
			{
				_storageService.AccessSettings(fileName, useSharedScope, FileMode.Create, FileAccess.Write, (stream, arg) => serializer.Serialize(stream, arg), settings);
			}
			catch (IOException)
			{
				// Not worried about this exception here...
				return false;
			}
			ConfigurationChanged?.Invoke(this, EventArgs.Empty);
			return true;
		}

		public virtual bool WriteConfiguration()
		{
			return WriteSettings(SettingsFileName, false);
		}

        public virtual void WriteDefaultSettings()
		{
			WriteSettings(DefaultSettingsFileName, true);
		}
	}
}
