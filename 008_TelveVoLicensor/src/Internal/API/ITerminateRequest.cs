namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Adds no members to IRequest; this request is known by type alone.
	/// </summary>
	internal interface ITerminateRequest : IRequest
	{
	}
}
