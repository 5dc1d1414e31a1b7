using System;
using System.Collections.Generic;

namespace TelveVo.Licensor
{
  /// <summary>
  /// Read-only details of one stored or held license; nullable dates are null where they do not
  /// apply.
  /// </summary>
  public interface ILicenseInfo
  {
    /// <summary>
    /// Feature name for the license.
    /// </summary>
    string FeatureName { get; }

    /// <summary>
    /// Feature version for the license.
    /// </summary>
    string FeatureVersion { get; }

    /// <summary>
    /// Start date for the license.
    /// </summary>
    DateTime StartDate { get; }

    /// <summary>
    /// Expiration type of the license.
    /// </summary>
    ExpirationType Expiration { get; }

    /// <summary>
    /// Expiration date if license expires.
    /// </summary>
    DateTime? ExpirationDate { get; }

    /// <summary>
    /// Time left until license expiration if <see cref="Expiration"/> is <see cref="ExpirationType.EvaluationPeriod"/>.
    /// This is may be zero (invalid license).
    /// </summary>
    TimeSpan? ExpirationTimeLeft { get; }

    /// <summary>
    /// Availability state for the license.
    /// </summary>
    /// <remarks>
    /// <para>
    /// If license is renewable, this is false when maintenance has expired.
    /// Network client is always true.
    /// </para>
    /// </remarks>
    bool IsAvailable { get; }

    /// <summary>
    /// Borrowed (commuter) license flag.
    /// </summary>
    bool IsBorrowedLicense { get; }

    /// <summary>
    /// Network license flag.
    /// </summary>
    bool IsNetworkLicense { get; }

    /// <summary>
    /// License count.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Network client: max client count.
    /// Network license: max seat count.
    /// Commuter license: max seat count.
    /// Commuter code: own seat count.
    /// Standalone license: seat count.
    /// </para>
    /// </remarks>
    int LicenseCount { get; }

    /// <summary>
    /// License type of this license.
    /// </summary>
    LicenseType Type { get; }

    /// <summary>
    /// Tells how many times this license has been commuted.
    /// </summary>
    /// <value>
    /// <c>0</c> when not commuted or not a network license.
    /// </value>
    int BorrowedLicenseCount { get; }

    /// <summary>
    /// Tells how long license can be checked out. Note that this value cannot be defined for license,
    /// so value is mere recommendation of what is set in license code.
    /// </summary>
    int MaximumBorrowTimeDays { get; }

    /// <summary>
    /// Tells if this license is renewable.
    /// </summary>
    bool HasRenewalPeriod { get; }

    /// <summary>
    /// Defines the subscription period. Undefined in perpetual and evaluation licenses.
    /// </summary>
    int? RenewalPeriodDays { get; }

    /// <summary>
    /// Is license renewed or not.
    /// </summary>
    bool IsRenewable { get; }

    /// <summary>
    /// Tells the product key string for this license or <see langword="null" /> if manual activation.
    /// </summary>
    string ProductKey { get; }

    /// <summary>
    /// Tells the product name this license is part of or <see langword="null" /> if manual activation.
    /// </summary>
    string ProductName { get; }

    /// <summary>
    /// Product key expiration.
    /// </summary>
    /// <value>
    /// <see cref="ExpirationType.Perpetual" /> if product key never expires or manually activated license.
    /// </value>
    ExpirationType ProductKeyExpiration { get; }

    /// <summary>
    /// Product key expiration date if <see cref="ProductKeyExpiration" /> is <see cref="ExpirationType.EndDate" />.
    /// </summary>
    DateTime? ProductKeyExpirationDate { get; }

    /// <summary>
    /// Product key license type (informational only).
    /// </summary>
    string ProductKeyLicenseType { get; }

    /// <summary>
    /// Tells license maintenance end date for product key member.
    /// </summary>
    DateTime? MaintenanceEndDate { get; }

    /// <summary>
    /// Tells the license hash value for this license. May be <see langword="null" /> for licenses that are not checked out.
    /// </summary>
    string LicenseHash { get; }

    /// <summary>
    /// Tells which server issued the commuter code.
    /// </summary>
    string BorrowedLicenseIssuingServer { get; }

    /// <summary>
    /// Clients holding leases on this license.
    /// </summary>
    IList<IClientInfo> Clients { get; }
  }
}
