using TelveVo.Licensor.Internal.API;

namespace TelveVo.Licensor.Internal
{
	/// <summary>
	/// Base of the requests that pass the caller's clock-back challenge to the native call and
	/// hand its response back.
	/// </summary>
	internal abstract class ChallengeResponseRequest : Request, IChallengeResponseRequest
	{
		private string _challenge;
		private string _response;

		public virtual string Challenge { get => _challenge; set => _challenge = value; }

		public virtual string Response => _response;

		protected void SetChallenge(ref NativeChallengeResponse challengeResponse)
		{
			challengeResponse.Challenge = _challenge;
		}

		protected void ReadResponse(ref NativeChallengeResponse challengeResponse)
		{
			_response = challengeResponse.Response;
		}
	}
}
