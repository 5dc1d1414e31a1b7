/*
 * A generic factory; UpdateLicensesRequest calls CreateInstance once for each reacquire attempt
 * and once for each release.
 */
namespace TelveVo.Licensor.Internal.API
{
	internal interface IFactory<T>
	{
		T CreateInstance();
	}
}
