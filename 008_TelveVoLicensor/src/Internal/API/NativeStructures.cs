/*
 * Plain value structs that group feature, license, client, server, challenge-response,
 * deactivation and trace data as public fields. Because they are structs, they are copied on
 * assignment. A default instance holds null strings, zero counts, false flags and
 * DateTime.MinValue dates.
 */
namespace TelveVo.Licensor.Internal.API
{
    using System;

   internal struct NativeFeatureSummaryInfo
   {
      public FeatureEntry Feature;
      public DateTime StartDate;
      /// <summary>
      /// EndDate is DateTime? here and in the license-code and license structs, but plain DateTime
      /// in NativeBorrowedFeatureInfo, so only a borrowed entry cannot have a null end date.
      /// </summary>
      public DateTime? EndDate;
      public int TotalLicenseCount;
      public int IssuedLicenseCount;
      public int BorrowedLicenseCount;
      public int LicenseCountAvailableToBorrow;
   }

   internal struct NativeBorrowedFeatureInfo
   {
      public FeatureEntry Feature;
      public DateTime StartDate;
      public DateTime EndDate;
      public string IssuingServer;
   }

   internal struct NativeChallengeResponse
   {
      public string Challenge;
      public string Response;
   }

   /// <summary>
   /// Holds a ticket string and an Exception side by side. Nothing in the struct links them, so a
   /// reader must check Error separately.
   /// </summary>
   internal struct NativeDeactivateResult
   {
      public string ConfirmationTicket;
      public Exception Error;
   }

   internal struct NativeLicenseCodeInfo
   {
      public FeatureEntry Feature;
      public DateTime? EndDate;
      /// <summary>
      /// Unlike the one-byte bools in the interfaces, this bool field has no MarshalAs attribute,
      /// and neither do the other bool fields in these structs.
      /// </summary>
      public bool IsExclusive;
   }

   internal struct NativeLicenseInfo
   {
      public FeatureEntry Feature;
      public DateTime StartDate;
      public DateTime? EndDate;
      public bool IsEvaluationLicense;
      public int EvaluationCalendarDaysLeft;
      public LicenseType LicenseType;
      public string LicenseHash;
      public int LicenseCount;
      public int MaxBorrowTimeDays;
      public string VendorInfo;
   }

   internal struct NativeClientInfo
   {
      public string HostName;
      public string UserName;
      public DateTime LeaseStart;
      public DateTime LeaseEnd;
      public bool HasBorrowedLicense;
   }

   internal struct NativeServerInfo
   {
      public string VendorInfo;
      public string HostName;
      public string IpAddress;
   }

   internal struct ServerSettings
   {
      public string ServerHost;
      public int ServerPort;
      public bool IsServerUsed;
      public int ServerConnectionTimeout;
   }

   internal struct NativeServerData
   {
      public string Input;
      public string Output;
   }

   /// <summary>
   /// Returned by every ITraceConfiguration method. It bundles an Action with the Level and
   /// FilePath.
   /// </summary>
   internal struct TraceResult
   {
      public TraceAction Action;
      public TraceLevels Level;
      public string FilePath;
   }

   /// <summary>
   /// Structure to storage license information during license reacquire.
   /// </summary>
   internal struct PendingReacquireLicense
   {
      public ILicenseImpl License;
      public string FeatureName;
      public string FeatureVersion;
   }
}
