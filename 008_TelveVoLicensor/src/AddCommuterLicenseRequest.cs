/*
 * Carries a commuter license string for a request and reports, through a property marshalled as a
 * one-byte boolean, whether the license was added; that flag starts false.
 */
using System.Runtime.InteropServices;

namespace TelveVo.Licensor
{
	internal partial class AddCommuterLicenseRequest : Request
	{
		private string _commuterLicenseString;
		private bool _commuterLicenseWasAdded;
		public AddCommuterLicenseRequest(string commuterLicenseString)
		{
			bool constructed = false;
			try
			{
				_commuterLicenseString = commuterLicenseString;
				_commuterLicenseWasAdded = false;
				constructed = true;
			}
			finally
			{
				if (!constructed)
					base.Dispose(true);
			}
		}

		public bool CommuterLicenseWasAdded
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get { return _commuterLicenseWasAdded; }
		}
	}
}
