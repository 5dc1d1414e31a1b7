/*
 * COM-visible contract for a license server component, kept under a fixed interface GUID so
 * unmanaged clients can bind to it. It covers setup through Initialize and SetServerInfo,
 * read-only server settings, callbacks for feature grants, releases and failures, and per-machine
 * mapping by an int id. It extends IDisposable and also declares Close.
 */
using System.Runtime.InteropServices;

namespace VcLicenseServerAccess
{
    /// <summary>
    /// COM clients identify the interface by this GUID, so changing it breaks existing bindings.
    /// </summary>
    [ComVisible(true)]
    [Guid("5394731D-D334-453D-A78C-6FE6C748405C")]
    public interface ILicenseServerAccess : System.IDisposable
    {
        void Initialize(string logSource);
        int ServerPort { get; }
        int MaxCommuterLicensePercentage { get; }
        string LicenseFilePath { get; }
        /// <summary>
        /// Returns an int of the same type as the machine argument that the feature and release
        /// members take.
        /// </summary>
        int GetMachineMapping(bool isOldMachineId, string hostName, string hostAddress, string clientData);
        bool CheckFeatureLicensingAllowed(int machine, string featureName, string featureVersion,
            bool prettyPleaseWithSugarOnTop, int seatsFree);
        string OnClientFeatureGranted(int machine, string userName, bool isUpdate, string featureName,
            string featureVersion, int holdTime, int featureCommutedLicenses);
        void OnClientFeatureReleased(int machine, string userName, string featureName, string featureVersion);
        void LogLicenseFailure(int machine, string userName, string featureName, string featureVersion);
        string ProcessUpdate(string hostName, string hostAddress, string userName, string clientData);
        void ReleaseMachineMapping(int machine);
        void SetServerInfo(string exePath, string computerId);
        int TracingLevel { get; }
        string TraceFilePath { get; }
        void Close();
    }
}
