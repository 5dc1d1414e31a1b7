using System;
using System.IO.Compression;
using System.Runtime.InteropServices;

namespace TelveVo.Licensor
{
	internal partial class I18n : IDisposable
	{
		private uint locale;
		private void ReleaseResources()
		{
		}
		/// <summary>
		/// ReleaseResources has an empty body, so disposing has no effect here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			bool flag = disposing;
			if (flag)
			{
				ReleaseResources();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
