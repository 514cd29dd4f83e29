using System;
using UnityEngine;

namespace JalraTra.Core.Social
{
	/// <summary>
	/// Abstract class for Socialers.
	/// </summary>
	public abstract class Socialer
	{
		/// <summary>
		/// Delegate declaration for authenticating.
		/// </summary>
		/// <param name="success"></param>
		public delegate void SocialerAuthenticationDelegate(bool success);

		/// <summary>
		/// Unique ID for a user.
		/// </summary>
		public abstract string UserID { get; }

		/// <summary>
		/// Authenticates for Socialing.
		/// </summary>
		/// <param name="onResult"></param>
		public abstract void Authenticate(SocialerAuthenticationDelegate onResult = null);
	}
}
