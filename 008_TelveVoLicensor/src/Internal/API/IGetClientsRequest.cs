/*
 * A request that, for the license it is given, exposes that license's clients and a count of
 * borrowed licenses.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IGetClientsRequest : IRequest
	{
		int BorrowedLicenses { get; }
        ILicenseInfo LicenseInfo { get; set; }
		IClientInfo[] Clients { get; }
	}
}
