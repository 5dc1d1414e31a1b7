namespace VcLicenseManager.ViewModel
{
	/// <summary>
	///	Corresponds to the ScenarioInfo enum in the license server.
	/// </summary>
	internal enum DeactivateScenario
	{
		/// <summary>
		/// The numeric values must match the server's ScenarioInfo values.
		/// </summary>
		Deactivate = 0,
		Renew = 1,
		NoConnection = 2
	}
}
