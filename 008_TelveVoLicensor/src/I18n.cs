using System;
using System.Globalization;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Threading;

namespace TelveVo.Licensor
{
	internal partial class I18n : IDisposable
	{
		private uint locale;

		/// <summary>
		/// Remembers the UI culture of the thread that makes the object, e.g. the one queueing a
		/// request.
		/// </summary>
		public I18n()
		{
			locale = (uint)Thread.CurrentThread.CurrentUICulture.LCID;
		}

		/// <summary>
		/// Gives the calling thread (the one running the requests) the remembered UI culture; a
		/// culture with no locale id of its own is left as it is.
		/// </summary>
		public void SetLocale()
		{
			try
			{
				Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo((int)locale);
			}
			catch (CultureNotFoundException)
			{
			}
		}

		/// <summary>
		/// The message texts are not part of this code, so a message is given by its id.
		/// </summary>
		public static string GetString(uint id)
		{
			return id.ToString(CultureInfo.InvariantCulture);
		}
		private void ReleaseResources()
		{
		}
		/// <summary>
		/// ReleaseResources has an empty body, so disposing has no effect here.
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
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
