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
			#if UNITY_IOS || UNITY_ANDROID
			_Socialer = new GameCenterSocialer();
			#else
			_Socialer = new NoneSocialer();
			#endif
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
