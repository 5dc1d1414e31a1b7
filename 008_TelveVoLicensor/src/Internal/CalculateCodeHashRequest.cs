using System.ComponentModel.Composition;
using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// The hash the native module computes for a license code, the one the store keys codes by.
	/// </summary>
	internal class CalculateCodeHashRequest : Request, ICalculateCodeHashRequest
	{
		private readonly INativeFeaturesApi _nativeFeaturesApi;
		private string _licenseCode;
		private string _hash;

		public CalculateCodeHashRequest(INativeFeaturesApi nativeFeaturesApi)
		{
			_nativeFeaturesApi = nativeFeaturesApi;
		}

		public virtual string LicenseCode { get => _licenseCode; set => _licenseCode = value; }

		/// <summary>
		/// Null until the request has run.
		/// </summary>
		public virtual string Hash => _hash;

		/// <summary>
		/// No license store is selected here; the hash comes from the native module alone.
		/// </summary>
		protected override void DoRequest()
		{
			_hash = _nativeFeaturesApi.ComputeLicenseHash(_licenseCode);
		}
	}

	[Export(typeof(IFactory<ICalculateCodeHashRequest>))]
	internal class CalculateCodeHashRequestFactory : IFactory<ICalculateCodeHashRequest>
	{
		[Import] private INativeFeaturesApi _nativeFeaturesApi;

		public virtual ICalculateCodeHashRequest CreateInstance() => new CalculateCodeHashRequest(_nativeFeaturesApi);
	}
}
