/*
 * Runs a dodge mini-game in which a bat slides in from one side and swings, and the player swipes
 * left or right to change sides. Start places both bats off-screen according to the camera's
 * aspect ratio and puts the player on a random side. It then sends that side's bat in and swings
 * it after a delay. Shortly after each swing, BatSwingComplete fails the player if they are still
 * standing on the swung side and not mid-dodge. Otherwise it schedules the next bat, and this
 * chain repeats until the game ends. If the player is still standing at timeout, HandleTimeOut
 * wins. OnAnimComplete also fails a dodge that lands beside a bat that is mid-swing.
 */
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using AnimationState = Spine.AnimationState;

public class DrugSceneController : MiniGame, IPointerDownHandler, IPointerUpHandler
{
    public Camera MainCamera;
    public SkeletonAnimation PlayerAnim;
    public SkeletonAnimation[] Bats;
    public AudioSource Audio;

    [Header("Audio Clips")]
    public AudioClip SwingSFX;
    public AudioClip JumpLeftSFX;
    public AudioClip JumpRightSFX;
    public AudioClip SuccessSFX;
    public AudioClip Fail1SFX;


    private bool _MouseDown;
    public const float SWIPE_LENGTH = 5;
    public const float SWING_MULTIPLIER = 2f;
    private float _OrigXPos;

    /// <summary>
    /// Indexed by difficulty: the delay in seconds between a bat arriving and its swing.
    /// </summary>
    private static float[] SwingTime = { 0.75f, 0.7f, 0.65f, 0.6f, 0.55f, 0.5f };
    private static float[] TimeMap = { 7, 7, 7, 7, 7, 7 };
    private int _CurrentSide;   // -1 left, 1 right
    private int _TargetSide;    // -1 left, 1 right

    public override float TimeLimit
    {
        get
        {
            return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    private bool _BatStarted;
    private bool _Animating;

    private float _TargetXOffset;
    private float _StartXOffset;

    private void SwipeLeft()
    {
        // Swipes are ignored while a dodge animation is playing or a bat swing is being judged.
        // Since the side must be 1 here, the negation always moves the player left.
        if (_CurrentSide == -1 || _Animating == true || _BatStarted == true)
            return;

        _Animating = true;

        _CurrentSide *= -1;

        PlayerAnim.state.SetAnimation(0, "dodgeleft", false);
        PlayerAnim.state.TimeScale = 1.2f;
        PlayerAnim.state.Complete += OnAnimComplete;

        Audio.PlayOneShot(JumpLeftSFX);
    }

    private void SwipeRight()
    {
        if (_CurrentSide == 1 || _Animating == true || _BatStarted == true)
            return;

        _Animating = true;

        _CurrentSide *= -1;

        PlayerAnim.state.SetAnimation(0, "dodgeright", false);
        PlayerAnim.state.TimeScale = 1.2f;
        PlayerAnim.state.Complete += OnAnimComplete;

        Audio.PlayOneShot(JumpRightSFX);
    }

    /// <summary>
    /// Runs when the player's dodge animation ends and unsubscribes itself.
    /// </summary>
    private void OnAnimComplete(AnimationState state, int trackIndex, int loopCount)
    {
        _Animating = false;

        PlayerAnim.state.Complete -= OnAnimComplete;

        // When the game ended mid-dodge, HandleVictory skipped the success pose, so it is played
        // here instead.
        if (_GameOver)
        {
            Audio.PlayOneShot(SuccessSFX);

            DOTweenExtensions.Wait(0.5f, () => { 
                    PlayerAnim.state.SetAnimation(0, _CurrentSide == -1 ? "positive_Leftside" : "positive", false);
                    PlayerAnim.state.Complete += delegate (AnimationState stateVar, int index, int loop)
                    {
                        Singleton<GameSequenceController>.Instance.NextGame(true);
                    };
            });
            
        }
        else if (Bats[_CurrentSide == -1 ? 0 : 1] != null)
        {

            if (Bats[_CurrentSide == -1 ? 0 : 1].gameObject.activeInHierarchy == true)
            {
                if (Bats[_CurrentSide == -1 ? 0 : 1].AnimationName != "bat_idle")
                {
                   Fail();
                }
            }
        }
    }
    protected override IEnumerator Start()
    {
        _CurrentSide = UnityEngine.Random.Range(0, 2) == 1 ? -1 : 1;

        // Chooses offsets from the widest matching aspect ratio down to 4:3. The start offset puts
        // the bats beyond the screen edge, and the target offset is where each bat stops.
        if(MainCamera.aspect >= 2.1f)
        {
            _StartXOffset = 5.75f;
            _TargetXOffset = -1.25f;
        }
        else if(MainCamera.aspect >= 16/9f)
        {
            _StartXOffset = 4.5f;
            _TargetXOffset = 0;
        }
        else if(MainCamera.aspect >= (16/10f))
        {
            _StartXOffset = 3.87f;
            _TargetXOffset = 0.64f;
        }
        else if(MainCamera.aspect >= (3/2f))
        {
            _StartXOffset = 3.46f;
            _TargetXOffset = 1.06f;
        }
        else if (MainCamera.aspect >= (4 / 3f))
        {
            _StartXOffset = 2.88f;
            _TargetXOffset = 1.59f;
        }

        Bats[0].transform.position = new Vector3(-_StartXOffset, Bats[0].transform.position.y, 0);
        Bats[1].transform.position = new Vector3(_StartXOffset, Bats[1].transform.position.y, 0);
        

        // Only the bat on the player's side is shown. Setting TimeScale to 0 freezes the player on
        // the dodge animation's first frame until a real dodge plays.
        if(_CurrentSide == -1)
        {
            Bats[1].gameObject.SetActive(false);

            PlayerAnim.state.SetAnimation(0, "dodgeright", false);
            PlayerAnim.state.TimeScale = 0;

            // Slides the bat in over 0.5 s, since 1.5 × 1/3 = 0.5.
            Bats[0].transform.DOMoveX(_TargetXOffset, 1.5f * 1/3f);
        }
        else
        {
            Bats[0].gameObject.SetActive(false);

            PlayerAnim.state.SetAnimation(0, "dodgeleft", false);
            PlayerAnim.state.TimeScale = 0;

            Bats[1].transform.DOMoveX(-_TargetXOffset, 1.5f * 1/3f);
        }

        yield return base.Start();

        // The starting side is saved because the player may swipe away before the swing is judged.
        int startSide = _CurrentSide;

        // At difficulty 0 this waits 0.75 + 1 = 1.75 s before the first swing.
        yield return new WaitForSeconds(SwingTime[Singleton<GameSequenceController>.Instance.Difficulty] + 1);

        _BatStarted = true;
        Audio.PlayOneShot(SwingSFX);

        Bats[startSide == -1 ? 0 : 1].state.SetAnimation(0, "swing", false);
        Bats[startSide == -1 ? 0 : 1].state.TimeScale = 2;

        if(startSide == -1)
        {            
            Bats[0].state.Complete += OnSwingCompleteLeft;
        }
        else
        {
            Bats[1].state.Complete += OnSwingCompleteRight;
        }

        // The hit is judged 0.215 s into the double-speed swing.
        yield return new WaitForSeconds(0.215f);
        BatSwingComplete(startSide);
    }

    private void BatSwingComplete(int side)
    {        
        // A player who is mid-dodge is not judged here. Their landing is checked in OnAnimComplete
        // instead.
        if(_Animating == false && _CurrentSide == side)
        {            
            Fail();
            _BatStarted = false;
        }
        else
        {
            _BatStarted = false;
            // Waits 0.85 s before the next bat. The _GameOver check stops a new bat from appearing
            // after the round has ended.
            DOTweenExtensions.Wait(0.75f + 0.1f, () =>
            {
                if (_GameOver)
                    return;

                float rand = UnityEngine.Random.value;

                // side is the side that just swung. With no flip (60%), the next bat comes from
                // the opposite side; with a flip (40%), it comes from the same side again.
                if (rand < 0.4f)
                    side *= -1;

                // When side is 1, the left bat, Bats[0], is used, and it is judged as side -1.
                if(side == 1)
                {
                    Bats[0].gameObject.SetActive(true);
                    Bats[0].transform.position = new Vector3(-_StartXOffset, Bats[0].transform.position.y); 

                    Bats[0].transform.DOMoveX(_TargetXOffset, 1.5f * 1f / 3f);
                    Bats[0].state.SetAnimation(0, "bat_idle", true);
                    Bats[0].state.TimeScale = 1;

                    DOTweenExtensions.Wait(SwingTime[Singleton<GameSequenceController>.Instance.Difficulty], () =>
                    {
                        _BatStarted = true;
                        Audio.PlayOneShot(SwingSFX);

                        Bats[0].state.SetAnimation(0, "swing", false);
                        Bats[0].state.Complete += OnSwingCompleteLeft;
                        Bats[0].state.TimeScale = 2;

                        DOTweenExtensions.Wait(0.2f, () =>
                        {
                            BatSwingComplete(side * -1);
                        });
                    });
                }
                else
                {
                    Bats[1].gameObject.SetActive(true);
                    Bats[1].transform.position = new Vector3(_StartXOffset, Bats[1].transform.position.y);
                    Bats[1].transform.DOMoveX(-_TargetXOffset, 1.5f * 1f / 3f);

                    Bats[1].state.SetAnimation(0, "bat_idle", true);
                    Bats[1].state.TimeScale = 1;

                    DOTweenExtensions.Wait(SwingTime[Singleton<GameSequenceController>.Instance.Difficulty], () =>
                    {
                        _BatStarted = true;
                        Audio.PlayOneShot(SwingSFX);

                        Bats[1].state.SetAnimation(0, "swing", false);
                        Bats[1].state.Complete += OnSwingCompleteRight;
                        Bats[1].state.TimeScale = 2;

                        DOTweenExtensions.Wait(0.2f, () =>
                        {
                            BatSwingComplete(side * -1);
                        });
                    });
                }
            });
        }
    }

    /// <summary>
    /// After a swing finishes, the bat slides back off-screen and is deactivated.
    /// </summary>
    private void OnSwingCompleteLeft(AnimationState state, int trackIndex, int loopCount)
    {
        Bats[0].state.Complete -= OnSwingCompleteLeft;

        Bats[0].transform.DOMoveX(-_StartXOffset, 0.4f).OnComplete(() => 
        {                        
            Bats[0].gameObject.SetActive(false);                        
        });
    }

    private void OnSwingCompleteRight(AnimationState state, int trackIndex, int loopCount)
    {
        Bats[1].state.Complete -= OnSwingCompleteRight;

        Bats[1].transform.DOMoveX(_StartXOffset, 0.4f).OnComplete(() =>
        {            
            Bats[1].gameObject.SetActive(false);
        });
    }

    private void Update()
    {
        if (GameOver || Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }


    }
    




    private void MouseDown(PointerEventData eventData)
    {
        if (Paused || Singleton<ScoreScreenController>.Instance.IsVisible || GameOver)
        {
            return;
        }
        _MouseDown = true;

        // Records the press position in screen pixels from eventData.position.
        _OrigXPos = eventData.position.x;
        
    }

    private void MouseUp(PointerEventData eventData)
    {
        
        if (_MouseDown == false || Paused || Singleton<ScoreScreenController>.Instance.IsVisible || GameOver)
        {
            return;
        }

        _MouseDown = false;
        float releaseX = eventData.position.x;

        // A release more than 5 pixels left or right of the press counts as a swipe. A press at x
        // 300 and release at 290 swipes left; a release at 298 does nothing.
        if(releaseX < _OrigXPos - SWIPE_LENGTH)
        {
            SwipeLeft();
        }
        else if(releaseX > _OrigXPos + SWIPE_LENGTH)
        {
            SwipeRight();
        }
    }

    protected override void HandleTimeOut()
    {
        if (_GameOver)
        {
            return;
        }

        // Surviving to timeout goes straight to the victory handler.
        HandleVictory();
    }

    protected override void HandleFailure()
    {
        if (_GameOver)
            return;

        // Freezes the bat on the player's side, then stops every running DOTween tween before both
        // bats retreat after 0.2 s and are destroyed.
        Bats[_CurrentSide == -1 ? 0 : 1].timeScale = 0;
        DOTween.KillAll();

        Bats[0].transform.DOMoveX(-_StartXOffset, 0.4f).SetDelay(0.2f).OnComplete(() =>
        {
            Destroy(Bats[0].gameObject);
        });

        Bats[1].transform.DOMoveX(_StartXOffset, 0.4f).SetDelay(0.2f).OnComplete(() =>
        {
            Destroy(Bats[1].gameObject);
        });

        Audio.PlayOneShot(Fail1SFX);

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;
        PlayerAnim.state.SetAnimation(0, _CurrentSide == -1 ? "hit_left_side" : "hit", false);
        PlayerAnim.state.TimeScale = 1;
        // HitComplete moves on to the next game as a loss when the hit animation ends.
        PlayerAnim.state.Complete += HitComplete;
    }

    protected override void HandleVictory()
    {
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();

        DOTween.KillAll();

        Bats[0].transform.DOMoveX(-_StartXOffset, 0.4f).OnComplete(() =>
        {
            Destroy(Bats[0].gameObject);
        });

        Bats[1].transform.DOMoveX(_StartXOffset, 0.4f).OnComplete(() =>
        {
            Destroy(Bats[1].gameObject);
        });

        _GameOver = true;

        // If the player is mid-dodge, the success pose is deferred to OnAnimComplete, which sees
        // _GameOver.
        if (_Animating == false)
        {
            Audio.PlayOneShot(SuccessSFX);
            DOTweenExtensions.Wait(0.5f, () => {
                PlayerAnim.state.SetAnimation(0, _CurrentSide == -1 ? "positive_Leftside" : "positive", false);
                PlayerAnim.state.Complete += delegate(AnimationState stateVar, int index, int loop)
                {
                    Singleton<GameSequenceController>.Instance.NextGame(true);
                };
            });
        }
    }

    void HitComplete(AnimationState state, int trackIndex, int loopCount)
    {
        PlayerAnim.state.Complete -= HitComplete;
        Singleton<GameSequenceController>.Instance.NextGame(false);
    }



    public void OnPointerDown(PointerEventData eventData)
    {
        MouseDown(eventData);
    }


    public void OnPointerUp(PointerEventData eventData)
    {
        MouseUp(eventData);
    }
}
