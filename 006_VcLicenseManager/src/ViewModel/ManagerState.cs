namespace VcLicenseManager.ViewModel
{
	/// <summary>
	/// Values used to indicate the current state of the license server manager.
	/// </summary>
	internal enum ManagerState
	{
		/// <summary>
		/// The license server is not running.
		/// </summary>
		Stopped,

		/// <summary>
		/// The license server is started.
		/// </summary>
		Running,

		/// <summary>
		/// The license server is processing a long operation.
		/// </summary>
		Processing,

		/// <summary>
		/// The server failed, and is not responding.
		/// </summary>
		Error
	}
}
