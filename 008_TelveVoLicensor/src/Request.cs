/*
 * Runs one unit of work and lets other threads wait for it. A request moves through RequestState
 * values set by SetState, SetError or Execute, and _lock guards the state together with a lazily
 * made manual-reset event that is set when the request leaves Executing or Queued. Execute runs
 * the subclass's DoRequest and keeps any exception for GetException instead of throwing it. Static
 * helpers turn numeric result codes into typed exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace TelveVo.Licensor
{
	internal abstract class Request : IDisposable
	{
		/// <summary>
		/// Guards _requestState, writes of _licenseException and the _completedEvent reference.
		/// </summary>
		private object _lock;
		private RequestState _requestState;
		private Exception _licenseException;
		/// <summary>
		/// Made only when someone waits in an active state; while null, SetState and SetError have
		/// nothing to signal.
		/// </summary>
		private EventWaitHandle _completedEvent;
		protected abstract void DoRequest();

		/// <summary>
		/// Codes are tested in a fixed order and the first match picks the exception type and
		/// message id; 0 yields null, and a code no branch names becomes LicenseSystemException
		/// with the code formatted into message 114.
		/// </summary>
		public static Exception MakeError(uint code)
		{
			Exception result;
			if (code == 0)
			{
				result = null;
			}
			else
			{
				if (code == 3355447309u)
				{
					result = new LicenseExpiredException(I18n.GetString(102u));
				}
				else
				{
					if (code == 37u)
					{
						result = new EvaluationLicenseExhaustedException(I18n.GetString(103u));
					}
					else
					{
						if (code == 205 || code == 187)
						{
							result = new LicenseDeactivatedException(I18n.GetString(145u));
						}
						else if (code == 105)
						{
							result = new LicenseDeactivatedException(I18n.GetString(146u));
						}
						else
						{
							if (code == 36)
							{
								result = new ComputerIdMismatchException(I18n.GetString(104u));
							}
							else
							{
								// These codes give InvalidLicenseException; 4096, 1, 18 and
								// 3355447302 have their own message ids, and the rest format the
								// code into message 105.
								bool flag = code == 3355447298u || code == 3355447300u || code == 3355447301u || code == 3355447302u || code == 1 || code == 6 || code == 15 || code == 18 || code == 26 || code == 23 || code == 62 || code == 63 || code == 3355447308u || code == 16 || code == 19 || code == 20 || code == 24 || code == 27 || code == 28 || code == 4096;
								if (flag)
								{
									bool flag2 = code == 4096;
									string @string;
									if (flag2)
									{
										@string = I18n.GetString(134u);
									}
									else
									{
										bool flag3 = code == 1;
										if (flag3)
										{
											@string = I18n.GetString(115u);
										}
										else
										{
											bool flag4 = code == 18;
											if (flag4)
											{
												@string = I18n.GetString(133u);
											}
											else
											{
												bool flag5 = code == 3355447302u;
												if (flag5)
												{
													@string = I18n.GetString(131u);
												}
												else
												{
													@string = string.Format(I18n.GetString(105u), code);
												}
											}
										}
									}
									result = new InvalidLicenseException(@string);
								}
								else
								{
									// Codes 3, 5 and 3355447304 have their own messages here; the
									// other server codes format the code into message 109.
									bool flag6 = code == 82 || code == 5 || code == 14 || code == 3 || code == 25 || code == 3355447304u || code == 17 || code == 75;
									if (flag6)
									{
										string string2;
										bool flag7 = code == 3;
										if (flag7)
										{
											string2 = I18n.GetString(106u);
										}
										else
										{
											bool flag8 = code == 5;
											if (flag8)
											{
												string2 = I18n.GetString(107u);
											}
											else
											{
												bool flag9 = code == 3355447304u;
												if (flag9)
												{
													string2 = I18n.GetString(108u);
												}
												else
												{
													string2 = string.Format(I18n.GetString(109u), code);
												}
											}
										}
										result = new LicenseServerException(string2);
									}
									else
									{
										bool flag10 = code == 197;
										if (flag10)
										{
											result = new CodeErrorException(I18n.GetString(111u));
										}
										else
										{
											// The mask test matches any code whose bits 8 to 15
											// equal 0x11, e.g. 4400 (0x1130) & 65280 gives 4352;
											// the low byte and bits above 15 are ignored.
											bool flag11 = code == 84 || code == 202 || code == 199 || (code & 65280u) == 4352u;
											if (flag11)
											{
												result = new CodeErrorException(I18n.GetString(112u));
											}
											else
											{
												bool flag12 = code == 203 || code == 110 || code == 117 || code == 112;
												if (flag12)
												{
													result = new LicenseInUseException(I18n.GetString(113u));
												}
												else
												{
													bool flag13 = code == 125 || code == 126 || code == 127;
													if (flag13)
													{
														result = new NotSupportedByLicenseException(I18n.GetString(127u));
													}
													else
													{
														bool flag14 = code == 77;
														if (flag14)
														{
															result = new CommuterLicensesNotAvailableException(I18n.GetString(136u));
														}
														else
														{
															bool flag15 = code == 150;
															if (flag15)
															{
																result = new LicenseSystemException(I18n.GetString(137u));
															}
															else if (code == 8193)
															{
																result = new LicenseSystemException(I18n.GetString(147u));
															}
															else
															{
																string string3 = string.Format(I18n.GetString(114u), code);
																result = new LicenseSystemException(string3);
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Returns normally for code 0 and throws the MakeError exception for every other code.
		/// </summary>
		public static void ProcessError(uint code)
		{
			Exception ex = Request.MakeError(code);
			bool flag = ex != null;
			if (flag)
			{
				throw ex;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool IsErrorLicenseSpecific(uint code)
		{
			return code == 3355447309u || code == 37u || code == 205 || code == 187 || code == 105 || code == 36 || code == 3355447298u || code == 3355447300u || code == 3355447301u || code == 3355447302u || code == 1 || code == 6 || code == 15 || code == 18 || code == 26 || code == 23 || code == 62 || code == 63 || code == 3355447308u || code == 16 || code == 19 || code == 20 || code == 24 || code == 27 || code == 28 || code == 4096 || code == 203 || code == 110 || code == 117 || code == 112;
		}

		public Request()
		{
			_lock = new object();
			_requestState = RequestState.Created;
			_completedEvent = null;
		}

		private void DisposeCompletedEvent()
		{
			EventWaitHandle completedEvent = this._completedEvent;
			if (completedEvent != null)
			{
				completedEvent.Dispose();
				this._completedEvent = null;
			}
		}

		public RequestState GetState()
		{
			Monitor.Enter(_lock);
			RequestState requestState;
			try
			{
				requestState = _requestState;
			}
			finally
			{
				Monitor.Exit(_lock);
			}
			return requestState;
		}

		public Exception GetException()
		{
			// Read without _lock; after WaitForCompletion returns it gives the exception SetError
			// stored, or null if none was set.
			return _licenseException;
		}

		/// <summary>
		/// Errors from DoRequest are stored rather than thrown, and the state always ends as
		/// Executed, so waiters are released either way.
		/// </summary>
		public void Execute()
		{
			try
			{
				try
				{
					DoRequest();
				}
				catch (Exception exception)
				{
					SetError(exception);
				}
			}
			finally
			{
				SetState(RequestState.Executed);
			}
		}

		/// <summary>
		/// Blocks until the request completes; it returns at once if it is already completed and
		/// throws InvalidOperationException while it is still Created.
		/// </summary>
		public void WaitForCompletion()
		{
			Monitor.Enter(_lock);
			WaitHandle waitHandle = null;
			try
			{
				RequestState requestState = _requestState;
				switch (requestState)
				{
				case RequestState.Executing:
				case RequestState.Queued:
					{
						// An existing event is reset so the wait cannot return on a signal left
						// over from before the request became active again.
						EventWaitHandle completedEvent = _completedEvent;
						if (completedEvent == null)
						{
							_completedEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
						}
						else
						{
							completedEvent.Reset();
						}
						waitHandle = _completedEvent;
						break;
					}
				case RequestState.Executed:
					{
						waitHandle = null;
						break;
					}
				default:
					{
						throw new InvalidOperationException();
					}
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}

			// The state is rechecked after each wake because the event is also set when the
			// request leaves the active states for a state other than Executed; only Executed ends
			// the loop.
			if (waitHandle != null)
			{
				while (true)
				{
					try
					{
						waitHandle.WaitOne();
					}
					catch (ObjectDisposedException)
					{
						break;
					}
					catch (AbandonedMutexException)
					{
						break;
					}
					Monitor.Enter(_lock);
					try
					{
						if (_requestState == RequestState.Executed)
						{
							break;
						}
					}
					finally
					{
						Monitor.Exit(_lock);
					}
				}
			}
		}

		public void Close()
		{
			Monitor.Enter(_lock);
			try
			{
				// Only the event is released; the request state and stored exception stay, and a
				// later WaitForCompletion makes a new event.
				EventWaitHandle completedEvent = _completedEvent;
				if (completedEvent != null)
				{
					completedEvent.Close();
					_completedEvent = null;
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		/// <summary>
		/// The event changes only when the request crosses between active (Executing or Queued)
		/// and inactive: leaving active sets it, and entering active resets it.
		/// </summary>
		public void SetState(RequestState state)
		{
			Monitor.Enter(_lock);
			try
			{
				RequestState requestState = _requestState;
				bool wasActive = requestState == RequestState.Executing || requestState == RequestState.Queued;
				bool isActive = state == RequestState.Executing || state == RequestState.Queued;
				_requestState = state;
				EventWaitHandle completedEvent = _completedEvent;
				// Example: Queued to Executing keeps both active and leaves the event alone;
				// Executing to Executed sets it; Executed to Queued resets it for the next wait.
				if (completedEvent != null && wasActive != isActive)
				{
					if (wasActive)
					{
						completedEvent.Set();
					}
					else
					{
						completedEvent.Reset();
					}
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		/// <summary>
		/// Always marks the request Executed and signals waiters, whatever the previous state was.
		/// </summary>
		public void SetError(Exception exception)
		{
			Monitor.Enter(_lock);
			try
			{
				_requestState = RequestState.Executed;
				_licenseException = exception;
				EventWaitHandle completedEvent = _completedEvent;
				if (completedEvent != null)
				{
					completedEvent.Set();
				}
			}
			finally
			{
				Monitor.Exit(_lock);
			}
		}

		/// <summary>
		/// With disposing false nothing is released.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeCompletedEvent();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
