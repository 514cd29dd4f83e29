using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.SocialPlatforms.GameCenter;

namespace JalraTra.Core.Social
{
	/// <summary>
	/// Social manager is the generic wrapper for different services.
	/// </summary>
	public class SocialManager : Singleton<SocialManager>
	{
		/// <summary>
		/// The Socialer instance.
		/// </summary>
		Socialer _Socialer;

		/// <summary>
		/// Gets the unique ID of the user.
		/// </summary>
		public string UserID
		{
			get
			{
				return _Socialer.UserID;
			}
		}

		/// <summary>
		/// Sets default variables.
		/// </summary>
		protected override void Init()
		{
			base.Init();
			// Always the no-op socialer here, so Authenticate always reports false and UserID is
			// always empty.
			_Socialer = new NoneSocialer();
		}

		/// <summary>
		/// Authenticates for the Socialer.
		/// </summary>
		public void Authenticate(Socialer.SocialerAuthenticationDelegate onResult = null)
		{
			_Socialer.Authenticate(onResult);
		}
	}
}
