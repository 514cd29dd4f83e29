using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

namespace JalraTra.Core.Social
{
	/// <summary>
	/// Handler for Game Center authentication.
	/// </summary>
	public class GameCenterSocialer : Socialer
	{
		/// <summary>
		/// The user's ID.
		/// </summary>
		public override string UserID
		{
			// Empty string when not signed in, so callers cannot tell a signed-out user apart from
			// an account with no ID.
			get
			{
				if (UnityEngine.Social.localUser.authenticated)
				{
					return UnityEngine.Social.localUser.id;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Authenticates for Social.
		/// </summary>
		/// <param name="onResult"></param>
		public override void Authenticate(SocialerAuthenticationDelegate onResult = null)
		{
			// The callback is optional; the sign-in result is only passed on when a callback is
			// given.
			UnityEngine.Social.localUser.Authenticate(success =>
			{
				if (onResult != null)
				{
					onResult(success);
				}
			});
		}
	}
}
