/*
 * Holds the inputs of a request to revoke licenses by feature (name, version, count, password) and
 * hands back a stored revocation ticket.
 */
namespace TelveVo.Licensor
{
	#region RevokeByFeatureRequest
	internal class RevokeByFeatureRequest : Request
	{
		private string _featureName;
		private string _featureVersion;
		private int _count;
		private string _revocationPassword;
		private string _revocationTicket;

		public RevokeByFeatureRequest(
		   string featureName,
		   string featureVersion,
		   int count,
		   string revocationPassword)
		{
			// The flag stays true unless every assignment completes, so the finally block disposes
			// the base Request only when construction fails.
			bool constructorThrew = true;
			try
			{
				_featureName = featureName;
				_featureVersion = featureVersion;
				_count = count;
				_revocationPassword = revocationPassword;
				constructorThrew = false;
			}
			finally
			{
				if (constructorThrew) base.Dispose(true);
			}
		}

		public string GetRevocationTicket()
		{
			// Returns null until the field is assigned.
			return _revocationTicket;
		}

	}
	#endregion //RevokeByFeatureRequest
}
