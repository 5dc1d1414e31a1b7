namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Adds no members to IRequest; only the type identifies this request.
	/// </summary>
	internal interface IReadConfigurationSettingsRequest : IRequest
	{
	}
}
