namespace TelveVo.Licensor.Internal
{
	#region (C++ namespace aliases inserted by Code-O-Delete tool)
	#endregion
	#region (extern class declarations inserted by Code-O-Delete tool)
	#endregion
	#region (includes inserted by Code-O-Delete tool)
	#endregion
	using System.ComponentModel.Composition;
	using TelveVo.Licensor.Internal.API;
	#region (using directives inserted by Code-O-Delete tool)
	#endregion

	/// <summary>
	/// Builds initialize requests around a given configuration.
	/// </summary>
	internal class InitializeRequestCreatorBase
	{
        protected InitializeRequest
        BuildInitializeRequest(ILicensorConfiguration licensorConfiguration)
        {
            return new InitializeRequest(licensorConfiguration);
        }
	}

	/// <summary>
	/// Supplies the MEF-imported configuration that every request this factory makes will
	/// initialize.
	/// </summary>
	internal class InitializeRequestCreatorWithConfiguration : InitializeRequestCreatorBase
	{
        [Import(typeof(ILicensorConfiguration))]
        private ILicensorConfiguration _licensorConfiguration;

        protected InitializeRequest
        BuildInitializeRequestFromConfiguration()
        {
            return new InitializeRequest(_licensorConfiguration);
        }
	}

	/// <summary>
	/// Exported for MEF; each call returns a new request set to client mode with null settings.
	/// </summary>
	[Export(typeof(IFactory<IInitializeRequest>))]
	internal class InitializeRequestFactory : InitializeRequestCreatorWithConfiguration, IFactory<IInitializeRequest>
	{
        #region (member class inits inserted by Code-O-Delete tool)
		#region (CreateInstance method inserted by Code-O-Delete tool)
        public virtual IInitializeRequest
        CreateInstance()
		#region (CreateInstance method body)
        {
		    return BuildInitializeRequestFromConfiguration();
        }
		#endregion (CreateInstance method body)
		#endregion (CreateInstance method inserted by Code-O-Delete tool)
		#endregion (member class inits inserted by Code-O-Delete tool)
	}
}
