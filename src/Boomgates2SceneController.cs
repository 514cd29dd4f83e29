/*
 * Hosts the level-crossing minigame. After the base start it enables the line set for the current
 * difficulty and starts the gate and car audio. EndGame, called by the car, stops that audio and
 * reports the result. A timeout does not end the game directly; it forces the car onward through
 * GameOver.
 */
using JalraTra.Core.Common;
using System.Collections;
using Spine.Unity;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class Boomgates2SceneController : MiniGame
{
    public BoneheadCar Player;
    public Camera MainCamera;
    public GameObject[] Lines;
    public AudioSource[] Gates;

    public override float TimeLimit => 10.0f;

    protected override IEnumerator Start()
    {
        yield return base.Start();
        // Lines needs one entry per difficulty level, and only the current level's set is enabled.
        Lines[Singleton<GameSequenceController>.Instance.Difficulty].SetActive(true);
        for (int i = 0; i < Gates.Length; i++)
        {
            Gates[i].Play();
        }
        Player.GetComponent<AudioSource>().Play();
    }

    private void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible) return;
    }

    public void EndGame(bool didWin)
    {
        _GameOver = true;
        for (int i = 0; i < Gates.Length; i++)
        {
            Gates[i].Stop();
        }
        Player.GetComponent<AudioSource>().Stop();
        Singleton<GameSequenceController>.Instance.NextGame(didWin);
    }

    protected override void HandleTimeOut()
    {
        if (_GameOver) return;
        // The car then drives on until a gate ends the game, so the result comes from the gates
        // and not from the timer.
        Player.GameOver();
    }
}
