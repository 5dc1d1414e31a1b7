/*
 * Challenge-response request carrying the handle of the license to update. The handle is settable
 * here.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface IUpdateLicenseRequest : IChallengeResponseRequest
    {
        uint Handle { get; set; }
    }
}
