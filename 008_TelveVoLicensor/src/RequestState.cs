namespace TelveVo.Licensor
{
	/// <summary>
	/// Life of a request: created, queued, executing, completed. The request handler and the
	/// renewal service name the same states Created, Queued, Executing and Executed.
	/// </summary>
	internal enum RequestState
	{
		Idle,
		Requested,
		Processing,
		Completed,

		Created = Idle,
		Queued = Requested,
		Executing = Processing,
		Executed = Completed
	}
}
