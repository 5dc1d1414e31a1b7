/*
 * An initialization request that carries the mode and the session settings to use.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IInitializeRequest : IRequest
	{
		InitializationMode Mode { get; set; }
		ILicensorSessionSettings Settings { get; set; }
	}
}
