namespace TelveVo.Licensor
{
	/// <summary>
	/// Life of a request: created, queued, executing, executed.
	/// </summary>
	internal enum RequestState
	{
		Created,
		Queued,
		Executing,
		Executed
	}
}
