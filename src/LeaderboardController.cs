/*
 * Loads the local user's score from the platform leaderboard and, once that asynchronous load
 * succeeds, uses it to set the player's high score and unlock level.
 */
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using JalraTra.Core.Common;


public class LeaderboardController : Singleton<LeaderboardController>
{
    /// <summary>
    /// Stays int.MinValue until a score load succeeds.
    /// </summary>
    private int _Highscore = int.MinValue;

    public ILeaderboard Leaderboard
    {
        get;
        set;
    }

    public int Highscore
    {
        get { return _Highscore; }
    }

    public void Initialize(string id)
    {
        Debug.Log("[GC] User ID: " + Social.localUser.id);
        Leaderboard = Social.CreateLeaderboard();
        Leaderboard.id = id;
        Leaderboard.LoadScores(OnScoresLoaded);
    }

    private void OnScoresLoaded(bool success)
    {
        Debug.Log("[GC] Score Load Success? : " + success);
        if (success)
        {
            _Highscore = (int)(Leaderboard.localUserScore.value);
            Debug.Log("[GC] HighSore: " + _Highscore);
            Debug.Log("[GC] HighSore2: " + Leaderboard.localUserScore.formattedValue);

            PlayerData.Instance.SetHighScore(_Highscore);
            // The unlock level is the score divided by 200 with integer division, capped at 20:
            // 1250 gives 6, and 4200 gives 20.
            if (_Highscore > 4000)
            {
                PlayerData.Instance.SetUnlockLevel(20);
            }
            else
            {
                PlayerData.Instance.SetUnlockLevel(_Highscore / 200);
            }

            PlayerPrefs.SetInt("FirstTimeRun", 1);
        }
    }
}
