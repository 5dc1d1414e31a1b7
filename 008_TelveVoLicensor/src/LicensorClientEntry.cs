/*
 * Delivers renewal outcomes to one client on a thread-pool task, so the notify methods do not call
 * the client themselves. NotifyRenewalFailure, NotifyRenewed and CancelNotification store a grace
 * time and handle list under _entryLock, start the task if none runs, and pulse it if it is
 * waiting. The task calls the client only when the stored grace time differs from the last one it
 * acted on, and -1 means renewed while -2 means stop. GetNotifyRenewalFailureResult shows
 * kRenewFailure as soon as a failure is noted, then whatever the client's call returned.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Threading;

namespace TelveVo.Licensor
{
	internal class LicensorClientEntry
	{
		private ILicensorClient _client;
		private object _entryLock;
		private int _graceTimeSeconds;
		private IList<DelinquentHandle> _delinquentHandles;
		private NotifyRenewalFailureResult _notifyResult;
		private bool _taskRunning;
		private bool _taskWaiting;
		
		public LicensorClientEntry(ILicensorClient client)
		{
			_client = client;
			_entryLock = new object();
			_graceTimeSeconds = 0;
			_taskRunning = false;
			_taskWaiting = false;
			_notifyResult = NotifyRenewalFailureResult.kRenewOk;
		}
		
		public void NotifyRenewalFailure(int graceTime, IList<DelinquentHandle> delinquentHandles)
		{
			Monitor.Enter(_entryLock);
			
			try
			{
				// Starting the task first still lets it see the new fields, because it needs
				// _entryLock, which this thread holds until the method returns.
				StartNotificationTask();
				
				_delinquentHandles = delinquentHandles;
				_notifyResult = NotifyRenewalFailureResult.kRenewFailure;
				
				if (_graceTimeSeconds != graceTime)
				{
					_graceTimeSeconds = graceTime;
				}
				
				if (_taskWaiting)
				{
					Monitor.Pulse(_entryLock);
				}
			}
			finally
			{
				Monitor.Exit(_entryLock);
			}
		}
		
		public NotifyRenewalFailureResult GetNotifyRenewalFailureResult()
		{
			Monitor.Enter(_entryLock);
			
			NotifyRenewalFailureResult notifyResult;
			
			try
			{
				notifyResult = _notifyResult;
			}
			finally
			{
				Monitor.Exit(_entryLock);
			}
			
			return notifyResult;
		}
		
		public void NotifyRenewed()
		{
			Monitor.Enter(_entryLock);
			
			try
			{
				StartNotificationTask();
				
				_delinquentHandles = Array.Empty<DelinquentHandle>();
				
				_graceTimeSeconds = -1;
				_notifyResult = NotifyRenewalFailureResult.kRenewOk;
				
				if (_taskWaiting)
				{
					Monitor.Pulse(_entryLock);
				}
			}
			finally
			{
				Monitor.Exit(_entryLock);
			}
		}
		
		public void CancelNotification()
		{
			Monitor.Enter(_entryLock);
			
			try
			{
				if (_taskRunning)
				{
					_delinquentHandles = Array.Empty<DelinquentHandle>();
					
					_graceTimeSeconds = -2;
					
					if (_taskWaiting)
					{
						Monitor.Pulse(_entryLock);
					}
				}
			}
			finally
			{
				Monitor.Exit(_entryLock);
			}
		}
		
		private void NotificationTask(object state)
		{
			// Starts at -3 so the first pass acts on the stored value unless that value is itself
			// -3.
			int localGraceTimeSeconds = -3;
			NotifyRenewalFailureResult newResult = default(NotifyRenewalFailureResult);
			
			Monitor.Enter(_entryLock);
			
			try
			{
				int graceTimeSeconds;
				
				while (true)
				{
					graceTimeSeconds = _graceTimeSeconds;
					
					// Example: after a failure with 30 the client is called, 30 > 0 loops back,
					// and the task sleeps here until a different value arrives; a repeat call with
					// 30 wakes it but delivers nothing new.
					if (localGraceTimeSeconds == graceTimeSeconds)
					{
						_taskWaiting = true;
						Monitor.Wait(_entryLock);
						_taskWaiting = false;
						continue;
					}
					
					if (graceTimeSeconds == -2)
					{
						break;
					}
					
					localGraceTimeSeconds = graceTimeSeconds;
					
					IList<DelinquentHandle> localDelinquentHandles = _delinquentHandles;
					
					// The lock is released around the client call; the finally below takes it back
					// on every exit, including continue, break and a throw.
					Monitor.Exit(_entryLock);

					try
					{
						if (localGraceTimeSeconds == -1)
						{
							newResult = NotifyRenewalFailureResult.kRenewOk;
							
							_client.NotifyLicenseRenewed();
							
							break;
						}

						newResult = _client.NotifyLicenseRenewalFailed(localGraceTimeSeconds, localDelinquentHandles);
						
						// A positive grace time keeps the task alive for later changes; zero or
						// less ends it after this one call.
						if (localGraceTimeSeconds > 0)
						{
							continue;
						}

						break;
					}
					finally
					{
						Monitor.Enter(_entryLock);
						_notifyResult = newResult;
					}
				}
			}
			finally
			{
				_taskRunning = false;
				Monitor.Exit(_entryLock);
			}
		}
		
		private void StartNotificationTask()
		{
			Monitor.Enter(_entryLock);
			
			try
			{
				if (!_taskRunning)
				{
					ThreadPool.QueueUserWorkItem(NotificationTask);
					
					_taskRunning = true;
				}
			}
			finally
			{
				Monitor.Exit(_entryLock);
			}
		}
	}
}
