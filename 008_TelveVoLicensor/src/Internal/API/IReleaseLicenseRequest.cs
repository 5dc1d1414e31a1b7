/*
 * Request contract that carries the numeric handle of the license to release.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface IReleaseLicenseRequest : IRequest
    {
        uint LicenseHandle { get; set; }
    }
}
