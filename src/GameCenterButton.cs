/*
 * A leaderboard button that deactivates itself at start. When pressed, it plays the click sound
 * and opens the leaderboard UI only if the local user is authenticated.
 */
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GameCenterButton : MonoBehaviour 
{
	void Start()
	{
		gameObject.SetActive( false );
	}

	public void OnPress()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		if ( Social.localUser.authenticated ) 
		{
			Social.ShowLeaderboardUI();
		}
	}
}
