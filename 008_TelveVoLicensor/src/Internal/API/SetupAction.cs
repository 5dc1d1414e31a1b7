namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Whether a tracing setup request reads the trace settings or changes them.
	/// </summary>
	internal enum SetupAction
	{
		Get,
		Set
	}
}
