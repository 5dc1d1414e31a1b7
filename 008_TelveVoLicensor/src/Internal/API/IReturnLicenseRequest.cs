/*
 * Request contract that names the license to return through LicenseInfo.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface IReturnLicenseRequest : IRequest
    {
        ILicenseInfo LicenseInfo { get; set; }
    }
}
