/*
 * Runs the grill minigame. After the base start and any score or speed-up screen, it shows the
 * grill and starts a set of burgers, each with its own burn time drawn from the current
 * difficulty's list. The player wins by reaching the time limit while the round is still running;
 * a burger that burns calls Fail. Both end handlers stop the sizzle, hide the game scene, stop and
 * hide the timer bar and set _GameOver. In each case the cutscene's completion then advances the
 * sequence.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Spine;
using Spine.Unity;
using UnityEngine;
using JalraTra.Core.Common;

public class DummkopfAustralianSummerController : MiniGame
{
    private const float VICTORY_SOUND_DELAY = .65f;
    private const float BIG_FLAME_SOUND_START_TIME = .2f;
    
    [SerializeField] private SkeletonAnimation victoryCutscene;
    [SerializeField] private SkeletonAnimation failureCutscene;

    [SerializeField] private GameObject grill;

    [SerializeField] private float minigameLength = 6f;
    
    /// <summary>
    /// Indexed by difficulty, so it needs an entry for each difficulty level in use.
    /// </summary>
    [SerializeField] private List<DummkopfSummerGameDifficulty> miniGameDifficulties = new List<DummkopfSummerGameDifficulty>();
    
    [SerializeField] private List<DummkopfAustralianSummerBurger> burgers = new List<DummkopfAustralianSummerBurger>();
    
    [Header("------Audio Sources------")]
    [SerializeField] private AudioSource sizzleAudioSource;
    [SerializeField] private AudioSource bigFlameAudioSource;
    [SerializeField] private AudioSource servingFoodAudioSource;
    
    /// <summary>
    /// Pool of burn times for one difficulty. Each drawn length is removed, so no two burgers
    /// receive the same entry.
    /// </summary>
    [System.Serializable]
    private class DummkopfSummerGameDifficulty
    {
        [SerializeField] private List<float> burnLengths = new List<float>();

        /// <summary>
        /// Recomputed from the shrinking list, so this number drops as burgers are set up.
        /// </summary>
        public int NumberOfPatties => burnLengths.Count + 1;

        public float RandomBurnLength()
        {
            // Picks uniformly among the remaining lengths. Remove deletes the first equal value,
            // which for duplicate values may sit at a different index.
            var burnLengthIndex = Random.Range(0, burnLengths.Count);
            var burnLength = burnLengths[burnLengthIndex];
            burnLengths.Remove(burnLength);
            return burnLength;
        }
    }

    public override float TimeLimit => minigameLength;

    protected override IEnumerator Start()
    {
        yield return base.Start();

        // Waits out the score screen and the speed-up notice so the burgers do not start cooking
        // behind them.
        while (Singleton<ScoreScreenController>.Instance.IsVisible || 
               Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            yield return null;
        }

        GameScene.SetActive(true);
        sizzleAudioSource.Play();
        grill.SetActive(true);
        
        failureCutscene.gameObject.SetActive(false);
        victoryCutscene.gameObject.SetActive(false);

        SetUpBurgers();
    }

    private void SetUpBurgers()
    {
        var configuration = miniGameDifficulties[Singleton<GameSequenceController>.Instance.Difficulty];

        for (var burgerIndex = 0; burgerIndex < burgers.Count; burgerIndex++)
        {
            var burger = burgers[burgerIndex];
            // NumberOfPatties falls with each draw. With three lengths, indexes 0, 1 and 2 pass
            // (0≤4, 1≤3, 2≤2) and index 3 fails (3≤1), so three burgers cook and the rest are
            // hidden.
            if (burgerIndex <= configuration.NumberOfPatties)
            {
                burger.gameObject.SetActive(true);
                burger.SetUpBurger(configuration.RandomBurnLength());
            }
            else
            {
                burger.gameObject.SetActive(false);
            }
        }
    }

    protected override void HandleTimeOut()
    {
        // Reaching the time limit is a win unless a burn has already ended the round.
        if (_GameOver) { return; }
        HandleVictory();
    }
    
    protected override void HandleFailure()
    {
        sizzleAudioSource.Stop();
        GameScene.SetActive(false);
        grill.SetActive(false);
        victoryCutscene.gameObject.SetActive(false);
        failureCutscene.gameObject.SetActive(true);

        failureCutscene.GetComponent<MeshRenderer>().enabled = true;
        bigFlameAudioSource.Play();
        // Set after Play so the flame sound starts 0.2 s in.
        bigFlameAudioSource.time = BIG_FLAME_SOUND_START_TIME;
        
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        // The failure cutscene's completion moves on to the next game as a loss.
        failureCutscene.state.Complete += delegate
        {
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
    }

    protected override void HandleVictory()
    {
        sizzleAudioSource.Stop();
        GameScene.SetActive(false);
        grill.SetActive(false);
        // The serving sound plays 0.65 s after the win.
        VICTORY_SOUND_DELAY.Wait(() =>
        {
            servingFoodAudioSource.Play();
        });
        
        if (TitleAnim != null)
        {
            TitleAnim.gameObject.SetActive(false);
        }

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        failureCutscene.gameObject.SetActive(false);
        victoryCutscene.gameObject.SetActive(true);

        victoryCutscene.state.Complete += delegate
        {
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };
    }
}
