/*
 * A parameterless request whose DoRequest only calls RequestHandler.ReadConfiguration.
 */
namespace TelveVo.Licensor
{
	internal class ReadConfigurationSettingsRequest : Request
	{
		 public ReadConfigurationSettingsRequest ()
		{
		}

		protected override void DoRequest()
		{
			RequestHandler.ReadConfiguration ();
		}
	}
}
