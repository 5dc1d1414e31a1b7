/*
 * Request whose run writes RequestHandler's default settings; it has no inputs or result.
 */
namespace TelveVo.Licensor
{
    internal class PersistDefaultSettingsRequest : Request
    {
        public PersistDefaultSettingsRequest()
        {
        }

        protected override void DoRequest()
        {
            RequestHandler.WriteDefaultSettings();
        }
    }
}
