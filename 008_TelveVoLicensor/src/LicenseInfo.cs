/*
 * Holds one license's data, copied by Initialize from native license and feature records, and runs
 * queries and actions on that license. Date and time-left values are given only when the
 * expiration type matches. Borrow, Return, remote issue, cleanup and client lookups each create a
 * fresh request from an injected factory, give it this object, run it through the shared request
 * handler, and then read results from the request. Client data and the issuing server are fetched
 * lazily and cached, with -1 and null marking a value as not yet fetched. resetClientInfo clears
 * only the client cache.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using TelveVo.Licensor.Internal;
using TelveVo.Licensor.Internal.API;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor
{
    internal partial class LicenseInfo :  ILicenseInfoImpl
    {
        /// <summary>
        /// Stores its collaborators only and sets no license data. Until Initialize runs, the
        /// client count field is 0, so BorrowedLicenseCount returns 0 and Clients returns null
        /// without sending any request.
        /// </summary>
        public LicenseInfo(ILicenseContainer licenseContainer,
                           IRequestHandler requestHandler,
                           IFactory<IBorrowLicenseRequest> borrowLicenseRequestFactory,
                           IFactory<IReturnLicenseRequest> returnLicenseRequestFactory,
                           IFactory<ICleanExpiredBorrowedLicenseRequest> cleanExpiredBorrowedLicenseRequestFactory,
                           IFactory<IGetClientsRequest> getClientsRequestFactory,
                           IFactory<IGetBorrowedLicenseInfoRequest> getBorrowedLicenseInfoRequestFactory,
                           IFactory<IIssueRemoteBorrowedLicenseRequest> issueRemoteBorrowedLicenseRequestFactory)
        {
            _licenseContainer = licenseContainer;
            _requestHandler = requestHandler;
            _borrowLicenseRequestFactory = borrowLicenseRequestFactory;
            _returnLicenseRequestFactory = returnLicenseRequestFactory;
            _cleanExpiredBorrowedLicenseRequestFactory = cleanExpiredBorrowedLicenseRequestFactory;
            _getClientsRequestFactory = getClientsRequestFactory;
            _getBorrowedLicenseInfoRequestFactory = getBorrowedLicenseInfoRequestFactory;
            _issueRemoteBorrowedLicenseRequestFactory = issueRemoteBorrowedLicenseRequestFactory;
        }

        /// <summary>
        /// Takes the license's own data from the native record. Its vendor data is read as a key=value
        /// map with the keys the server data uses for a product's active key ("activeKey", "product");
        /// an absent key gives "", the form a manually activated license shows.
        /// </summary>
        public virtual void Initialize(ref NativeLicenseInfo info, ref NativeFeatureSummaryInfo finfo)
        {
            _featureName = info.Feature.Name;
            _featureVersion = info.Feature.Version;
            _licenseHash = info.LicenseHash;
            _startDate = info.StartDate;
            _licenseType = info.LicenseType;
            _licenseCount = info.LicenseCount;
            _maxBorrowDays = info.MaxBorrowTimeDays;
            // Evaluation takes precedence over an end date. An evaluation record with an end date
            // is Trial, a non-evaluation record with an end date is Date, and a record with
            // neither is NoExpiration.
            _expirationType = info.IsEvaluationLicense ? ExpirationType.Trial : info.EndDate.HasValue ? ExpirationType.Date : ExpirationType.NoExpiration;
            // With no end date this stores DateTime.MinValue, and ExpirationDate hides that by
            // returning null for any type but Date.
            _expirationDate = info.EndDate.GetValueOrDefault();
            // Negative day counts are clamped, so -3 days left gives a zero TimeSpan and 5 gives
            // five days.
            _expirationTimeLeft = TimeSpan.FromDays(Math.Max(0, info.EvaluationCalendarDaysLeft));
            // A Date license is valid while its end date is at or after the local clock at this
            // moment. A Trial license needs more than zero days left, and NoExpiration is always
            // valid. For example, a trial with 0 days left is invalid. The getter does not
            // recompute this, so IsAvailable reflects the moment Initialize ran.
            _isValid = _expirationType == ExpirationType.Date ? _expirationDate >= DateTime.Now : _expirationType != ExpirationType.Trial || info.EvaluationCalendarDaysLeft > 0;
            // A null vendor string is decoded as an empty one, so a missing vendor record does not
            // throw here.
            var vendorInfo = new SfntStringFilter().DecodeStringMap(info.VendorInfo ?? string.Empty);
            _productKey = vendorInfo.TryGetValue("activeKey", out var productKey) ? productKey : string.Empty;
            _productName = vendorInfo.TryGetValue("product", out var productName) ? productName : string.Empty;
            // Clears cached client data so that a re-initialized object fetches clients again on
            // next access. The cached issuing server is not cleared here.
            resetClientInfo();
        }

        public virtual bool IsBorrowedLicense => _licenseType == LicenseType.Borrowed;

        public virtual bool IsNetworkLicense => _licenseType == LicenseType.NetworkLicense;

        public virtual String FeatureName
        {
            get
            {
                return _featureName;
            }
        }

        public virtual String FeatureVersion
        {
            get
            {
                return _featureVersion;
            }
        }

        public virtual DateTime StartDate
        {
            get
            {
                return _startDate;
            }
        }

        public virtual ExpirationType Expiration
        {
            get
            {
                return _expirationType;
            }
        }

        public virtual DateTime? ExpirationDate
        {
            get
            {
                // Gives the date only for Date expiry. For any other type this returns null, even
                // if the field holds a value.
                if(_expirationType==ExpirationType.Date)
                {
                    return _expirationDate;
                }
                return null;
            }
        }

        public virtual TimeSpan? ExpirationTimeLeft
        {
            get
            {
                // Gives the time left only for Trial (duration) expiry. Otherwise this returns null.
                if (_expirationType == ExpirationType.Trial)
                {
                    return _expirationTimeLeft;
                }
                return null;
            }
        }

        /// <summary>
        /// MarshalAs U1 makes the getter return a one-byte boolean to native callers, and
        /// HasRenewalPeriod and IsRenewable do the same.
        /// </summary>
        public virtual Boolean IsAvailable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _isValid;
            }
        }

        public virtual Int32 LicenseCount
        {
            get
            {
                return _licenseCount;
            }
        }


        public virtual LicenseType Type
        {
            get
            {
                return _licenseType;
            }
        }

       
        /// <summary>
        /// One fetch fills Clients as well, so reading this and then Clients sends one request, not
        /// two.
        /// </summary>
        public virtual Int32 BorrowedLicenseCount
        {
            get
            {
                if (_borrowedLicenseCount < 0)
                {
                    // Not fetched yet, so fetch it now.
                    getClients();
                }
                return _borrowedLicenseCount;
            }
        }

        public virtual Int32 MaximumBorrowTimeDays
        {
            get
            {
                return _maxBorrowDays;
            }
        }

        public virtual Boolean HasRenewalPeriod
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _isLeased;
            }
        }

        public virtual Int32? RenewalPeriodDays
        {
            get
            {
                // Gives the renewal period only when the license is leased and returns null
                // otherwise, whatever day count is stored.
                if (_isLeased)
                {
                    return _leaseTimeDays;
                }
                return null;
            }
        }

        public virtual Boolean IsRenewable
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return _isRenewable;
            }
        }

        public virtual String ProductKey
        {
            get
            {
                return _productKey;
            }
        }

        public virtual String ProductName
        {
            get
            {
                return _productName;
            }
        }

        public virtual ExpirationType ProductKeyExpiration
        {
            get
            {
                return _productKeyExpirationType;
            }
        }

        public virtual Nullable<DateTime> ProductKeyExpirationDate
        {
            get
            {
                // Returns a date only when the product key expires by Date. Otherwise this returns
                // null.
                if (_productKeyExpirationType == ExpirationType.Date)
                {
                     return _productKeyExpirationDate;
                }
                return null;
            }
        }

        public virtual string ProductKeyLicenseType
        {
            get
            { 
                return _productKeyLicenseType;
            }
        }

        public virtual Nullable<DateTime> MaintenanceEndDate
        {
            get
            {
                return _maintenanceEndDate;
            }
        }

        public virtual string LicenseHash
        {
            get
            {
                return _licenseHash;
            }
        }

        public virtual String BorrowedLicenseIssuingServer
        {
            get
            {
                if (IsBorrowedLicense)
                {
                    // Null means not fetched, so a request runs only on the first read. If the
                    // request leaves IssuingServer null, each later read asks again. Nothing in
                    // this class clears a fetched value.
                    if (_borrowedLicenseIssuingServer == null)
                    {
                        IGetBorrowedLicenseInfoRequest req = _getBorrowedLicenseInfoRequestFactory.CreateInstance();
                        req.FeatureName = _featureName;
                        req.FeatureVersion = _featureVersion;
                        _requestHandler.ExecuteRequest(req);
                        _borrowedLicenseIssuingServer = req.IssuingServer;
                    }
                    return _borrowedLicenseIssuingServer;
                }
                else
                {
                    // A non-borrowed license gives an empty string rather than null, without
                    // sending any request.
                    return String.Empty;
                }
            }
        }

        public virtual IList<IClientInfo> Clients
        {
            get
            {
                if (_borrowedLicenseCount < 0)
                {
                    // Not fetched yet, so fetch it now.
                    getClients();
                }
                // Returns the cached array itself as an IList, so Add or Remove throw
                // NotSupportedException and element changes alter the cache. It is null if the
                // request gave no array.
                return _clients;
            }
        }

        public virtual void Return()
        {
            // Only a Borrowed license can be returned. Other types fail before any request is
            // sent.
            if (_licenseType != LicenseType.Borrowed)
            {
                throw new InvalidOperationException(I18n.GetString(128u));
            }

            IReturnLicenseRequest returnRequest = _returnLicenseRequestFactory.CreateInstance();
            // The request reads the license from this object. Client data cached before the call
            // is not reset here.
            returnRequest.LicenseInfo = this;
            _requestHandler.ExecuteRequest(returnRequest);
        }

        public virtual void Borrow(Int32 borrowTimeDays)
        {
            // Only a Temporary (borrowable network) license can be lent. Borrowed or other types throw here.
            if (_licenseType != LicenseType.Temporary)
            {
                throw new InvalidOperationException(I18n.GetString(118u));
            }
            IBorrowLicenseRequest borrowLicenseRequest = _borrowLicenseRequestFactory.CreateInstance();
            borrowLicenseRequest.LicenseInfo = this;
            // The day count is passed on as given. It is not checked here against
            // MaximumBorrowTimeDays, nor for zero or negative values.
            borrowLicenseRequest.RequestedDuration = borrowTimeDays;
            _requestHandler.ExecuteRequest(borrowLicenseRequest);
        }

        public virtual String IssueRemoteBorrowedLicense(String targetComputerLockCode, Int32 borrowTimeDays)
        {
            // Uses the same Temporary rule as Borrow, so a seat that is already borrowed cannot
            // be issued onward.
            if (_licenseType != LicenseType.Temporary)
            {
                throw new InvalidOperationException(I18n.GetString(118u));
            }
            IIssueRemoteBorrowedLicenseRequest issueRequest = _issueRemoteBorrowedLicenseRequestFactory.CreateInstance();
            issueRequest.LicenseInfo = this;
            issueRequest.TargetComputerLockCode = targetComputerLockCode;
            issueRequest.BorrowTimeDays = borrowTimeDays;
            _requestHandler.ExecuteRequest(issueRequest);
            // Returns whatever string the request holds after the handler has run it.
            return issueRequest.RemoteBorrowedLicense;
        }

        public virtual void CleanExpiredBorrowedLicense()
        {
            // Unlike Return, which tests the field, this tests the virtual IsBorrowedLicense, so a
            // subclass override changes which licenses may be cleaned.
            if (!IsBorrowedLicense)
            {
                throw new InvalidOperationException(I18n.GetString(129u));
            }
            ICleanExpiredBorrowedLicenseRequest cleanReq = _cleanExpiredBorrowedLicenseRequestFactory.CreateInstance();
            cleanReq.LicenseInfo = this;
            _requestHandler.ExecuteRequest(cleanReq);
        }

        /// <summary>
        /// Public so callers can force a refetch. Setting -1 marks the count as not fetched, so the
        /// next read of BorrowedLicenseCount or Clients sends a request.
        /// </summary>
        public void resetClientInfo()
        {
            _borrowedLicenseCount = -1;
            _clients = null;
        }

        private void getClients()
        {
            // A new request is made for each fetch. If ExecuteRequest throws, neither field
            // changes, the -1 marker stays, and the next read retries. A negative BorrowedLicenses
            // result also leaves the cache looking unfetched, so each later read repeats the
            // request.
            IGetClientsRequest getClientsReq = _getClientsRequestFactory.CreateInstance();
            getClientsReq.LicenseInfo = this;
            _requestHandler.ExecuteRequest(getClientsReq);
            _clients = getClientsReq.Clients;
            _borrowedLicenseCount = getClientsReq.BorrowedLicenses;
        }

        private String _featureName;
        private String _featureVersion;
        private String _productKey;
        private String _productName;
        private String _licenseHash;
        /// <summary>
        /// Null until the first read of BorrowedLicenseIssuingServer on a borrowed license fetches
        /// it.
        /// </summary>
        private String _borrowedLicenseIssuingServer;
        /// <summary>
        /// Filled together with the count by getClients and exposed as it is by Clients.
        /// </summary>
        private IClientInfo[] _clients;
        private DateTime _productKeyExpirationDate;
        private DateTime _startDate;
        /// <summary>
        /// Holds DateTime.MinValue when the record had no end date.
        /// </summary>
        private DateTime _expirationDate;
        private TimeSpan _expirationTimeLeft;
        private DateTime? _maintenanceEndDate;
        private String _productKeyLicenseType;
        private ExpirationType _productKeyExpirationType;
        private ExpirationType _expirationType;
        private LicenseType _licenseType;
        private Int32 _leaseTimeDays;
        private Int32 _licenseCount;
        private Int32 _maxBorrowDays;
        /// <summary>
        /// After Initialize or resetClientInfo, -1 means not fetched. Before Initialize it is 0,
        /// which the getters treat as already fetched.
        /// </summary>
        private Int32 _borrowedLicenseCount;
        private Boolean _isValid;
        private Boolean _isLeased;
        private Boolean _isRenewable;
        private ILicenseContainer _licenseContainer;
        private IRequestHandler _requestHandler;
        private IFactory<IBorrowLicenseRequest> _borrowLicenseRequestFactory;
        private IFactory<IReturnLicenseRequest> _returnLicenseRequestFactory;
        private IFactory<ICleanExpiredBorrowedLicenseRequest> _cleanExpiredBorrowedLicenseRequestFactory;
        private IFactory<IGetClientsRequest> _getClientsRequestFactory;
        private IFactory<IGetBorrowedLicenseInfoRequest> _getBorrowedLicenseInfoRequestFactory;
        private IFactory<IIssueRemoteBorrowedLicenseRequest> _issueRemoteBorrowedLicenseRequestFactory;
  
    }
}
