namespace VcLicenseManager.ViewModel
{
	using System.Windows;

	/// <summary>
	/// A named, selectable view owned by the license server view model.
	/// </summary>
	internal class ViewViewModel
		: InteractiveViewModel
	{
		#region Fields

		private bool _isSelected;

		#endregion

		public LicenseServerViewModel Owner { get; private set; }
		public string Name { get; private set; }

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					OnPropertyChanged("IsSelected");
				}
			}
		}

		public ViewViewModel(LicenseServerViewModel owner, string name)
		{
			this.Owner = owner;
			this.Name = name;
			// Setting false on a new instance raises no event, because the field already defaults
			// to false.
			this.IsSelected = false;
		}

		/// <summary>
		/// Shim the request to the owner object.
		/// </summary>
		/// <param name="message"> Message to display to user. </param>
		/// <param name="title"> Title of message window. </param>
		/// <param name="button"> Buttons to display. </param>
		/// <param name="image"> Icon to display. </param>
		/// <returns> User selection. </returns>
		public override MessageBoxResult OnMessageBoxRequested(string message, string title, MessageBoxButton button, MessageBoxImage image)
		{
			// Message box requests go to the owner; Owner must not be null.
			return this.Owner.OnMessageBoxRequested(message, title, button, image);
		}
	}
}
