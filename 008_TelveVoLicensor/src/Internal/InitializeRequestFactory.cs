/*
 * Builds InitializeRequest objects for the MEF composition container. The exported factory
 * inherits a field that composition fills with the ILicensorConfiguration import. It passes that
 * field to a new request on each CreateInstance call, so composition must happen first.
 */
namespace TelveVo.Licensor.Internal
{
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;

	internal class InitializeRequestCreatorBase
	{
        protected InitializeRequest
        BuildInitializeRequest(ILicensorConfiguration licensorConfiguration)
        {
            return new InitializeRequest(licensorConfiguration);
        }
	}

	internal class InitializeRequestCreatorWithConfiguration : InitializeRequestCreatorBase
	{
        /// <summary>
        /// This field is private, so the subclass uses it only through
        /// BuildInitializeRequestFromConfiguration.
        /// </summary>
        [Import(typeof(ILicensorConfiguration))]
        private ILicensorConfiguration _licensorConfiguration;

        protected InitializeRequest
        BuildInitializeRequestFromConfiguration()
        {
            return new InitializeRequest(_licensorConfiguration);
        }
	}

	[Export(typeof(IFactory<IInitializeRequest>))]
	internal class InitializeRequestFactory : InitializeRequestCreatorWithConfiguration, IFactory<IInitializeRequest>
	{
        public virtual IInitializeRequest
        CreateInstance()
        {
		    return BuildInitializeRequestFromConfiguration();
        }
	}
}
