using System;
using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor
{
	/// <summary>
	/// A client holding a lease on a license, as the native client record gives it.
	/// </summary>
	internal class ClientInfo : IClientInfoImpl
	{
		private ILicenseInfo _license;
		private NativeClientInfo _nativeInfo;

		/// <summary>
		/// The properties below read the stored native record, so call this before reading any of
		/// them.
		/// </summary>
		public virtual void Initialize(ILicenseInfo license, ref NativeClientInfo nativeInfo)
		{
			_license = license;
			_nativeInfo = nativeInfo;
		}

		public virtual ILicenseInfo License => _license;

		public virtual string HostName => _nativeInfo.HostName;

		public virtual string UserName => _nativeInfo.UserName;

		public virtual DateTime LeaseStart => _nativeInfo.LeaseStart;

		public virtual DateTime LeaseEnd => _nativeInfo.LeaseEnd;

		/// <summary>
		/// A commuter client is one whose native record marks it as holding a borrowed license.
		/// </summary>
		public virtual bool IsCommuterClient => _nativeInfo.HasBorrowedLicense;
	}
}

namespace TelveVo.Licensor.Internal
{
	[Export(typeof(IFactory<IClientInfoImpl>))]
	internal class ClientInfoFactory : IFactory<IClientInfoImpl>
	{
		/// <summary>
		/// Returns an instance that has not been initialized; the caller must call Initialize
		/// before using it.
		/// </summary>
		public virtual IClientInfoImpl CreateInstance() => new ClientInfo();
	}
}
