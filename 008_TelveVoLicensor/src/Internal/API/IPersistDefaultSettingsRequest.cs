namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Adds no members to IRequest; the type alone identifies this request.
	/// </summary>
	internal interface IPersistDefaultSettingsRequest : IRequest
	{
	}
}
