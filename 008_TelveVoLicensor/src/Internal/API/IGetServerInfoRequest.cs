/*
 * A request whose only member is the read-only server info it produces.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IGetServerInfoRequest : IRequest
	{
		IServerInfo ServerInfo { get; }
	}
}
