/*
 * Base for detail panes tied to a LicenseServerViewModel. The parameterless Refresh fetches data
 * through Parent.TryGetData and passes it to the subclass's Refresh(LicenseData) only when it is
 * non-null. Message box requests are forwarded to the parent.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using VcLicenseServerData;

namespace VcLicenseManager.ViewModel
{
	abstract class DetailsViewModel : InteractiveViewModel
	{
		public DetailsViewModel(LicenseServerViewModel parent)
		{
			Parent = parent;
		}

		public LicenseServerViewModel Parent { get; private set; }

		public async Task Refresh()
		{
			var data = await Parent.TryGetData();
			if (data != null)
			{
				Refresh(data);
			}
		}

		public abstract void Refresh(LicenseData data);

		public override MessageBoxResult OnMessageBoxRequested(string message, string title, MessageBoxButton button, MessageBoxImage image)
		{
			return Parent.OnMessageBoxRequested(message, title, button, image);
		}
	}
}
