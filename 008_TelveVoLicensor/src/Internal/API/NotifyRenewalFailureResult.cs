namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// A licensor client's answer to a renewal failure notice. The renewal service combines the
	/// answers with Math.Max, so the order matters: not notified (or success), still running (or a
	/// critical feature is delinquent), and finalized (or the countdown is to be aborted).
	/// </summary>
	internal enum NotifyRenewalFailureResult : uint
	{
		NotNotified,
		Running,
		FinalizerCalled,

		Success = NotNotified,
		CriticalFeatureDelinquent = Running,
		ShouldAbortCountdown = FinalizerCalled
	}
}
