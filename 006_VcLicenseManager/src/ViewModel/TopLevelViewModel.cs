namespace VcLicenseManager.ViewModel
{
	using System;
	using System.Windows;

	/// <summary>
	/// Base class for a window's view model: its message boxes go to the window through
	/// MessageBoxRequested.
	/// </summary>
	internal class TopLevelViewModel
		: InteractiveViewModel
	{
		#region Events

		/// <summary>
		/// Informs the parent that the view model should show a message box.
		/// </summary>
		public event EventHandler<MessageBoxRequestedEventArgs> MessageBoxRequested;

		#endregion

		/// <summary>
		/// Ask the listener to show a message box.
		/// </summary>
		/// <param name="message"> Text to display. </param>
		/// <param name="title"> Title of message box. </param>
		/// <param name="button"> Button combination to display. </param>
		/// <param name="image"> Message box icon. </param>
		/// <returns> User selection on which button was chosen. </returns>
		public override MessageBoxResult OnMessageBoxRequested(string message, string title, MessageBoxButton button, MessageBoxImage image)
		{
			MessageBoxResult result;

			// With no subscriber, the result is None, so callers must handle an unanswered
			// request.
			if (this.MessageBoxRequested != null)
			{
				MessageBoxRequestedEventArgs args = new MessageBoxRequestedEventArgs(message, title, button, image);

				this.MessageBoxRequested(this, args);
				// The handler sets Result on the args synchronously; its value is read only after
				// the event returns.
				result = args.Result;
			}
			else
			{
				result = MessageBoxResult.None;
			}

			return result;
		}
	}
}
