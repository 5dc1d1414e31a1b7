namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Tells a trace setting change whether the native trace output has to follow it.
	/// </summary>
	internal enum TraceAction
	{
		Unchanged,
		Changed
	}
}
