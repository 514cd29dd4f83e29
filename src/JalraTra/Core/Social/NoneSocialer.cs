using UnityEngine;

namespace JalraTra.Core.Social
{
	/// <summary>
	/// Default Socialer for all platforms that don't require anything more.
	/// </summary>
	public class NoneSocialer : Socialer
	{
		/// <summary>
		/// This isn't used in this case. Always string.Empty.
		/// </summary>
		public override string UserID
		{
			get { return string.Empty; }
		}

		/// <summary>
		/// Does not require any authentication at all. Exists as null function.
		/// </summary>
		public override void Authenticate(SocialerAuthenticationDelegate onResult = null)
		{
			// Always set this to false, since we don't do anything.
			if (onResult != null)
			{
				// Reports failure so callers treat this platform as signed out, not as signed in
				// with no ID.
				onResult(false);
			}
		}
	}
}
