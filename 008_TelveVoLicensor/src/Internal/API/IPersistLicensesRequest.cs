/*
 * A request that reports how many licenses it persisted.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IPersistLicensesRequest : IRequest
	{
		int LicensesPersisted { get; }
	}
}
