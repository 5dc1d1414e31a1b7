/*
 * Keeps licenses renewed in the background and tells registered clients when renewal fails. A
 * timer callback queues an update request on the request handler and polls it every second until
 * it has executed. On failure it starts a grace-period countdown, which each client receives
 * through its own thread-pool notification worker. State shared by the timer thread, client
 * registration and the status properties sits behind _registrationLock. Each client entry guards
 * its own data with a separate lock: code holding _registrationLock may take an entry's lock,
 * never the reverse. Nothing runs until Start creates the timer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
    [Export(typeof(IRenewalService))]
    internal class RenewalService: IRenewalService
    {
        [ImportingConstructor]
        public RenewalService(
              [Import] IRequestHandler requestHandler
            , [Import] IFactory<IUpdateLicensesRequest> updateLicensesRequestFactory)
        {
            _registrationLock              = new object();
            _licensorClients               = new Dictionary<ILicensorClient, LicensorClientEntry>();
            _pendingNotifications          = new List<LicensorClientEntry>();
            _renewalTimer                  = null;
            // No update request is in flight yet; the first timer tick creates one.
            _updateRequest                 = null;
            _gracePeriodCountdown          = -1;
            _isCriticalFeatureDelinquent   = false;
            _lastDelinquentHandles         = Array.Empty<DelinquentHandle>();

            _requestHandler                = requestHandler;
            _updateLicensesRequestFactory  = updateLicensesRequestFactory;
        }

        public virtual void Start()
        {
            const int interval        = 30000;                  // 30 sec.
            const int initialInterval = 30000;                  // 30 sec.

            // The first tick comes 30 s after Start. The callback later switches the period to 1 s
            // while it polls a request or counts down a grace period, and back to 30 s after a
            // successful renewal.
            _renewalTimer = new Timer(RenewalTimerCallback, null, initialInterval, interval);
        }

        public virtual void Stop()
        {
            // Clearing the field makes a second Stop call do nothing.
            if (_renewalTimer != null)
            {
                _renewalTimer.Dispose();
                _renewalTimer = null;
            }
        }

        public virtual bool IsConnectionOk
        {
            get
            {
                bool isOk;
                lock (_registrationLock)
                {
                    isOk = (_gracePeriodCountdown < 0);
                }
                return isOk;
            }
        }

        public virtual bool HasGracePeriodExpired
        {
            get
            {
                bool hasExpired;
                lock (_registrationLock)
                {
                    // The countdown never drops below 0: it is only decremented from a positive
                    // value, and a tick that finds 0 halts the timer.
                    hasExpired = (_gracePeriodCountdown == 0);
                }
                return hasExpired;
            }
        }

        /// <summary>
        /// Returns false and keeps the existing entry when the client is already registered; a new
        /// client is reached by the next tick that sends notifications.
        /// </summary>
        public virtual bool AddLicensorClient(ILicensorClient client)
        {
            bool success = false;

            lock (_registrationLock)
            {
                if (!_licensorClients.ContainsKey(client))
                {
                    _licensorClients.Add(client, new LicensorClientEntry(client));
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// The entry's worker is cancelled before the entry is dropped, so after any client call
        /// already in progress it makes no further call to the client. Returns false for an unknown
        /// client.
        /// </summary>
        public virtual bool RemoveLicensorClient(ILicensorClient client)
        {
            bool success = false;

            lock (_registrationLock)
            {
                if (_licensorClients.ContainsKey(client))
                {
                    _licensorClients[client].CancelNotification();
                    _licensorClients.Remove(client);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Runs on the timer thread. It reads shared state under the lock, then works on that
        /// snapshot, so request state checks and request creation run without holding
        /// _registrationLock.
        /// </summary>
        private void RenewalTimerCallback(object state)
        {
            IUpdateLicensesRequest updateRequest = null;
            NotifyRenewalFailureResult clientNotifiedSoFar = NotifyRenewalFailureResult.NotNotified;
            int gracePeriodCountdown;
            bool isCriticalFeatureDelinquent;

            lock (_registrationLock)
            {
                // Evaluate any pending client notifications about timeout situations.

                for (int i = 0; i < _pendingNotifications.Count; i++)
                {
                    // Results are merged by numeric value, so the highest result seen this tick
                    // wins; a FinalizerCalled from any client later stops all notifications.
                    NotifyRenewalFailureResult result = _pendingNotifications[i].GetNotifyRenewalFailureResult();
                    clientNotifiedSoFar = (NotifyRenewalFailureResult)Math.Max((uint)clientNotifiedSoFar, (uint)result);

                    // First remove entry if not running while we have the lock.
                    if (result != NotifyRenewalFailureResult.Running)
                    {
                        // --i keeps the index on the element that moved into the removed slot.
                        _pendingNotifications.RemoveAt(i);
                        --i;
                    }
                }

                gracePeriodCountdown = _gracePeriodCountdown;
                updateRequest = _updateRequest;
                isCriticalFeatureDelinquent = _isCriticalFeatureDelinquent;
            }

            // A negative countdown is normal operation, with at most one update request in flight.
            if (gracePeriodCountdown < 0)
            {
                // Check for license renewal.
                if (updateRequest == null)
                {
                    // A request is created only when none is in flight; an unfinished one is kept
                    // in _updateRequest and polled on the next tick.
                    updateRequest = _updateLicensesRequestFactory.CreateInstance();
                    _requestHandler.QueueRequest(updateRequest, /*scheduleExecution: */true);
                }

                if (updateRequest.GetState() == RequestState.Executed)
                {
                    // Renewal counts as successful only when the request threw nothing and
                    // reported no delinquent handles.
                    if ((updateRequest.GetException() == null) && (updateRequest.DelinquentHandles.Count == 0))
                    {
                        lock (_registrationLock)
                        {
                            // Success.
                            _lastDelinquentHandles = Array.Empty<DelinquentHandle>();
                            // Restores the 30 s period after a success that may have followed 1 s
                            // polling.
                            _renewalTimer.Change(30000, 30000);
                            _updateRequest = null;
                        }
                    }
                    else
                    {
                        // Try again in 1000 ms.
                        lock (_registrationLock)
                        {
                            // A failure starts the grace period: ticks become 1 s and the
                            // countdown starts at LigraceTime. While it is decremented, 300 ticks
                            // give about five minutes.
                            _renewalTimer.Change(1000, 1000);
                            _gracePeriodCountdown = LigraceTime;
                            _lastDelinquentHandles = updateRequest.DelinquentHandles;

                            // Every client gets the full countdown and the delinquent handles, and
                            // its entry goes into the pending list so later ticks collect its
                            // result.
                            foreach (LicensorClientEntry entry in _licensorClients.Values)
                            {
                                _pendingNotifications.Add(entry);
                                entry.NotifyRenewalFailure(_gracePeriodCountdown, _lastDelinquentHandles);
                                // With at least one client the merged result is at least Running,
                                // so FinalizerCalled can only come from the results collected at
                                // the top of this tick.
                                clientNotifiedSoFar = (NotifyRenewalFailureResult)Math.Max((uint)clientNotifiedSoFar, (uint)NotifyRenewalFailureResult.Running);
                            }

                            if (clientNotifiedSoFar == NotifyRenewalFailureResult.FinalizerCalled)
                            {
                                // The application DLL already finalized, no need to send further notifications.
                                _gracePeriodCountdown = 0;
                                _isCriticalFeatureDelinquent = false;
                                // Change(-1, -1) halts the timer, and the countdown of 0 makes
                                // HasGracePeriodExpired true.
                                _renewalTimer.Change(-1, -1);
                            }
                            else if (clientNotifiedSoFar > NotifyRenewalFailureResult.NotNotified)
                            {
                                // A notified client makes the countdown decrease on later ticks;
                                // with no client registered it stays at LigraceTime.
                                _isCriticalFeatureDelinquent = true;
                            }
                        }

                        // A new request is queued at once so the grace-period branch has one to
                        // poll. It is skipped after FinalizerCalled, because the timer is already
                        // halted.
                        if (clientNotifiedSoFar < NotifyRenewalFailureResult.FinalizerCalled)
                        {
                            // Recreate update request.
                            updateRequest = _updateLicensesRequestFactory.CreateInstance();
                            _requestHandler.QueueRequest(updateRequest, /*scheduleExecution: */true);

                            lock (_registrationLock)
                            {
                                _updateRequest = updateRequest;
                            }
                        }
                    }
                }
                else
                {
                    // The request hasn't finished: Try again in 1000 ms.
                    lock (_registrationLock)
                    {
                        // Stores a newly created request too, so the next tick polls it instead of
                        // creating another.
                        _updateRequest = updateRequest;
                        _renewalTimer.Change(1000, 1000);
                    }
                }
            }
            else if (gracePeriodCountdown > 0)
            {
                // In grace period.
                bool reacquireUpdateRequestIsExecuted = (updateRequest.GetState() == RequestState.Executed);
                bool recreateUpdateRequest;

                if (reacquireUpdateRequestIsExecuted)
                {
                    if ((updateRequest.GetException() == null) && (updateRequest.DelinquentHandles.Count == 0))
                    {
                        // Success: cancel grace period.
                        lock (_registrationLock)
                        {
                            // A successful renewal ends the grace period. Each client is told once
                            // through its worker, and the state returns to the values set in the
                            // constructor.
                            foreach (LicensorClientEntry entry in _licensorClients.Values)
                            {
                                entry.NotifyRenewed();
                            }

                            _lastDelinquentHandles = Array.Empty<DelinquentHandle>();
                            _isCriticalFeatureDelinquent = false;
                            _gracePeriodCountdown = -1;
                            _updateRequest = null;
                            _renewalTimer.Change(30000, 30000);
                        }

                        // Returns early so the countdown and notification code below does not run.
                        return;
                    }
                    else
                    {
                        // Renewal fails: restart grace period.
                        recreateUpdateRequest = true;
                    }
                }
                else
                {
                    recreateUpdateRequest = false;
                }

                // With a notified client the countdown drops by one per 1 s tick, e.g. 300 becomes
                // 299. Without one, a failed request only restarts it at LigraceTime, and an
                // unfinished request leaves everything unchanged.
                if (isCriticalFeatureDelinquent)
                {
                    --gracePeriodCountdown;
                }
                else if (reacquireUpdateRequestIsExecuted)
                {
                    gracePeriodCountdown = LigraceTime;
                }
                else
                {
                    return;
                }

                lock (_registrationLock)
                {
                    // Each tick that gets here resends the countdown to all clients. A worker
                    // still inside a client call picks up only the latest value when it returns,
                    // so intermediate values can be skipped.
                    _gracePeriodCountdown = gracePeriodCountdown;

                    foreach (LicensorClientEntry entry in _licensorClients.Values)
                    {
                        _pendingNotifications.Add(entry);
                        entry.NotifyRenewalFailure(_gracePeriodCountdown, _lastDelinquentHandles);
                        clientNotifiedSoFar = (NotifyRenewalFailureResult)Math.Max((uint)clientNotifiedSoFar, (uint)NotifyRenewalFailureResult.Running);
                    }

                    if (clientNotifiedSoFar == NotifyRenewalFailureResult.FinalizerCalled)
                    {
                        // The application DLL already finalized, no need to send further notifications.
                        _gracePeriodCountdown = 0;
                        _isCriticalFeatureDelinquent = false;
                        // Clearing recreateUpdateRequest keeps a request from being queued after
                        // the timer is halted.
                        recreateUpdateRequest = false;
                        _renewalTimer.Change(-1, -1);
                    }
                    else
                    {
                        // Each registered client pushes the merged value to at least Running, so
                        // this is false only when no client is registered.
                        _isCriticalFeatureDelinquent = (clientNotifiedSoFar > NotifyRenewalFailureResult.NotNotified);
                    }
                }

                // A failed request is replaced so the next tick has a fresh one to poll; an
                // unfinished one is kept.
                if (recreateUpdateRequest)
                {
                    // Recreate update request.
                    updateRequest = _updateLicensesRequestFactory.CreateInstance();
                    _requestHandler.QueueRequest(updateRequest, /*scheduleExecution: */true);

                    lock (_registrationLock)
                    {
                        _updateRequest = updateRequest;
                    }
                }
            }
            else
            {
                // A countdown of 0 means the grace period has expired, so the timer is halted and
                // no further requests or notifications follow.
                lock (_registrationLock)
                {
                    _renewalTimer.Change(-1, -1);
                }
            }
        }
    
        /// <summary>
        /// Start value of the countdown, decremented once per tick only while
        /// _isCriticalFeatureDelinquent is set.
        /// </summary>
        private const int LigraceTime = 300;                             // 300 * 1000 ms = 5 min.
        /// <summary>
        /// Delivers notifications to one client on a thread-pool worker so the timer callback never
        /// waits on the client. Callers write the newest state into fields and pulse the worker,
        /// which sends only the latest value it finds. _graceTimeSeconds doubles as the command: -2
        /// cancels, -1 sends a renewal notice, and 0 or more sends a failure notice. The worker
        /// ends after -1, -2, or any value of 0 or less.
        /// </summary>
        private class LicensorClientEntry
        {
            public LicensorClientEntry(ILicensorClient client)
            {
                _client          = client;
                _entryLock       = new object();
                // Overwritten before any worker reads it, because the worker is only started while
                // the caller holds _entryLock and writes new values.
                _graceTimeSeconds = 0;
                _taskRunning     = false;
                _taskWaiting     = false;
                _notifyResult    = NotifyRenewalFailureResult.NotNotified;
            }

            /// <summary>
            /// Starting the worker first is harmless, since the worker needs _entryLock, which this
            /// caller holds until the new values are written. _notifyResult stays Running until the
            /// worker publishes the client's answer, which keeps the entry in the service's pending
            /// list.
            /// </summary>
            public void NotifyRenewalFailure(int graceTime, IList<DelinquentHandle> delinquentHandles)
            {
                lock (_entryLock)
                {
                    StartNotificationTask();

                    _delinquentHandles  = delinquentHandles;
                    _notifyResult  = NotifyRenewalFailureResult.Running;

                    if (_graceTimeSeconds != graceTime)
                    {
                        _graceTimeSeconds = graceTime;
                    }

                    // Pulse matters only while the worker sits in Monitor.Wait; a worker busy
                    // calling the client rereads the field when it returns.
                    if (_taskWaiting)
                    {
                        // Wake up task to notify about the new value.
                        Monitor.Pulse(_entryLock);
                    }
                }
            }

            public NotifyRenewalFailureResult GetNotifyRenewalFailureResult()
            {
                NotifyRenewalFailureResult result;
                lock (_entryLock)
                {
                    result = _notifyResult;
                }
                return result;
            }

            /// <summary>
            /// Sets -1 so the worker calls NotifyLicenseRenewed once and ends. A worker is started
            /// even if none was running.
            /// </summary>
            public void NotifyRenewed()
            {
                lock (_entryLock)
                {
                    StartNotificationTask();

                    _delinquentHandles    = Array.Empty<DelinquentHandle>();
                    _graceTimeSeconds  = -1;
                    _notifyResult  = NotifyRenewalFailureResult.NotNotified;

                    if (_taskWaiting)
                    {
                        // Wake up task to notify about the new state.
                        Monitor.Pulse(_entryLock);
                    }
                }
            }

            /// <summary>
            /// Does nothing when no worker is running. Otherwise -2 makes the worker exit at its
            /// next check without another client call.
            /// </summary>
            public void CancelNotification()
            {
                lock (_entryLock)
                {
                    if (_taskRunning)
                    {
                        _delinquentHandles    = Array.Empty<DelinquentHandle>();
                        _graceTimeSeconds  = -2;

                        if (_taskWaiting)
                        {
                            // Wake up task to notify about the new state.
                            Monitor.Pulse(_entryLock);
                        }
                    }
                }
            }

            /// <summary>
            /// The worker holds _entryLock except while it waits or calls the client.
            /// cachedCounterState remembers the last value handled, so a wake-up without a new
            /// value goes back to waiting.
            /// </summary>
            private void NotificationTask(object state)
            {
                int cachedCounterState  = -3;           // Init to something else than any grace time value
                NotifyRenewalFailureResult result = NotifyRenewalFailureResult.NotNotified;

                lock (_entryLock)
                {
                    try
                    {
                        for (;;)
                        {
                            int counterState  = _graceTimeSeconds;

                            if (cachedCounterState == counterState)
                            {
                                // Wait for wake-up.
                                _taskWaiting = true;
                                // Wait releases _entryLock until a Pulse, letting the notify
                                // methods write new values meanwhile.
                                Monitor.Wait(_entryLock);
                                _taskWaiting = false;
                                continue;
                            }

                            // -2 exits without calling the client and without changing
                            // _notifyResult.
                            if (counterState == -2)
                            {
                                break;
                            }

                            cachedCounterState = counterState;
                            IList<DelinquentHandle> delinquentHandles = _delinquentHandles;

                            // The lock is released during the client call so the service can post
                            // newer values and read results meanwhile. The Enter in finally takes
                            // it back on every path, so the surrounding lock block releases a lock
                            // it holds.
                            Monitor.Exit(_entryLock);
                            try
                            {
                                if (cachedCounterState == -1)
                                {
                                    result = NotifyRenewalFailureResult.NotNotified;
                                    _client.NotifyLicenseRenewed();
                                    break;
                                }
                                else
                                {
                                    // The client's answer is what the timer callback merges; for
                                    // example, FinalizerCalled makes the service set the countdown
                                    // to 0 and halt its timer.
                                    result = _client.NotifyLicenseRenewalFailed(cachedCounterState, delinquentHandles);
                                }

                                // 0 is the last failure notice; the worker ends after sending it,
                                // so the expiry is reported once.
                                if (cachedCounterState <= 0)
                                {
                                    // Abort notification task.
                                    break;
                                }
                            }
                            finally
                            {
                                Monitor.Enter(_entryLock);

                                // Published under the lock, where GetNotifyRenewalFailureResult
                                // reads it.
                                _notifyResult = result;
                            }
                        }
                    }
                    finally
                    {
                        // Cleared under the lock on every exit path, so the next notify call
                        // starts a fresh worker.
                        _taskRunning = false;
                    }
                }
            }

            /// <summary>
            /// Callers already hold _entryLock, and the lock is reentrant, so the new worker cannot
            /// enter its loop before they finish writing.
            /// </summary>
            private void StartNotificationTask()
            {
                lock (_entryLock)
                {
                    if (!_taskRunning)
                    {
                        ThreadPool.QueueUserWorkItem(NotificationTask);
                        _taskRunning = true;
                    }
                }
            }

            private ILicensorClient _client;
            private object _entryLock;
            private int _graceTimeSeconds;
            private IList<DelinquentHandle> _delinquentHandles;
            private NotifyRenewalFailureResult _notifyResult;
            /// <summary>
            /// _taskRunning prevents a second worker. _taskWaiting tells the notify methods that
            /// the worker is in Monitor.Wait and needs a Pulse.
            /// </summary>
            private bool _taskRunning;
            private bool _taskWaiting;

        } // LicensorClientEntry

        /// <summary>
        /// Guards the client table, the pending list, the current request, the countdown, the
        /// delinquency flag and handles, and the period changes the callback makes to the timer.
        /// </summary>
        private object _registrationLock;
        private Dictionary<ILicensorClient, LicensorClientEntry> _licensorClients;
        /// <summary>
        /// Entries whose result is still collected each tick. An entry is added again on each
        /// notification round, so it may appear several times until its result is no longer
        /// Running.
        /// </summary>
        private List<LicensorClientEntry> _pendingNotifications;
        private Timer _renewalTimer;
        private IUpdateLicensesRequest _updateRequest;
        /// <summary>
        /// -1 means no grace period, a positive value counts the remaining 1 s ticks, and 0 means
        /// the grace period has expired.
        /// </summary>
        private int _gracePeriodCountdown;
        /// <summary>
        /// Set when the last notification round reached a client; only then does the grace
        /// countdown decrease.
        /// </summary>
        private bool _isCriticalFeatureDelinquent;
        /// <summary>
        /// Handles from the last failed request, resent to the clients with each countdown value.
        /// </summary>
        private IList<DelinquentHandle> _lastDelinquentHandles;
        private IRequestHandler _requestHandler;
        private IFactory<IUpdateLicensesRequest> _updateLicensesRequestFactory;

    } // RenewalService
}
