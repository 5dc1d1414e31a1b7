/*
 * Client info whose Initialize fills it from a license and from a native struct passed by
 * reference.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IClientInfoImpl : IClientInfo
	{
		void Initialize(ILicenseInfo license, ref NativeClientInfo nativeInfo);
	}
}
