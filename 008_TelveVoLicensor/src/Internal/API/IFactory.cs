namespace TelveVo.Licensor.Internal.API
{
	/// <summary>
	/// Implementations decide whether instances are shared. The update-licenses factory builds a
	/// new one on each call.
	/// </summary>
	internal interface IFactory<Interface_t>
	{
		Interface_t CreateInstance();
	}
}
