using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using JalraTra.Core.Common;
using System.Collections;
using DG.Tweening;

// Mini-game 'Go find a seat'.
public class TrainJumpSceneController : MiniGame, IPointerDownHandler
{
    // Speed multipliers for the beans, per difficulty.
    static float[]                              SpeedMap = { 1.5f, 2.0f, 2.5f, 2.75f, 3.0f, 3.5f };

    // Time given to player to complete mini-game
    public override float                       TimeLimit { get { return 10.0f; } }

    // Speed multiplier for the current difficulty
    public float                                Speed { get { return SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty]; } }

    // Beans.
    public TrainBeanBeahviour[]                 Beans;

    // Spring-door animations.
    public Animation[]                          Doors;

    // Mover train animation.
    public Animation                            Train;

    // Number of beans that reached safety.
    private int                                 _SafeCount;

    // Audio.
    public AudioSource                          Audio;
    [Header("Audio Clips")]
    public AudioClip                            TrainSFX;
    public AudioClip                            FailSFX;

    // Spread the beans out after the base start-up.
    protected override IEnumerator Start()
    {
        yield return base.Start();

        // Spread 'em out, make 'em look a little more natural when it comes to timing
        Beans[1].transform.position = new Vector3(Beans[0].transform.position.x - Random.Range(2.0f, 6.0f), Beans[1].transform.position.y, Beans[1].transform.position.z);
        Beans[2].transform.position = new Vector3(Beans[1].transform.position.x - Random.Range(2.0f, 6.0f), Beans[2].transform.position.y, Beans[2].transform.position.z);
    }

    void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        // Check for any bean states that are considered 'failure'
        bool anyFailureState = false;

        for (int i = 0; i < Beans.Length; i++)
        {
            TrainBeanBeahviour.State s = Beans[i].CurrentState;

            // Any single bean failing stops the others from falling into the gap afterwards.
            if (s == TrainBeanBeahviour.State.Falling || s == TrainBeanBeahviour.State.Dead || s == TrainBeanBeahviour.State.Failure)
            {
                anyFailureState = true;
                break;
            }
        }

        if (anyFailureState)
        {
            for (int i = 0; i < Beans.Length; i++)
            {
                TrainBeanBeahviour.State s = Beans[i].CurrentState;
                if (s == TrainBeanBeahviour.State.Walking || s == TrainBeanBeahviour.State.Jumping)
                    Beans[i].GameIsOver();
            }
        }
    }

    // 'fail' call from the countdown
    override protected void HandleFailure()
    {
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        // Beans already falling or dead keep their animation; the rest play the look animation.
        for (int i = 0; i < Beans.Length; i++)
        {
            if (Beans[i].CurrentState != TrainBeanBeahviour.State.Dead && Beans[i].CurrentState != TrainBeanBeahviour.State.Falling)
                Beans[i].MarkForFailure();
        }

        // Enable cutscene
        CutsceneAnimation.gameObject.SetActive(true);
        // Moving to the next game waits for the cutscene to finish.
        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            // Go to the next game, with victory flag set to false.
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
    }

    // 'win' call from successful behaviour.
    override protected void HandleVictory()
    {
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        Doors[0].gameObject.SetActive(true);
        Doors[1].gameObject.SetActive(true);
        Doors[0].Play();
        Doors[1].Play();

        // Doors[1] clip length sets the wait, so both door clips should be equally long.
        DOTweenExtensions.Wait(Doors[1].clip.length, delegate 
        {
            Train.Play();
            Audio.PlayOneShot(TrainSFX);

            DOTweenExtensions.Wait(Train.clip.length, delegate 
            {
                Singleton<GameSequenceController>.Instance.NextGame(true);
            });
        });
    }

    // State safe, third time this has been accomplished, go to 'win'
    public void MarkSafe()
    {
        _SafeCount++;
        // Assumes three beans; the game is won when three have reached safety.
        if (_SafeCount >= 3)
        {
            Win();
        }
    }

    // Player touched the surtface.
    public void OnPointerDown(PointerEventData eventData)
    {
        // Hold state needs to stop this.
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        bool anyFailureState = false;
        for (int i = 0; i < Beans.Length; i++)
        {
            TrainBeanBeahviour.State s = Beans[i].CurrentState;

            if (s == TrainBeanBeahviour.State.Falling || s == TrainBeanBeahviour.State.Dead || s == TrainBeanBeahviour.State.Failure)
            {
                anyFailureState = true;
                break;
            }
        }

        // Once any bean has failed, taps are ignored so nobody jumps.
        if (!anyFailureState)
        {
            for (int i = 0; i < Beans.Length; i++)
            {
                // Every walking bean jumps on one tap; beans in other states ignore it.
                Beans[i].JumpPressed();
            }
        }
    }
}
