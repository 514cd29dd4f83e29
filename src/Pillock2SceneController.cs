/*
 * Runs a pour-to-the-line minigame. After the base start, the bottle plays its tilt animation and
 * then loops pouring. The cup's fill animation stays frozen and advances, with its sound, only on
 * frames where the cup's collider overlaps the liquid's. Fill is the fill animation's time over
 * its length. Reaching FailPercentage fails at once, and at timeout the fill must lie between the
 * difficulty's goal and that cap to win. Difficulty also moves the bottom line and stretches the
 * fill line between it and the top line.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using JalraTra.Core.Common;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

public class Pillock2SceneController : MiniGame
{
    /// <summary>
    /// Overflow cap: at 84% of the fill animation the game fails immediately, and a timeout win
    /// needs the fill to stay below it.
    /// </summary>
    private const float FailPercentage = 0.84f;
    public override float TimeLimit
    {
        get { return 8f; }
    }

    public SkeletonAnimation BottleAnim;
    public SkeletonAnimation CupAnim;
    public Transform TopLine;
    public Transform BottomLine;
    public BoxCollider2D CupCollider;
    public BoxCollider2D LiquidCollider;
    public SpriteRenderer FillLine;

    [Header("Audio")]
    public AudioSource Audio;
    public AudioClip CupFilling;
    public AudioClip DrinkSlurp;
    public AudioClip HeartRate;

    //When the difficulty rises, these values will need adjusting
    //Since the cup zoom is changing
    static float[] YDistances = new float[] {
        0.02f, 0.26f, 0.26f, 0.67f, 0.67f, 0.67f
    };

    /// <summary>
    /// Minimum fill for a timeout win, by difficulty; for example, difficulty 2 needs 0.565 ≤ fill
    /// &lt; 0.84.
    /// </summary>
    static float[] GoalPercentages = new float[] {
        0.502f, 0.502f, 0.565f, 0.565f, 0.663f, 0.663f
    };

    public float FillPercentage
    {
        // Track time over the track's end time, so 0 is empty and 1 is the end of Cup_Fill. It is
        // valid only after Start has stored _CupAnimLength.
        get { return CupAnim.state.Tracks.Items[0].Time / _CupAnimLength; }
    }

    private bool _IsPouring;
    private float _CupAnimLength;

	protected override IEnumerator Start ()
	{
        BottleAnim.state.SetAnimation(0, "Tilt_Pour_Anim", false);
        //Stop anim
        BottleAnim.timeScale = 0;
        //Start anim after a brief moment
        yield return base.Start();
        BottleAnim.timeScale = 1;
        //Subscribe to the end of the bottle anim to start the loop
        BottleAnim.state.Complete += TiltPourComplete;
        _IsPouring = false;
        //Setup cup anim
        CupAnim.state.SetAnimation(0, "Cup_Fill", false);
        //Halt anim
        CupAnim.timeScale = 0;
        Audio.clip = CupFilling;
        Audio.loop = true;
        Audio.Play();
        Audio.Pause();
        // Read once Cup_Fill is set on track 0; this end time is the denominator for
        // FillPercentage.
        _CupAnimLength = CupAnim.state.Tracks.Items[0].EndTime;

        //Adjust the cup zoom and position
        float initDistance = 0.67f;
        // The fill line spans 1.34 minus the bottom line's y; for example, 1.32 at difficulty 0.
        // It is scaled ×100 in y and centred half that length below the top line.
        float diff = (1.34f - YDistances[Singleton<GameSequenceController>.Instance.Difficulty]);
        BottomLine.localPosition = new Vector3(0, YDistances[Singleton<GameSequenceController>.Instance.Difficulty], -2);
        FillLine.transform.localScale = new Vector3(1, diff * 100, 1);
        FillLine.transform.localPosition = new Vector3(0, TopLine.localPosition.y - diff / 2f, -1);
    }

    private void TiltPourComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        BottleAnim.state.SetAnimation(0, "Pour_Loop", true);
        _IsPouring = true;
    }

    protected override void HandleTimeOut() {
        // Stops a second outcome after an overflow Fail from Update.
        if (GameOver) {
            return;
        }
        if (FillPercentage >= GoalPercentages[Singleton<GameSequenceController>.Instance.Difficulty] && FillPercentage < FailPercentage) {
            CutsceneAnimation.transform.position = Vector3.zero;
            Win();
        }
        else {
            Fail();
        }
    }

    protected override void HandleFailure() {
        base.HandleFailure();
        Audio.Stop();
        Audio.PlayOneShot(HeartRate);
    }

    protected override void HandleVictory() {
        base.HandleVictory();
        Audio.Stop();
        DOTweenExtensions.Wait(0.8f, () => {
            Audio.PlayOneShot(DrinkSlurp);
        });
    }

    void Update ()
	{
        if (GameOver || Paused || ScoreScreenController.Instance.IsVisible) {
            return;
        }

        if (_IsPouring) {
            ContactFilter2D cf;
            cf = new ContactFilter2D();
            cf.useTriggers = true;
            // OverlapCollider fills at most two entries here; unused slots stay null and never
            // equal LiquidCollider.
            Collider2D[] cols = new Collider2D[2];
            CupCollider.OverlapCollider(cf, cols);
            bool found = false;
            for (int i = 0; i < cols.Length; i++) {
                if (cols[i] == LiquidCollider) {
                    found = true;
                    break;
                }
            }
            if (found) {
                // Half speed while the stream hits the cup. Otherwise the fill stands still and
                // its sound pauses.
                CupAnim.timeScale = 0.5f;
                if (!Audio.isPlaying) {
                    Audio.Play();
                }
            }
            else {
                CupAnim.timeScale = 0;
                if (Audio.isPlaying) {
                    Audio.Pause();
                }
            }
            // Checked on every pouring frame, whether or not the stream hits, so overflow fails
            // before the timer runs out.
            if (FillPercentage >= FailPercentage) {
                Fail();
            }
        }
	}
}
