using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Serialization;
using System.Collections;
using TelveVo.Licensor.Utility;

namespace TelveVo.Licensor
{

    /// <summary>
    /// Symbols used inside the namespace TelveVo::Licensor
    /// </summary>
    partial class RequestHandler
    {
	    /// <summary>
		/// These variables and methods for executing licensor Requests
		/// may be considered private to the Licensor class
		/// </summary>
		static int _shareCount = 0;
	    static object _queueLock = new object();
	    static object _executionLock = new object();
	    static object _licenseServerInfoLock = new object();
	     static Queue<Request> _requestQueue = new Queue<Request>();
	    static bool _useLicenseServer = false;
	    static bool _licenseServerConnectionAttempted = false;
	    static bool _licenseServerErrorOccurred = false;
	    static DateTime _licenseServerLastErrorTime = DateTime.MinValue;
	    static String _licenseServerHost = null;
	    static int _licenseServerPort = 5093;
	    static Task _requestHandlerTask = null;
	     static Dictionary<FeatureEntry, List<LicenseEntry>> _installedLicenses = new Dictionary<FeatureEntry, List<LicenseEntry>>();
	     static Dictionary<FeatureEntry, bool> _cleanedFeatures = new Dictionary<FeatureEntry, bool>();
	     static Timer _renewalTimer = null;
	     static UpdateLicensesRequest _updateRequest = null;
	    static int _gracePeriodCountdown = -1;
	    static bool _isCriticalFeatureDelinquent = false;
	    const int RenewalTimeout = 30; // Seconds between license renewal attempts
	    const int RenewalFailureTimeout = 1; // Seconds between license renewal attempts when the server is unavailable
	    const int GracePeriodCount = 300; // This is the amount of time (seconds) available for grace period when license cannot be renewed

		static void RenewalTimerCallback(Object state)
        {
            UpdateLicensesRequest updateReq = null;
            NotifyRenewalFailureResult result = NotifyRenewalFailureResult.DontReply;
            int gracePeriodCountdown;
            bool isCriticalFeatureDelinquent;

            // Copy the current update request and failure result and revoke any pending notifications that may have been cancelled
            Monitor.Enter(_registrationLock);
            try
            {
                // The index only moves forward when nothing is removed, so removing entries while
                // looping visits every entry once.
                for (int i = 0; i < _pendingNotifications.Count; )
                {
                    var notifyResult = _pendingNotifications[i].GetNotifyRenewalFailureResult();
                    // Keeps the most severe result seen so far, relying on the enum order
                    // DontReply < Continue < Cancel. A client that answers anything other than
                    // Continue is dropped from the pending list.
                    result = notifyResult <= result ? result : notifyResult;

                    if (notifyResult != NotifyRenewalFailureResult.Continue)
                    {
                        // If the client doesn't want to be notified again, remove it from the list and continue from
                        // the same spot in the list
                        _pendingNotifications.RemoveAt(i);
                        // Steps the index back so the following ++i leaves it where it was. The
                        // next entry has shifted down into slot i and must not be skipped.
                        --i;
                    }
                    ++i;
                }

                // Make local copies of the critical variables
                gracePeriodCountdown = _gracePeriodCountdown;
                updateReq = _updateRequest;
                isCriticalFeatureDelinquent = _isCriticalFeatureDelinquent;
            }
            finally
            {
                Monitor.Exit(_registrationLock);
            }

            // A negative countdown means no grace period is running, a positive one is time left
            // in it, and zero means it has expired or been cancelled.
            if (gracePeriodCountdown < 0)
            {
                // No issues with a grace period, so the renewals should be continuing as normal
                if (updateReq == null)
                {
                    // Update hasn't been attempted
                    updateReq = new UpdateLicensesRequest();
                    // Queued with scheduleExecution set, so the request runs on the background
                    // task. It usually will not be Executed yet when checked below, and then it
                    // is stored and polled on the next one-second tick.
                    QueueRequest(updateReq, true);
                }

                if (updateReq.GetState() == RequestState.Executed)
                {
                    // Renewal counts as successful only when there was no exception and no handle
                    // was reported delinquent. Anything else starts the grace period.
                    if(updateReq.GetException() == null && updateReq.DelinquentHandles.Count == 0)
                    {
                        // Everything went fine, continue as normal and clear any grace period stuff that might be happening
                        Monitor.Enter(_registrationLock);
                        try
                        {
                            _lastDelinquentHandles = Array.Empty<DelinquentHandle>();
                            // Returns to the normal 30-second renewal interval (30 * 1000 = 30000
                            // ms).
                            _renewalTimer.Change(RenewalTimeout * 1000, RenewalTimeout * 1000);
                            _updateRequest = null;
                        }
                        finally
                        {
                            Monitor.Exit(_registrationLock);
                        }
                    }
                    else
                    {
                        // There was an issue and the grace period should be invoked
                        Monitor.Enter(_registrationLock);
                        try
                        {
                            // While renewal is failing the timer fires every second, so each tick
                            // takes one second off the grace period. GracePeriodCount = 300 gives
                            // about five minutes.
                            _renewalTimer.Change(RenewalFailureTimeout * 1000, RenewalFailureTimeout * 1000);
                            _gracePeriodCountdown = GracePeriodCount;
                            _lastDelinquentHandles = updateReq.DelinquentHandles;

                            // Notify all clients
                            foreach (var le in _licensorClients.Values)
                            {
                                // Each client notified is added to the pending list so its reply
                                // is collected on the next tick by the loop at the top.
                                _pendingNotifications.Add(le);
                                le.NotifyRenewalFailure(_gracePeriodCountdown, _lastDelinquentHandles);
                                // Raises the result to at least Continue once any client has been
                                // notified. This keeps the grace-period retry below alive even
                                // when the earlier reply was DontReply.
                                result = result >= NotifyRenewalFailureResult.Continue ? result : NotifyRenewalFailureResult.Continue;
                            }

                            // We may need to cancel the invocation of the grace period
                            if (result == NotifyRenewalFailureResult.Cancel)
                            {
                                // On Cancel the countdown is set to 0, which GracePeriodExpired
                                // reports as expired, and the timer is stopped so no further
                                // callback runs.
                                _gracePeriodCountdown = 0;
                                _isCriticalFeatureDelinquent = false;
                                _renewalTimer.Change(Timeout.Infinite, Timeout.Infinite); // Cease renewal attempts
                            }
                            else if (result > 0)
                            {
                                _isCriticalFeatureDelinquent = true;
                            }
                        }
                        finally
                        {
                            Monitor.Exit(_registrationLock);
                        }

                        // Cancel is the highest result, so anything below it means renewal is
                        // still wanted.
                        if (result < NotifyRenewalFailureResult.Cancel)
                        {
                            // We are still expecting to invoke (or have invoked) the grace period, so we need to try renewal
                            // again soon...
                            updateReq = new UpdateLicensesRequest();
                            QueueRequest(updateReq, true);

                            Monitor.Enter(_registrationLock);
                            try
                            {
                                // The new request is stored under the lock after it is queued, so
                                // the next tick polls this request and not the failed one.
                                _updateRequest = updateReq;
                            }
                            finally
                            {
                                Monitor.Exit(_registrationLock);
                            }
                        }
                    }
                }
                else
                {
                    Monitor.Enter(_registrationLock);
                    try
                    {
                        // Still running: it is kept for the next tick and the timer is switched to
                        // one-second polling until it completes.
                        _updateRequest = updateReq;
                        _renewalTimer.Change(RenewalFailureTimeout * 1000, RenewalFailureTimeout * 1000);
                    }
                    finally
                    {
                        Monitor.Exit(_registrationLock);
                    }
                }
            }
            else if (gracePeriodCountdown > 0)
            {
                // We're still in the grace period, so have to take time out of it

                bool updateRequestCompleted = (updateReq.GetState() == RequestState.Executed);
                bool queueUpdateRequest;

                if (updateRequestCompleted)
                {
                    if (updateReq.GetException() == null && updateReq.DelinquentHandles.Count == 0)
                    {
                        // Some events clear the grace period right away

                        Monitor.Enter(_registrationLock);
                        try
                        {
                            // Let the client know that everything is fine again
                            foreach (var lc in _licensorClients.Values)
                            {
                                // Clients are told of recovery under the registration lock, so
                                // they must not call back into methods that need another thread to
                                // take that lock.
                                lc.NotifyRenewed();
                            }

                            // Clear any and all records of having failed to renew
                            _lastDelinquentHandles = Array.Empty<DelinquentHandle>();
                            _isCriticalFeatureDelinquent = false;
                            _gracePeriodCountdown = -1;
                            _updateRequest = null;
                            _renewalTimer.Change(RenewalTimeout * 1000, RenewalTimeout * 1000);
                        }
                        finally
                        {
                            Monitor.Exit(_registrationLock);
                        }

                        return;
                    }
                    else
                    {
                        // Additional checks are necessary
                        queueUpdateRequest = true;
                    }
                }
                else
                {
                    queueUpdateRequest = false;
                }

                // The countdown changes only when the renewal finished or a critical feature is
                // delinquent. A request still running with no critical delinquency leaves the
                // countdown as it is.
                if (isCriticalFeatureDelinquent || updateRequestCompleted)
                {
                    // A completed renewal that still failed, with no critical feature delinquent,
                    // puts the countdown back to the full 300.
                    if (!isCriticalFeatureDelinquent)
                    {
                        // The feature is no longer delinquent, so there's no issue...
                        // Restart the grace period count
                        gracePeriodCountdown = GracePeriodCount;
                    }
                    else
                    {
                        // Let some more time go by
                        --gracePeriodCountdown;
                    }

                    Monitor.Enter(_registrationLock);
                    try
                    {
                        _gracePeriodCountdown = gracePeriodCountdown;

                        // Notify all clients
                        foreach (var le in _licensorClients.Values)
                        {
                            _pendingNotifications.Add(le);
                            le.NotifyRenewalFailure(_gracePeriodCountdown, _lastDelinquentHandles);
                            result = result >= NotifyRenewalFailureResult.Continue ? result : NotifyRenewalFailureResult.Continue;
                        }

                        // We may need to cancel the invocation of the grace period
                        if (result == NotifyRenewalFailureResult.Cancel)
                        {
                            _gracePeriodCountdown = 0;
                            _isCriticalFeatureDelinquent = false;
                            // Cancelling also suppresses the retry that would otherwise be queued
                            // below.
                            queueUpdateRequest = false;
                            _renewalTimer.Change(Timeout.Infinite, Timeout.Infinite); // Cease renewal attempts
                        }
                        else
                        {
                            // The critical flag is worked out again on every tick from the latest
                            // client replies.
                            _isCriticalFeatureDelinquent = result > 0 ? true : false;
                        }
                    }
                    finally
                    {
                        Monitor.Exit(_registrationLock);
                    }

                    // A fresh request is queued only after the previous one completed. This keeps
                    // at most one renewal request in flight.
                    if (queueUpdateRequest)
                    {
                        // We are still expecting to invoke the grace period, so we need to try renewal
                        // again soon...
                        updateReq = new UpdateLicensesRequest();
                        QueueRequest(updateReq, true);

                        Monitor.Enter(_registrationLock);
                        try
                        {
                            _updateRequest = updateReq;
                        }
                        finally
                        {
                            Monitor.Exit(_registrationLock);
                        }
                    }
                }
            }
            else
            {
                // Grace period expired
                Monitor.Enter(_registrationLock);
                try
                {
                    _renewalTimer.Change(Timeout.Infinite, Timeout.Infinite); // Cease renewal attempts
                }
                finally
                {
                    Monitor.Exit(_registrationLock);
                }
            }
        }
        /// <summary>
        /// Task body that drains the request queue. _executionLock ensures only one thread runs
        /// requests at a time, including a caller of ExecuteRequest running this inline.
        /// </summary>
        static void LicensorThreadProc(Object state)
		{
			Request req = null;
			((I18n)state).SetLocale();

			// to ensure that only one Task is executing these Request objects at
			// a time...
			Monitor.Enter(_executionLock);
			try
			{
				while (true)
				{
					Monitor.Enter(_queueLock);
					try
					{
						if (_requestQueue.Count == 0)
						{
							// Cleared under _queueLock in the same step that finds the queue
							// empty. QueueRequest then starts a new task for anything enqueued
							// after this point, and no request is left without a runner.
							_requestHandlerTask = null;
							break;
						}
						else
						{
							req = _requestQueue.Dequeue();
							// The state is set while the queue lock is held. Execute runs after
							// the lock is released so new requests can be queued meanwhile.
							req.SetState(RequestState.Executing);
						}
					}
					finally
					{
						Monitor.Exit(_queueLock);
					}
					req.Execute();
				}
			}
			finally { Monitor.Exit(_executionLock); }
		}
	    /*
		 *	These variables and methods for registering concerned licensor clients
		 *	may be considered private to the Licensor class
		 */
	    static Dictionary<ILicensorClient, LicensorClientEntry> _licensorClients = new Dictionary<ILicensorClient, LicensorClientEntry>();
	    static List<LicensorClientEntry> _pendingNotifications = new List<LicensorClientEntry>();
        static IList<DelinquentHandle> _lastDelinquentHandles = Array.Empty<DelinquentHandle>();
        static bool _useConfigFile = false;
        static int _networkLicenseTimeout = 60;

		[return: MarshalAs(UnmanagedType.U1)]
		static bool CheckUserAdmin()
		{
			WindowsIdentity user = WindowsIdentity.GetCurrent();
			WindowsPrincipal principal = new WindowsPrincipal(user);
			return principal.IsInRole(WindowsBuiltInRole.Administrator);
		}

		/// <summary>
		/// Sets the port number of the license server
		/// </summary>
		/// <param name="portNumber"></param>
		static public void SetPortNumber(int portNumber)
		{
			_licenseServerPort = portNumber;
		}

        /// <summary>
        /// Reference-counted shutdown. Only the call that brings _shareCount to zero disposes the
        /// timer and cleans up the native licensing layer, and a non-zero cleanup result becomes an
        /// exception.
        /// </summary>
        static public void Terminate()
		{
			--_shareCount;
			if (_shareCount == 0)
			{
				if (_renewalTimer != null)
				{
                    _renewalTimer?.Dispose();
                    _renewalTimer = null;
				}

				if (licensor32.VLScleanup() != 0)
				{
					throw new LicenseSystemException(I18n.GetString(123));
				}
			}
		}
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool IsInitialized()
		{
			return _shareCount > 0 ? true : false;
		}

		/// <summary>
		/// Returns whether the licensor is configured to run in cache only, or local license server mode
		/// </summary>
		/// <returns>true if the licensor only uses a pre-existing license cache file, false if the
		/// licensor installs all new licenses in a cache, then periodically updates those licenses through a
		/// local network license server
		/// </returns>
		[return: MarshalAs(UnmanagedType.U1)]
		static public bool IsLocalMode()
		{
			return _useConfigFile;
		}
        /// <summary>
        /// Reports OK only after a connection attempt with no error since. An unused server gives
        /// NotAvailable, and an untried or failed connection gives Unknown.
        /// </summary>
        static public NetworkServerStatus GetServerStatus()
        {
			NetworkServerStatus result = NetworkServerStatus.Unknown;
			Monitor.Enter(_licenseServerInfoLock);
			try
			{
				if (!_useLicenseServer)
				{
					result = NetworkServerStatus.NotAvailable;
				}
				else if (_licenseServerConnectionAttempted && !_licenseServerErrorOccurred)
				{
					result = NetworkServerStatus.OK;
				}
				else
				{
					result = NetworkServerStatus.Unknown;
				}
			}
			finally
			{
				Monitor.Exit(_licenseServerInfoLock);
			}
			return result;
		}
        static public void ResetNetworkStatus()
		{
			Monitor.Enter(_licenseServerInfoLock);
			try
			{
				_licenseServerConnectionAttempted = false;
				_licenseServerErrorOccurred = false;
				_licenseServerLastErrorTime = DateTime.MinValue;
			}
			finally
			{
				Monitor.Exit(_licenseServerInfoLock);
			}
		}
        static public void SetLastNetworkAccessStatus([MarshalAs(UnmanagedType.U1)] bool succeeded)
        {
			Monitor.Enter(_licenseServerInfoLock);
			try
			{
				_licenseServerConnectionAttempted = true;
				_licenseServerErrorOccurred = !succeeded;

				if (_licenseServerErrorOccurred)
				{
					// Only failures record a time. A later success leaves the old error time
					// unchanged.
					_licenseServerLastErrorTime = DateTime.Now;
				}
			}
			finally
			{
				Monitor.Exit(_licenseServerInfoLock);
			}
		}


        /// <summary>
        /// These methods may be considered share-protected -- they are
        /// used by the Licensor instances to communicate events
        /// </summary>
        /// <param name="client"></param>
        /// <returns></returns>
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool AddLicensorClient(ILicensorClient client)
        {
            Monitor.Enter(_registrationLock);
            try
            {
                // Returns false instead of adding a duplicate entry for a client that is already
                // present.
                if (_licensorClients.ContainsKey(client))
                {
                    return false;
                }
                _licensorClients.Add(client, new LicensorClientEntry(client));
            }
            finally
            {
                Monitor.Exit(_registrationLock);
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        static public bool RemoveLicensorClient(ILicensorClient client)
        {
            Monitor.Enter(_registrationLock);
            try
            {
                if (!_licensorClients.ContainsKey(client))
                {
                    return false;
                }
                // The pending notification is cancelled before the entry is removed, so the timer
                // callback can drop it on its next pass.
                _licensorClients[client].CancelNotification();
                _licensorClients.Remove(client);
            }
            finally
            {
                Monitor.Exit(_registrationLock);
            }
            return true;
        }

        /// <summary>
        /// These methods may be considered share-protected -- 
		/// they manipulate collection objects that are shared
		/// between various Licensor instances
        /// </summary>
        static public void AddLicenseString(String cleanString, String decodedString, String hashCode)
        {
            List<LicenseEntry> featureLicenses;
            Monitor.Enter(_licenseServerInfoLock);
			String featureName = null;
			String featureVersion = null;
			try
			{
				featureName = null;
				featureVersion = null;

				LicenseEntry le = new LicenseEntry();
				le.LicenseString = cleanString;
				le.DecodedString = decodedString;
				le.HashCode = hashCode;

				// Strings that fail to parse are silently ignored and never reach the installed
				// set.
				if (Licensor.ParseDecodedString(decodedString, out featureName, out featureVersion, out le.ExpirationDate, out le.IsExclusive))
				{
					FeatureEntry fe = new FeatureEntry();
					fe.Name = featureName;
					fe.Version = featureVersion;
                    if (_installedLicenses.ContainsKey(fe))
                    {
                        featureLicenses = _installedLicenses[fe];
					}
					else
					{
						featureLicenses = new List<LicenseEntry>();
						_installedLicenses[fe] = featureLicenses;
					}

					// Each feature's list is kept sorted so the binary search can find duplicates.
					// An entry that compares equal to an existing one is not added again.
					var pos = featureLicenses.BinarySearch(le);

					if (pos < 0)
					{
						featureLicenses.Insert(~pos, le);
					}
                }
            }
            finally { Monitor.Exit(_licenseServerInfoLock); }
        }
        static public String FindLicenseCode(String hashCode, FeatureEntry feature)
        {
            String result = null;
            Monitor.Enter(_licenseServerInfoLock);
            try
            {
                if (_installedLicenses.ContainsKey(feature))
                {
                    List<LicenseEntry> featureLicenses = _installedLicenses[feature];
                    foreach (var le in featureLicenses)
                    {
                        // Returns the first entry with a matching hash. A null hash matches
                        // entries that have no hash code.
                        if (le.HashCode == hashCode)
                        {
                            result = le.DecodedString;
                            break;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(_licenseServerInfoLock);
            }
            return result;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        static public bool RemoveLicenseCode(String hashCode, FeatureEntry feature)
        {
           Monitor.Enter(_licenseServerInfoLock);
           try
            {
                if (_installedLicenses.ContainsKey(feature))
                {
                    List<LicenseEntry> featureLicenses = _installedLicenses[feature];
                    for (int i = 0; i < featureLicenses.Count; ++i)
                    {
                        if (featureLicenses[i].HashCode == hashCode)
                        {
                            // Removes only the first match. An empty list is left under its
                            // feature key.
                            featureLicenses.RemoveAt(i);
                            return true;
                        }
                    }
                }
            }
            finally
            {
                Monitor.Exit(_licenseServerInfoLock);
            }
            return false;
        }

		static public int GetLicenseCount()
		{
			int result = 0;
			Monitor.Enter(_licenseServerInfoLock);
			try
			{
				// Counts features, not individual license strings.
				result = _installedLicenses.Count;
			}
			finally
			{
				Monitor.Exit(_licenseServerInfoLock);
			}
			return result;
		}
		/*
		 *	This variable and methods may be considered service protected --
		 *	only code in licensor requests and the Licensor class will use these methods
		 */
		static public IList<LicenseEntry> GetLicenseCodesForFeature(FeatureEntry feature)
        {
            IList<LicenseEntry> result = new LicenseEntry[0];
            List<LicenseEntry> featureLicenses = null;
            Monitor.Enter(_licenseServerInfoLock);
            try
            {
                featureLicenses = null;
                if (_installedLicenses.TryGetValue(feature, out featureLicenses))
                {
                    // Returns a copy, so callers can enumerate it without holding the lock.
                    result = featureLicenses.ToArray();
                }
                else
                {
                    result = new LicenseEntry[0];
                }
                
            }
            finally
            {
                Monitor.Exit(_licenseServerInfoLock);
            }
            return result;
        }
        /// <summary>
        /// Runs the request synchronously on the calling thread. The queue is drained inline, so
        /// any requests queued before this one run first, and the request's exception is thrown
        /// again after it is closed.
        /// </summary>
        static public void ExecuteRequest(Request request)
        {
            QueueRequest(request, false);
			LicensorThreadProc(new I18n());
			var ex = request.GetException();
			request.Close();
			if (ex != null)
			{
				throw ex;
			}
		}
		/// <summary>
		/// These methods may be service-protected-- 
		/// they can be used by Licensor objects and user-level licensor requests only
		/// </summary>
		static public void QueueRequest(Request request, [MarshalAs(UnmanagedType.U1)] bool scheduleExecution)
        {
            // A request can be queued only once, from the Created state. Resubmitting one throws.
            if (request.GetState() != RequestState.Created)
            {
                throw new InvalidOperationException();
            }

            Monitor.Enter(_queueLock);
			try
			{
				_requestQueue.Enqueue(request);
				request.SetState(RequestState.Queued);

                // Starts a runner task only if none exists. The check and the start share
                // _queueLock with the drain loop's exit.
                if (scheduleExecution && _requestHandlerTask == null)
                {
                    _requestHandlerTask = new Task(LicensorThreadProc, new I18n());
                    _requestHandlerTask.Start();
                }
            }
			finally
			{
				Monitor.Exit(_queueLock);
			}
		}

		/// <summary>
		/// Blocks until the request finishes, closes it, then throws again any exception it
		/// recorded.
		/// </summary>
		static public void WaitForRequest(Request request)
		{
			request.WaitForCompletion();

            var ex = request.GetException();
            request.Close();
			if (ex != null)
			{
				throw ex;
			}
		}

		/// <summary>
		/// Returns whether the a grace period has expired
		/// </summary>
		/// <returns>true if the licensor's grace period has expired, otherwise false</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		static public bool GracePeriodExpired()
		{
			bool result;
			Monitor.Enter(_registrationLock);
			try
			{
				// Countdown zero means the grace period expired or was cancelled. A negative
				// countdown means it was never entered.
				result = _gracePeriodCountdown == 0;
			}
			finally
			{
				Monitor.Exit(_registrationLock);
			}
			return result;
		}

        /// <summary>
        /// These methods may be considered user-protected --
        /// they can be used by user-level Licensor code without restriction
        /// </summary>
        /// <returns></returns>
        static public bool UseLicenseServer
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                // These getters take the lock without try/finally. That holds up only because
                // reading a field cannot throw.
                Monitor.Enter(_licenseServerInfoLock);
                var result = _useLicenseServer;
                Monitor.Exit(_licenseServerInfoLock);
                return result;
            }
        }
        static public string LicenseServerHost
        {
            get
            {
                Monitor.Enter(_licenseServerInfoLock);
                var result = _licenseServerHost;
                Monitor.Exit(_licenseServerInfoLock);
                return result;
            }
        }
        static public int LicenseServerPort
        {
            get
            {
                Monitor.Enter(_licenseServerInfoLock);
                var result = _licenseServerPort;
                Monitor.Exit(_licenseServerInfoLock);
                return result;
            }
        }

        /// <summary>
        /// Returns whether the Licensor can communicate without errors
        /// </summary>
        /// <returns>true if the licensor can communicate without error, otherwise false</returns>
        static public bool IsConnectionOk 
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                bool result;
                Monitor.Enter(_registrationLock);
                try
                {
                    // Only the normal state, with no grace period running, counts as connected.
                    result = _gracePeriodCountdown < 0;
                }
                finally
                {
                    Monitor.Exit(_registrationLock);
                }
                return result;
            }
        }


        static public void SetLicenseServer([MarshalAs(UnmanagedType.U1)] bool useLicenseServer, String serverHost, int serverPort)
        {
            Monitor.Enter(_licenseServerInfoLock);
            try
            {
                _useLicenseServer = useLicenseServer;
                _licenseServerHost = serverHost;
                _licenseServerPort = serverPort;
                // A change of server clears the connection status, so GetServerStatus reports
                // Unknown until the next access is recorded.
                _licenseServerConnectionAttempted = false;
                _licenseServerErrorOccurred = false;
            }
            finally
            {
                Monitor.Exit(_licenseServerInfoLock);
            }
        }

        static public void LoadConfiguration()
        {
            // Both configuration calls need at least one active share, so the native layer is set
            // up first.
            if (_shareCount <= 0)
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            Request request = new ReadConfigurationSettingsRequest();
            ExecuteRequest(request);
            ConfigurationChanged?.Invoke(null, EventArgs.Empty);

        }
        static public void SaveConfiguration()
        {
            if (_shareCount <= 0)
            {
                throw new InvalidOperationException(I18n.GetString(116));
            }
            Request request = new PersistLicensesRequest();
            ExecuteRequest(request);
            ConfigurationChanged?.Invoke(null, EventArgs.Empty);
        }
        public static event EventHandler ConfigurationChanged;

        /// <summary>
        /// This method may be considered user-protected --
        /// it gets the number of seconds that a network license request can take before timing out
        /// </summary>
        /// <returns>The value of the NetworkLicenseTimeout setting</returns>
        static public int GetNetworkLicenseTimeout()
        {
            int result;

            Monitor.Enter(_licenseServerInfoLock);
            try
            {
                result = _networkLicenseTimeout;
            }
            finally
            {
                Monitor.Exit(_licenseServerInfoLock);
            }

            return result;
        }

        /// <summary>
        /// This method may be considered user-protected --
        /// it sets how long a network license request can take before timing out
        /// </summary>
        /// <param name="value">The alleged number of seconds that a network license request can take before timing out</param>
        /// <exception cref="ArgumentOutOfRangeException">If value is 0 or negative</exception>
        static public void SetNetworkLicenseTimeout(int value)
        {
            // Zero and negative values are rejected, so the stored timeout is always at least one
            // second.
            if (value <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(value), I18n.GetString(148));
            }

            Monitor.Enter(_licenseServerInfoLock);
            try
            {
                _networkLicenseTimeout = value;
            }
            finally
            {
                Monitor.Exit(_licenseServerInfoLock);
            }
        }
        /// <summary>
        /// Returns a packed commuter code from a feature name and version
        /// </summary>
        /// <param name="startDate"></param>
        /// <param name="endDate"></param>
        /// <param name="featureName"></param>
        /// <param name="featureVersion"></param>
        /// <returns></returns>
        static public string MakeCommuterCodeHash(DateTime startDate, DateTime endDate, string featureName, string featureVersion)
        {
            string result = null;
            using (var encoder = new MD5Cng())
            {
                // The input has the form "start-end#name$version", with both dates in
                // DateTime.ToBinary form. Changing a separator or the field order changes every
                // hash.
                var data = startDate.ToBinary().ToString() + "-" + 
                    endDate.ToBinary().ToString() + "#" + featureName + "$" + featureVersion;

                var bytes = Encoding.UTF8.GetBytes(data);
                // Only the first 8 bytes of the MD5 digest are used, read as a little-endian
                // ulong.
                var sum = BitConverter.ToUInt64(encoder.ComputeHash(bytes), 0);
                // "X8" is a minimum width, so the result is up to 16 upper-case hex digits and is
                // padded to 8 when shorter.
                result = sum.ToString("X8");
            }
            return result;
        }
    }
}
