/*
 * Builds revoke-by-permission requests for the composition container. Three classes stacked by
 * inheritance each supply one imported dependency. The exported factory's CreateInstance passes
 * the imported license container and native features API down to the inherited
 * CreateWithNativeInfoApi.
 */
using System.ComponentModel.Composition;

using TelveVo.Licensor.Internal.API;
#nullable enable
namespace TelveVo.Licensor.Internal
{
	internal class RevokeByPermissionFactoryWithNativeFeaturesApi : RevokeByPermissionFactoryWithNativeInfoApi
	{
		/// <summary>
		/// MEF sets this import after construction, so it is null until composition has run on the
		/// factory.
		/// </summary>
		[Import(typeof(INativeFeaturesApi))]
		private INativeFeaturesApi _nativeFeaturesApi;

		protected RevokeByPermissionRequest BuildRevokeRequest(ILicenseContainer licenseContainer) =>
			CreateWithNativeInfoApi(licenseContainer, _nativeFeaturesApi);
	}

	internal class RevokeRequestFactoryWithContainer : RevokeByPermissionFactoryWithNativeFeaturesApi
	{
		[Import(typeof(ILicenseContainer))]
		private ILicenseContainer _licenseContainer;

		/// <summary>
		/// Works on whatever container MEF imported, so an uncomposed factory passes null on.
		/// </summary>
		protected RevokeByPermissionRequest BuildRevokeRequestFromContainer() => BuildRevokeRequest(_licenseContainer);
	}

	[Export(typeof(IFactory<IRevokeByPermissionRequest>))]
	internal class RevokeByPermissionRequestFactory : RevokeRequestFactoryWithContainer, IFactory<IRevokeByPermissionRequest>
	{
		public virtual IRevokeByPermissionRequest CreateInstance() => BuildRevokeRequestFromContainer();
	}
}
