namespace VcLicenseManager.ViewModel
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Reflection;
	using System.Security;
	using System.Threading.Tasks;
	using System.Windows;
	using TelveVo.Licensor;
	using VcLicenseServerData;

	/// <summary>
	///	Holds the bindable raw data for the server settings.
	///	The UI will bind adaptors to this to allow input.
	/// </summary>
	internal class ServerSettingsViewModel
		: TopLevelViewModel
	{
		#region Fields

		/// <summary>
		/// Helper object which handles email processing.
		/// </summary>
		private ScheduleHelper _scheduleHelper = new ScheduleHelper();

		/// <summary>
		/// Task object used to load the e-mail notification helper asynchronously.
		/// </summary>
		private Task _loadHelperTask = default(Task);

		private LicenseServerViewModel _server;
		private int _portNumber;
		private bool _isGroupAccessControlEnabled;
		private bool _areLicensesGrantedToUngroupedClients;
		private bool _isCommuterLimitActive;
		private int _commuterLimitPercent;
		private bool _areLicensesAutomaticallyRenewedOnline;
		private bool _isTracingEnabled;
		private string _traceFilePath;
		private bool _isUsageLogged;
		private string _usageLogFilePath;
		private string _validationError;

		#endregion

		/// <summary>
		/// Make a new one.
		/// </summary>
		/// <param name="server">The server object which owns this object. </param>
		public ServerSettingsViewModel(LicenseServerViewModel server)
		{
			// The constructor dereferences server.Manager.LicenseData, so the server and its
			// manager must not be null.
			_server = server;
			this.PortNumber = server.Manager.LicenseData.ServerPort;
			this.IsGroupAccessControlEnabled = server.Manager.LicenseData.IsGroupAccessControlEnabled;
			this.AreLicensesGrantedToUngroupedClients = server.Manager.LicenseData.AreLicensesGrantedToUngroupedClients;
			// A negative stored percentage means there is no limit. The flag and the percent are
			// split here and recombined in SaveSettings.
			this.IsCommuterLimitActive = server.Manager.LicenseData.MaximumCommuterLicensePercentage >= 0;
			// The percent is clamped to zero so a stored -1 does not throw in the
			// CommuterLimitPercent setter.
			this.CommuterLimitPercent = Math.Max(server.Manager.LicenseData.MaximumCommuterLicensePercentage, 0);
			this.AreLicensesAutomaticallyRenewedOnline = server.Manager.LicenseData.AutoRenewLicensesOnline;
			this.IsTracingEnabled = (server.Manager.LicenseData.Tracing != TraceLevels.None);
			this.TraceFilePath = server.Manager.LicenseData.TraceFilePath;
			this.UsageLogFilePath = server.Manager.LicenseData.UsageLogPath;
			// IsUsageLogged is assigned after UsageLogFilePath so a stored path is in place and
			// the setter does not replace it with the default path.
			this.IsUsageLogged = server.Manager.LicenseData.IsUsageLogged;

			// Loading the helper can be slow, so it runs on a worker thread. Notification
			// properties read unloaded helper values until OnHelperLoaded raises their change
			// events.
			_loadHelperTask = new Task(LoadHelper);
			_loadHelperTask.Start();
		}

		/// <summary>
		/// Gets the version of the server.
		/// </summary>
		public string ServerVersion
		{
			get
			{
				return _server.Manager.LocalServerVersion;
			}
		}

		/// <summary>
		/// Gets the version of the manager.
		/// </summary>
		public string ManagerVersion
		{
			get
			{
				return Assembly.GetExecutingAssembly().GetName().Version.ToString();
			}
		}

		/// <summary>
		/// Gets the host name of the local computer.
		/// </summary>
		public string HostName
		{
			get
			{
				return Environment.MachineName;
			}
		}

		/// <summary>
		/// Gets or sets the local port number.
		/// An exception is thrown if the port number is invalid.
		/// </summary>
		public int PortNumber
		{
			get
			{
				return _portNumber;
			}
			set
			{
				if (_portNumber != value)
				{
					// Port zero is accepted, and the range check runs only when the value actually
					// changes.
					if (value < 0 || value > 65535)
					{
						throw new ArgumentOutOfRangeException();
					}

					_portNumber = value;
					OnPropertyChanged("PortNumber");
				}
			}
		}

		/// <summary>
		/// Gets/sets the user login name used for notifications.
		/// </summary> 
		public string Login
		{
			get
			{
				return _scheduleHelper.UserName;
			}
			set
			{
				if (_scheduleHelper.UserName != value)
				{
					_scheduleHelper.UserName = value;
					OnPropertyChanged("Login");
				}
			}
		}

		/// <summary>
		/// Gets/sets the user password used for notifications.
		/// </summary>
		public string Password
		{
			get
			{
				return _scheduleHelper.UserPassword;
			}
			set
			{
				if (_scheduleHelper.UserPassword != value)
				{
					_scheduleHelper.UserPassword = value;
					OnPropertyChanged("Password");
				}
			}
		}

		/// <summary>
		/// Gets or sets a flag that determines if the group access control feature is enabled.
		/// </summary>
		public bool IsGroupAccessControlEnabled
		{
			get
			{
				return _isGroupAccessControlEnabled;
			}
			set
			{
				if (_isGroupAccessControlEnabled != value)
				{
					_isGroupAccessControlEnabled = value;
					OnPropertyChanged("IsGroupAccessControlEnabled");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that indicates whether ungrouped clients have access to the default
		/// group's features.
		/// </summary>
		public bool AreLicensesGrantedToUngroupedClients
		{
			get
			{
				return _areLicensesGrantedToUngroupedClients;
			}
			set
			{
				if (_areLicensesGrantedToUngroupedClients != value)
				{
					_areLicensesGrantedToUngroupedClients = value;
					OnPropertyChanged("AreLicensesGrantedToUngroupedClients");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value that determines if the commuter license limit is active.
		/// </summary>
		public bool IsCommuterLimitActive
		{
			get
			{
				return _isCommuterLimitActive;
			}
			set
			{
				if (_isCommuterLimitActive != value)
				{
					_isCommuterLimitActive = value;
					OnPropertyChanged("IsCommuterLimitActive");
				}
			}
		}

		/// <summary>
		/// Gets or sets the percent of licenses from any source that can be used as commuters.
		/// An exception is thrown if an invalid percent is given.
		/// </summary>
		public int CommuterLimitPercent
		{
			get
			{
				return _commuterLimitPercent;
			}
			set
			{
				if (_commuterLimitPercent != value)
				{
					// Values outside 0 to 100 throw, but only when the value differs from the
					// current one.
					if (value < 0 || value > 100)
					{
						throw new ArgumentOutOfRangeException();
					}
					_commuterLimitPercent = value;
					OnPropertyChanged("CommuterLimitPercent");
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating if the license server should
		/// renew license files downloaded from this computer.
		/// </summary>
		public bool AreLicensesAutomaticallyRenewedOnline
		{
			get
			{
				return _areLicensesAutomaticallyRenewedOnline;
			}
			set
			{
				if (_areLicensesAutomaticallyRenewedOnline != value)
				{
					_areLicensesAutomaticallyRenewedOnline = value;
					OnPropertyChanged("AreLicensesAutomaticallyRenewedOnline");
				}
			}
		}

		/// <summary>
		/// True if the notification system is loaded.
		/// </summary>
		public bool IsNotificationSystemInitialized
		{
			get
			{
				return _scheduleHelper.IsLoaded;
			}
		}

		/// <summary>
		/// Gets/sets whether email notifications are enabled.
		/// </summary>
		public bool? AreEmailNotificationsEnabled
		{
			get
			{
				// Reports false until the helper has loaded, whatever the helper holds. It never
				// returns null.
				return IsNotificationSystemInitialized && _scheduleHelper.AreNotificationsEnabled;
			}
			set
			{
				// A null value from a three-state check box is treated as false.
				bool areNotificationsEnabled = value.GetValueOrDefault();
				if (_scheduleHelper.AreNotificationsEnabled != areNotificationsEnabled)
				{
					_scheduleHelper.AreNotificationsEnabled = areNotificationsEnabled;
					OnPropertyChanged("AreEmailNotificationsEnabled");
					// IsSmtpPortInputEditable depends on the enabled state, so it is raised
					// together with it.
					OnPropertyChanged("IsSmtpPortInputEditable");
				}
			}
		}

		/// <summary>
		/// Gets/sets the selection index for the notification completion value.
		/// </summary>
		public int NotificationSelectionIndex
		{
			get
			{
				// The index must match the NotificationLevel enum order; the cast does not check
				// the range.
				return (int)_scheduleHelper.Level;
			}
			set
			{
				if (value != (int)_scheduleHelper.Level)
				{
					_scheduleHelper.Level = (ScheduleHelper.NotificationLevel)value;
					OnPropertyChanged("NotificationSelectionIndex");
				}
			}
		}

		/// <summary>
		/// Gets/sets the sender address used in notifications.
		/// </summary>
		public string SenderAddress
		{
			get
			{
				return _scheduleHelper.SenderAddress;
			}
			set
			{
				if (value != _scheduleHelper.SenderAddress)
				{
					_scheduleHelper.SenderAddress = value;
					OnPropertyChanged("SenderAddress");
				}
			}
		}

		/// <summary>
		/// Gets/sets the recipient address used in notifications.
		/// </summary>
		public string RecipientAddress
		{
			get
			{
				return _scheduleHelper.RecipientAddress;
			}
			set
			{
				if (value != _scheduleHelper.RecipientAddress)
				{
					_scheduleHelper.RecipientAddress = value;
					OnPropertyChanged("RecipientAddress");
				}
			}
		}

		/// <summary>
		/// Gets/sets the SMTP server host name.
		/// </summary>
		public string SmtpServer
		{
			get
			{
				return _scheduleHelper.SmtpHostName;
			}
			set
			{
				if (_scheduleHelper.SmtpHostName != value)
				{
					_scheduleHelper.SmtpHostName = value;
					OnPropertyChanged("SmtpServer");
				}
			}
		}

		/// <summary>
		/// Gets/sets the SMTP server port number.
		/// </summary>
		public int SmtpPort
		{
			get
			{
				return _scheduleHelper.SmtpPortNumber;
			}
			set
			{
				if (_scheduleHelper.SmtpPortNumber != value)
				{
					_scheduleHelper.SmtpPortNumber = value;
					OnPropertyChanged("SmtpPort");
				}
			}
		}

		/// <summary>
		/// Gets/sets whether or not the SMTP server uses SSL.
		/// </summary>
		public bool? IsSslUsed
		{
			get
			{
				return _scheduleHelper.IsSslUsed;
			}
			set
			{
				bool sslState = value.GetValueOrDefault();
				if (_scheduleHelper.IsSslUsed != sslState)
				{
					_scheduleHelper.IsSslUsed = sslState;
					OnPropertyChanged("IsSslUsed");
				}
			}
		}

		/// <summary>
		/// Gets a value indicating if the task scheduler version supports a custom SMTP port.
		/// </summary>
		public bool IsCustomSmtpPortSupported
		{
			get
			{
				// Before the helper loads this reports true, so the port input is not disabled
				// while loading.
				return !_scheduleHelper.IsLoaded || _scheduleHelper.IsCustomSmtpPortSupported;
			}
		}

		/// <summary>
		///	Gets a value indicating if the SMTP Port input should be editable.
		/// </summary>
		public bool IsSmtpPortInputEditable
		{
			get
			{
				return _scheduleHelper.AreNotificationsEnabled && _scheduleHelper.IsCustomSmtpPortSupported;
			}
		}

		/// <summary>
		/// Gets or sets the flag which enables or disables tracing.
		/// </summary>
		public bool IsTracingEnabled
		{
			get
			{
				return _isTracingEnabled;
			}
			set
			{
				if (_isTracingEnabled != value)
				{
					_isTracingEnabled = value;
					OnPropertyChanged("IsTracingEnabled");
				}
			}
		}

		/// <summary>
		/// Gets/sets the trace file path.
		/// </summary>
		public string TraceFilePath
		{
			get
			{
				return _traceFilePath;
			}
			set
			{
				if (_traceFilePath != value)
				{
					_traceFilePath = value;
					OnPropertyChanged("TraceFilePath");
				}
			}
		}

		public bool IsUsageLogged
		{
			get
			{
				return _isUsageLogged;
			}
			set
			{
				if (_isUsageLogged != value)
				{
					_isUsageLogged = value;
					if (_isUsageLogged && String.IsNullOrWhiteSpace(_usageLogFilePath))
					{
						// Turning logging on with no path fills in a default path in the manager's
						// usage-log folder. Turning it off keeps the path.
						this.UsageLogFilePath = Path.Combine(_server.Manager.UsageLogFileFolderPath, "usage_log.txt");
					}
					OnPropertyChanged("IsUsageLogged");
				}
			}
		}

		public string UsageLogFilePath
		{
			get
			{
				return _usageLogFilePath;
			}
			set
			{
				if (_usageLogFilePath != value)
				{
					_usageLogFilePath = value;
					OnPropertyChanged("UsageLogFilePath");
				}
			}
		}

		/// <summary>
		/// Gets or sets the validation error for the settings.
		/// </summary>
		public string ValidationError
		{
			get
			{
				return _validationError;
			}
			set
			{
				if (_validationError != value)
				{
					_validationError = value;
					OnPropertyChanged("ValidationError");
				}
			}
		}

		/// <summary>
		/// Save the current settings to the license server.
		/// </summary>
		public async Task SaveSettings()
		{
			// Only the helper's notification settings are checked here. The server fields are
			// range-checked in their setters.
			if (Validate())
			{
				bool isServerRestartNeeded = false;

				if (_server.Manager.LicenseData.ServerPort != this.PortNumber)
				{
					_server.Manager.LicenseData.ServerPort = this.PortNumber;
					isServerRestartNeeded = true;
				}
				if (_server.Manager.LicenseData.IsGroupAccessControlEnabled != this.IsGroupAccessControlEnabled)
				{
					_server.Manager.LicenseData.IsGroupAccessControlEnabled = this.IsGroupAccessControlEnabled;
					isServerRestartNeeded = true;
				}
				if (_server.Manager.LicenseData.AreLicensesGrantedToUngroupedClients != this.AreLicensesGrantedToUngroupedClients)
				{
					_server.Manager.LicenseData.AreLicensesGrantedToUngroupedClients = this.AreLicensesGrantedToUngroupedClients;
					isServerRestartNeeded = true;
				}
				// -1 stores "no limit", matching how the constructor reads it back.
				int newCommuterLimit = this.IsCommuterLimitActive ? this.CommuterLimitPercent : -1;
				if (newCommuterLimit != _server.Manager.LicenseData.MaximumCommuterLicensePercentage)
				{
					_server.Manager.LicenseData.MaximumCommuterLicensePercentage = newCommuterLimit;
					isServerRestartNeeded = true;
				}
				if (_server.Manager.LicenseData.AutoRenewLicensesOnline != this.AreLicensesAutomaticallyRenewedOnline)
				{
					_server.Manager.LicenseData.AutoRenewLicensesOnline = this.AreLicensesAutomaticallyRenewedOnline;
					isServerRestartNeeded = true;
				}
				var oldTracing = _server.Manager.LicenseData.Tracing;
				// Enabling tracing always writes this fixed set of levels, so any other level
				// stored on the server is replaced on save.
				TraceLevels newTracing = _isTracingEnabled ? TraceLevels.Error | TraceLevels.Information | TraceLevels.ActivityProgress : TraceLevels.None;
				if (oldTracing != newTracing)
				{
					_server.Manager.LicenseData.Tracing = newTracing;
					isServerRestartNeeded = true;
				}
				if (_server.Manager.LicenseData.TraceFilePath != _traceFilePath)
				{
					_server.Manager.LicenseData.TraceFilePath = _traceFilePath;
					// A changed trace path forces a restart only when tracing is on; otherwise it
					// is just stored.
					if (newTracing != TraceLevels.None)
					{
						isServerRestartNeeded = true;
					}
				}
				if (_server.Manager.LicenseData.IsUsageLogged != _isUsageLogged)
				{
					_server.Manager.LicenseData.IsUsageLogged = _isUsageLogged;
					isServerRestartNeeded = true;
				}
				if (_server.Manager.LicenseData.UsageLogPath != _usageLogFilePath)
				{
					_server.Manager.LicenseData.UsageLogPath = _usageLogFilePath;
					// Likewise, a changed log path restarts the server only while usage logging is
					// on.
					if (_isUsageLogged)
					{
						isServerRestartNeeded = true;
					}
				}

				_server.OperationStatus = "Saving settings...";

				// As an operation, which clears the progress when it ends and reports a failed restart.
				await _server.TryAsync(() => FinishSave(isServerRestartNeeded));
			}
		}

		/// <summary>
		/// Finish saving settings by other methods.
		/// </summary>
		/// <param name="isServerRestartNeeded"> True if the server should be restarted so the new settings become active. </param>
		private async Task FinishSave(bool isServerRestartNeeded)
		{
			//	Save email/ notification settings
			try
			{
				// The notification settings are saved only once the helper has loaded them; the
				// server settings below are saved whether this succeeds or fails.
				await _loadHelperTask;
				_scheduleHelper.Save();
				if (!isServerRestartNeeded)
				{
					// When a restart follows, the idle status is left for the restart path to set.
					_server.IdleStatus = "Settings saved.";
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogError(ex);
				this.OnMessageBoxRequested(ex.Message, "Error setting email notification", MessageBoxButton.OK, MessageBoxImage.Error);
			}

			//	Save server settings
			if (isServerRestartNeeded)
			{
				_server.OperationStatus = "Restarting license server...";

				await _server.Manager.SaveServerSettings();
				_server.IdleStatus = "Settings saved.";
			}
		}

		/// <summary>
		/// Asks the server to send a test message.
		/// </summary>
		public void SendTestMessage()
		{
			if (Validate())
			{
				try
				{
					_scheduleHelper.SendTestMessage();
					// The message means the send call returned, not that the mail was delivered.
					string msg = String.Format("A test email has been sent to {0}. Please allow a few minutes for delivery.", this.RecipientAddress);
					this.OnMessageBoxRequested(msg, "Sending test email", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				catch (Exception ex)
				{
					LogHelper.LogError(ex);
					this.OnMessageBoxRequested(ex.Message, "Error sending test email", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Reload license data from local store.
		/// </summary>
		public async Task ReloadLicenses()
		{
			try
			{
				string errorMsg = await LogHelper.LogAsyncOperation(
					5474,
					"License data reloaded from local store.",
					"Unable to reload license data.",
					async () => await _server.Manager.ReloadLicenses());

				// An empty string from LogAsyncOperation means success; any other text is shown as
				// the error.
				if (errorMsg == "")
				{
					this.OnMessageBoxRequested("License data has been reloaded from local store.", "License data reloaded", MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					this.OnMessageBoxRequested(errorMsg, "Error reloading license data", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
			catch (Exception ex)
			{
				LogHelper.LogError(ex);
				this.OnMessageBoxRequested(ex.Message, "Error reloading license data", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Gets a value indicating if reloading license data is possible.
		/// </summary>
		public bool CanReloadLicenses
		{
			get
			{
				return _server.Manager.CanReloadLicenses;
			}
		}

		/// <summary>
		/// Validate the proposed settings.
		/// </summary>
		/// <returns>True if no errors were found.</returns>
		private bool Validate()
		{
			try
			{
				_scheduleHelper.Validate();
				// Clears any earlier error message once validation passes.
				this.ValidationError = "";

				return true;
			}
			catch (Exception ex)
			{
				this.ValidationError = ex.Message;

				return false;
			}
		}

		/// <summary>
		/// Load the schedule helper object, and raise property changed events when it is done.
		/// </summary>
		private void LoadHelper()
		{
			_scheduleHelper.Load();
			// Property change events are raised on the UI thread through the server's dispatcher.
			// If Load throws, this is skipped and the task holds the exception.
			_server.Dispatcher.Invoke(OnHelperLoaded);
		}

		/// <summary>
		/// Raises the property changed events of the notification settings once the helper has loaded.
		/// </summary>
		private void OnHelperLoaded()
		{
			OnPropertyChanged("IsNotificationSystemInitialized");
			OnPropertyChanged("Login");
			OnPropertyChanged("Password");
			OnPropertyChanged("AreEmailNotificationsEnabled");
			OnPropertyChanged("NotificationSelectionIndex");
			OnPropertyChanged("SenderAddress");
			OnPropertyChanged("RecipientAddress");
			OnPropertyChanged("SmtpServer");
			OnPropertyChanged("SmtpPort");
			OnPropertyChanged("IsSslUsed");
			OnPropertyChanged("IsCustomSmtpPortSupported");
			OnPropertyChanged("IsSmtpPortInputEditable");
		}
	}
}
