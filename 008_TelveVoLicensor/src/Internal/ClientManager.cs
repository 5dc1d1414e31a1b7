using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Threading;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	internal enum RegisterAction
	{
		Register,
		Unregister
	}

	internal struct PendingRegistration
	{
		public RegisterAction Action;
		public string FeatureName;
		public string FeatureVersion;
		public ILicenseClient Client;

		public PendingRegistration(RegisterAction action, string featureName, string featureVersion, ILicenseClient client)
		{
			Action = action;
			FeatureName = featureName;
			FeatureVersion = featureVersion;
			Client = client;
		}
	}

	/// <summary>
	/// Registry of the license clients (License objects) per feature: asks them whether an
	/// operation may go ahead and tells them when it starts and completes.
	/// </summary>
	[Export(typeof(IClientManager))]
	internal class ClientManager : IClientManager
	{
	    private readonly Object _registrationLock = new object();
	    private readonly Dictionary<String, List<ILicenseClient>> _registeredClients = new Dictionary<String, List<ILicenseClient>>();
	    private readonly Dictionary<String, int> _nullRegisteredClients = new Dictionary<string, int>();
	    private readonly List<PendingRegistration> _pendingRegistrations = new List<PendingRegistration>();
        private bool _notifyingClients = false;
        /// <summary>
        /// Applies registrations deferred during a notification, in the order they were made. It
        /// returns without doing anything if a notification is still in progress.
        /// </summary>
        private void ProcessPendingRegistrations()
		{
			// This should only be called by NotifyOperationStart or NotifyOperationComplete that have already
			// locked the _registrationLock monitor....
			Monitor.Enter(_registrationLock);
			try
			{
				if (_notifyingClients)
				{
					// Nested notifications are not supported...
					return;
				}
				foreach (var pr in _pendingRegistrations)
				{
					if (pr.Action == RegisterAction.Register)
					{
						RegisterClient(pr.FeatureName, pr.FeatureVersion, pr.Client);
					}
					else
					{
						UnregisterClient(pr.FeatureName, pr.FeatureVersion, pr.Client);
					}
				}
				// Cleared only after every deferred action has run, so none is lost.
				_pendingRegistrations.Clear();
			}
			finally
			{
				Monitor.Exit(_registrationLock);
			}
		}
        /// <summary>
        /// Registrations are keyed by "name,version", for example "Editor,2.0". A null client is
        /// counted rather than stored, and each null registration adds one to that key's count.
        /// </summary>
        public virtual void RegisterClient(String featureName, String featureVersion, ILicenseClient client)
        {
            Monitor.Enter(_registrationLock);
            try
            {
                // The client lists are being enumerated during a notification, and changing them
                // would break that foreach. The request is deferred to
                // ProcessPendingRegistrations.
                if (_notifyingClients)
                {
                    // Cannot register while notifications are being sent
                    _pendingRegistrations.Add(new PendingRegistration(RegisterAction.Register, featureName, featureVersion, client));
                    return;
                }
                // Commas are not escaped, so a name or version that contains a comma can produce
                // the same key as another pair.
                String combo = featureName + "," + featureVersion;


				if (client == null)
				{
					int regCount = _nullRegisteredClients.ContainsKey(combo) ? _nullRegisteredClients[combo] : 0;
					_nullRegisteredClients[combo] = regCount + 1;
				}
				else
				{
					List<ILicenseClient> clients = null;
                    if (_registeredClients.ContainsKey(combo))
                    {
						clients = _registeredClients[combo];
					}
					else
					{
						clients = new List<ILicenseClient>();
						_registeredClients.Add(combo, clients);
					}
					// The same client can be added more than once and will then be notified once
					// per registration.
					clients.Add(client);
				}
			}
			finally
            {
				Monitor.Exit(_registrationLock);
			}
		}
        public virtual void UnregisterClient(String featureName, String featureVersion, ILicenseClient client)
		{
			Monitor.Enter(_registrationLock);
			try
			{
				if (_notifyingClients)
				{
					// Cannot register while notifications are being sent
					_pendingRegistrations.Add(new PendingRegistration(RegisterAction.Unregister, featureName, featureVersion, client));
					return;
				}
                String combo = featureName + "," + featureVersion;

                // Each null unregistration takes one off the count, and the key is removed when it
                // reaches zero.
                if (client == null)
                {
                    if (_nullRegisteredClients.ContainsKey(combo))
                    {
                        int regCount = _nullRegisteredClients[combo];
                        if (regCount > 1)
                        {
                            _nullRegisteredClients[combo] = regCount - 1;
                        }
                        else
                        {
                            _nullRegisteredClients.Remove(combo);
                        }
                    }
                }
				else if (_registeredClients.ContainsKey(combo))
				{
					// List.Remove takes out only the first match, so a client registered twice
					// needs two unregistrations.
					_registeredClients[combo].Remove(client);
				}
			}
			finally
			{
				Monitor.Exit(_registrationLock);
			}
		}
        /// <summary>
        /// Asks the registered clients whether an operation may go ahead. The first refusal ends
        /// the query with false. If only null registrations exist for the key, the answer is false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool QueryOperation(String featureName, String featureVersion, LicenseOperation operation)
        {
            bool result = true;
            Monitor.Enter(_registrationLock);
            try
            {
                // Set before any client callback so that registrations made from inside a callback
                // are deferred. It is cleared in finally even if a client throws.
                _notifyingClients = true;
                result = true;
                try
                {
                    String combo = featureName + "," + featureVersion;

                    if (_registeredClients.ContainsKey(combo))
                    {
                        List<ILicenseClient> clients = _registeredClients[combo];
                        foreach (var client in clients)
                        {
							if (!client.QueryOperation(featureName, featureVersion, operation))
							{
								result = false;
								break;
							}
						}
                    }
					else if (_nullRegisteredClients.ContainsKey(combo))
					{
						result = _nullRegisteredClients[combo]> 0? false : result;
					}
				}
                finally
                {
                    _notifyingClients = false;
                    // Runs after the flag is cleared, otherwise ProcessPendingRegistrations would
                    // return without doing anything.
                    ProcessPendingRegistrations();
                }

            }
            finally
            {
                Monitor.Exit(_registrationLock);
            }

            return result;
        }
        public virtual void NotifyOperationStart(String featureName, String featureVersion, LicenseOperation operation)
        {
            NotifyClients(featureName, featureVersion, client => client.DoOperation(featureName, featureVersion, operation));
        }

        /// <summary>
        /// Calls each client registered for the feature; registrations made meanwhile are applied
        /// afterwards.
        /// </summary>
        private void NotifyClients(String featureName, String featureVersion, Action<ILicenseClient> notify)
        {
            Monitor.Enter(_registrationLock);
            try
            {
                _notifyingClients = true;
                try
                {
                    String combo = featureName + "," + featureVersion;

                    if (_registeredClients.ContainsKey(combo))
                    {
                        List<ILicenseClient> clients = _registeredClients[combo];
                        foreach (var client in clients)
                        {
                            notify(client);
                        }
                    }
                }
                finally
                {
                    _notifyingClients = false;
                    ProcessPendingRegistrations();
                }

            }
            finally
            {
                Monitor.Exit(_registrationLock);
            }
        }
        /// <summary>
        /// This overload raises the event instead of calling registered clients. The handler
        /// is copied first so a concurrent unsubscribe cannot null it between the check and the
        /// call.
        /// </summary>
        public virtual void NotifyOperationStart(LicenseOperation operation)
        {
            var handler = OperationStarting;
            var ev = new OperationEventArgs(operation);
            handler?.Invoke(this, ev);
        }


        public virtual void NotifyOperationComplete(String featureName, String featureVersion, LicenseOperation operation)
        {
            NotifyClients(featureName, featureVersion, client => client.OperationDone(featureName, featureVersion, operation));
        }
        public virtual void NotifyOperationComplete(LicenseOperation operation)
        {
            var handler = OperationCompleted;
            var ev = new OperationEventArgs(operation);
            handler?.Invoke(this, ev);
        }
        public virtual event EventHandler<OperationEventArgs> OperationStarting;
        public virtual event EventHandler<OperationEventArgs> OperationCompleted;
	}
}
