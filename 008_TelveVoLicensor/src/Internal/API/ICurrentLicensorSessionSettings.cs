namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// The settings of the running session, tracing included.
	/// </summary>
	internal interface ICurrentLicensorSessionSettings : ILicensorSessionSettings
	{
		string TraceFilePath { get; set; }

		TraceLevels TraceLevel { get; set; }
	}
}
