namespace VcLicenseManager.ViewModel
{
	using System;
	using System.Linq;

	/// <summary>
	/// Passes the property retrieved from/sent-to the savable layer to the application layer.
	/// </summary>
	internal class PropertyValueRequestedEventArgs
		: EventArgs
	{
		/// <summary>
		/// The property name is fixed at construction; only Value can be replaced by a handler.
		/// </summary>
		public PropertyValueRequestedEventArgs(string propertyName, object value)
		{
			this.PropertyName = propertyName;
			this.Value = value;
		}

		public string PropertyName { get; private set; }

		public object Value { get; set; }
	}
}
