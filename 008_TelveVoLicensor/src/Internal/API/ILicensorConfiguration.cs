using System;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor.Internal.API
{
	internal interface ILicensorConfiguration
	{
		/// <summary>
		/// localMode and every returned bool here cross interop as one byte.
		/// </summary>
		void Initialize(DateTime now, [MarshalAs(UnmanagedType.U1)] bool localMode, ILicensorSessionSettings settings);
		void Terminate();

		[return: MarshalAs(UnmanagedType.U1)]
		bool IsInitialized();

		/// <summary>
		/// Reads the configuration into memory.
		/// </summary>
		/// <param name="now">The time to use for expiry checking.</param>
		[return: MarshalAs(UnmanagedType.U1)]
		bool ReadConfiguration(DateTime now);

		/// <summary>
		/// Writes the configuration from memory to persistent storage.  This also
		/// causes the license store to be written.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		bool WriteConfiguration();

		/// <summary>
		/// Writes the default settings so they are available for applications
		/// that read TelveVo settings.
		/// </summary>
		void WriteDefaultSettings();

		/// <summary>
		/// Both events carry plain EventArgs, so subscribers must query IsInitialized themselves.
		/// </summary>
		event EventHandler IsInitializedChanged;
		event EventHandler ConfigurationChanged;
	}
}
