/*
 * Challenge-response request for a license on a feature name and version under a network server
 * mode. Handle has no setter, so the implementation assigns it.
 */
namespace TelveVo.Licensor.Internal.API
{
    internal interface IRequestLicenseRequest : IChallengeResponseRequest
    {
        NetworkServerMode NetworkServerMode { get; set; }
        string FeatureName { get; set; }
        string FeatureVersion { get; set; }
        ILicenseImpl BackgroundLicenseInstance { get; set; }
        uint Handle { get; }
    }
}
