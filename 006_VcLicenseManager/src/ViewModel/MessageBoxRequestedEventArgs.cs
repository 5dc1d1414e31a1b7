namespace VcLicenseManager.ViewModel
{
	using System;
	using System.Windows;

	/// <summary>
	/// A view model's request for a message box; the listener shows it and puts the button the
	/// user chose in Result.
	/// </summary>
	internal class MessageBoxRequestedEventArgs
		: EventArgs
	{
		public MessageBoxRequestedEventArgs(string message, string title, MessageBoxButton button, MessageBoxImage image)
		{
			this.Message = message;
			this.Title = title;
			this.Button = button;
			this.Image = image;
			this.Result = MessageBoxResult.None;
		}

		public string Message { get; private set; }

		public string Title { get; private set; }

		public MessageBoxButton Button { get; private set; }

		public MessageBoxImage Image { get; private set; }

		public MessageBoxResult Result { get; set; }
	}
}
