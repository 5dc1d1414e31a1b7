/*
 * Keeps the license server settings and connection health, and writes the connection values for
 * the chosen license store into the native settings API. A caller picks a store with
 * TryUseInternalLicenseStore or TryUseNetworkLicenseStore, reports the outcome through
 * SetLastNetworkAccessStatus, and reads it back with GetServerStatus. Each change to the settings
 * raises a pending flag, which GetAndClearChangePending reports once and then clears. After
 * construction, all state except UseLocalStore is read and written only under
 * _licenseServerInfoLock.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Threading;
using TelveVo.Licensor.Internal.API;
#nullable enable

namespace TelveVo.Licensor.Internal;

[Export(typeof(IServerConnectionManager))]
internal class ServerConnectionManager : IServerConnectionManager
{
	private INativeSettingsApi _nativeSettingsApi;
	private bool _useLocalStore;
	/// <summary>
	/// Guards the settings, the attempt and error flags, the last error time and the pending flag.
	/// Methods copy what they need under it and call the native API after releasing it.
	/// </summary>
	private object _licenseServerInfoLock;
	/// <summary>
	/// ServerSettings is a value type, since its fields are set on a default instance. The Settings
	/// getter therefore hands out a copy, and edits to that copy take effect only through the
	/// setter.
	/// </summary>
	private ServerSettings _settings;
	private bool _licenseServerConnectionAttempted;
	private bool _licenseServerErrorOccurred;
	/// <summary>
	/// Holds DateTime.MinValue while no failure is recorded; it drives the five-second retry window
	/// in TryUseNetworkLicenseStore.
	/// </summary>
	private DateTime _licenseServerLastErrorTime;
	private bool _isConfigChangePending;

	[ImportingConstructor]
	public ServerConnectionManager(
		[Import] INativeSettingsApi nativeSettingsApi)
	{
		// Defaults: no server in use, no host, port 5093, timeout value 30.
		_licenseServerInfoLock = new object();
		_settings = default;
		_settings.ServerHost = null;
		_settings.ServerPort = 5093;
		_settings.IsServerUsed = false;
		_settings.ServerConnectionTimeout = 30;
		_licenseServerConnectionAttempted = false;
		_licenseServerErrorOccurred = false;
		_licenseServerLastErrorTime = DateTime.MinValue;
		_isConfigChangePending = false;
		_nativeSettingsApi = nativeSettingsApi;
	}

	public virtual bool UseLocalStore
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get => _useLocalStore;
		[param: MarshalAs(UnmanagedType.U1)]
		set => _useLocalStore = value;
	}

	public virtual ServerSettings Settings
	{
		get
		{
			Monitor.Enter(_licenseServerInfoLock);

			ServerSettings result;
			try
			{
				result = _settings;
			}
			finally
			{
				Monitor.Exit(_licenseServerInfoLock);
			}

			return result;
		}

		set
		{
			Monitor.Enter(_licenseServerInfoLock);

			try
			{
				// Only a real difference raises the pending flag. Assigning equal settings leaves
				// an earlier pending flag set rather than clearing it.
				if (_settings.IsServerUsed != value.IsServerUsed ||
					_settings.ServerHost != value.ServerHost ||
					_settings.ServerPort != value.ServerPort ||
					_settings.ServerConnectionTimeout != value.ServerConnectionTimeout)
				{
					_isConfigChangePending = true;
				}

				_settings = value;
			}
			finally
			{
				Monitor.Exit(_licenseServerInfoLock);
			}
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool TryUseInternalLicenseStore()
	{
		// When the local store is off, it returns false without touching the native settings.
		if (!_useLocalStore)
			return false;

		Monitor.Enter(_licenseServerInfoLock);
		int timeoutInterval;
		try
		{
			timeoutInterval = _settings.ServerConnectionTimeout;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}

		_nativeSettingsApi.SetTimeoutInterval(timeoutInterval);
		_nativeSettingsApi.SetContactServer(string.Empty, 0);
		return true;
	}

	/// <remarks>Network servers are polled at most every 5 seconds in case of error.</remarks>
	/// <param name='ignoreErrors'>If true, a connection is attempted again after an error once 5 seconds have passed.</param>
	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool TryUseNetworkLicenseStore([MarshalAs(unmanagedType: UnmanagedType.U1)] bool ignoreErrors)
	{
		bool canUseServer;
		bool errorOccurred;

		ServerSettings settings = default;
		DateTime lastErrorTime = default;

		Monitor.Enter(_licenseServerInfoLock);
		try
		{
			settings = _settings;
			errorOccurred = _licenseServerErrorOccurred;
			lastErrorTime = _licenseServerLastErrorTime;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}

		if (!settings.IsServerUsed)
			return false;

		// Example with ignoreErrors true and a failure at 12:00:00: a call at 12:00:03 gets border
		// 11:59:58, and the error time is not earlier, so it returns false. A call at 12:00:06
		// gets border 12:00:01, so it returns true. Without ignoreErrors, a recorded error blocks
		// use until ResetNetworkStatus, SetLicenseServer or a successful report clears it.
		if (ignoreErrors && errorOccurred)
		{
			DateTime borderTime = DateTime.Now.AddSeconds(-5D);
			canUseServer = lastErrorTime < borderTime;
		}
		else
			canUseServer = !errorOccurred;

		if (!canUseServer)
			return false;

		_nativeSettingsApi.SetContactServer(settings.ServerHost, settings.ServerPort);
		_nativeSettingsApi.SetTimeoutInterval(settings.ServerConnectionTimeout);
		return true;
	}

	public virtual NetworkServerStatus GetServerStatus()
	{
		var resultCode = NetworkServerStatus.Ok;
		Monitor.Enter(_licenseServerInfoLock);
		try
		{
			// Reports Ok only after at least one recorded attempt with no error. A server that is
			// in use but never tried reports Error.
			if (!_settings.IsServerUsed)
				resultCode = NetworkServerStatus.Disabled;
			else if (_licenseServerConnectionAttempted && !_licenseServerErrorOccurred)
				resultCode = NetworkServerStatus.Ok;
			else
				resultCode = NetworkServerStatus.Error;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}
		return resultCode;
	}

	public virtual void ResetNetworkStatus()
	{
		Monitor.Enter(_licenseServerInfoLock);
		try
		{
			_licenseServerConnectionAttempted = false;
			_licenseServerErrorOccurred = false;
			_licenseServerLastErrorTime = DateTime.MinValue;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}
	}

	public virtual void SetLastNetworkAccessStatus(
		[MarshalAs(unmanagedType: UnmanagedType.U1)] bool succeeded)
	{
		Monitor.Enter(_licenseServerInfoLock);
		try
		{
			_licenseServerConnectionAttempted = true;
			_licenseServerErrorOccurred = !succeeded;
			// A success clears the error flag but keeps the earlier error time.
			if (!_licenseServerErrorOccurred)
				return;
			_licenseServerLastErrorTime = DateTime.Now;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}
	}

	public virtual void SetLicenseServer(
		[MarshalAs(unmanagedType: UnmanagedType.U1)] bool useLicenseServer,
		string serverHost,
		int serverPort)
	{
		Monitor.Enter(_licenseServerInfoLock);
		try
		{
			// Each field is compared on its own; the connection timeout is left as it is. The
			// attempt and error flags are cleared even when nothing changed, but the last error
			// time is not.
			if (_settings.IsServerUsed != useLicenseServer)
			{
				_settings.IsServerUsed = useLicenseServer;
				_isConfigChangePending = true;
			}
			if (_settings.ServerHost != serverHost)
			{
				_settings.ServerHost = serverHost;
				_isConfigChangePending = true;
			}
			if (_settings.ServerPort != serverPort)
			{
				_settings.ServerPort = serverPort;
				_isConfigChangePending = true;
			}
			_licenseServerConnectionAttempted = false;
			_licenseServerErrorOccurred = false;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public virtual bool GetAndClearChangePending()
	{
		Monitor.Enter(_licenseServerInfoLock);
		bool result;
		try
		{
			// The read and the clear happen under one lock, so each change is reported to only one
			// caller.
			result = _isConfigChangePending;
			_isConfigChangePending = false;
		}
		finally
		{
			Monitor.Exit(_licenseServerInfoLock);
		}
		return result;
	}
}
