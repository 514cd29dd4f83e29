using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;                  // Required when using Event data.

public class DippyBehaviour : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	const float MAX_ROW_SPEED = 9f;					// Maximum speed that Dippy can row at.

	private SkeletonAnimation _Skeleton;			// Reference to the Spine animation skeleton.
	public SkeletonAnimation WaterSpout;			// Reference to the water spout animation.
	public Transform WaterGroup;					// Group containing all the water objects in the mini game.
	public Transform Hill;							// Reference to the hill game object to end the mini.
	public DippySceneController Controller;			// Reference to the mini controller script.

	private bool _PointerDown;                      // Toggle for tracking if the pointer is down.
	private bool _WaterLoopStarted;                 // Toggle for tracking if the water sound loop has started.

	private float _StrokeCompletion;                // Tracks the progress of the row stroke for speed calculation.
	private float _Velocity;                        // The current speed that Dippy is rowing at.

	private bool _Win;                              // Tracks if the player has won the minigame.
	private bool _Dead;                             // Tracks if Dippy has died from a Piranha attack.
	private bool _WinMoving;                        // Tracks if Dippy is still moving to the win position.
	private bool _DidDrag;

    /// <summary>
    /// World x the WaterGroup must reach to win, indexed by difficulty 0 to 5; each level adds 4.8
    /// units of rowing distance.
    /// </summary>
    static float[] DifficultyDistances = { -15, -19.8f, -24.6f, -29.4f, -34.2f, -39f };


	///	<summary>
	///	Instructs Dippy to die from a Piranha attack.
	///	</summary>
	public void Die()
	{
        // A win already under way takes priority over a late timeout or piranha, so the round
        // cannot report both results.
        if (_Win)
        {
            return;
        }

		_Dead = true;
        _Win = false;

		Controller.Audio.PlayOneShot(Controller.BoatSink);

        // Slowly sink the boat. Once the boat is halfway off the screen end the mini as
        // a loss.
        transform.DOMoveY(-4 - .5f, 1.5f).OnComplete(() =>
        {
			// Play the boat death animation, wait until finished then end the mini with
			// a failure result.
			_Skeleton.state.SetAnimation(0, "Dippy_Death", false);
            Controller.Audio.Stop();
            Controller.Audio.PlayOneShot(Controller.Pirahna);
            // Subscribed only after the death animation is set, so completion of an earlier
            // animation cannot end the round.
            _Skeleton.state.Complete += OnDeathAnimComplete;
		});
	}


	/// <summary>
	/// Called when the Dippy death animation finishes. Removes the complete event binding then
	/// ends the mini with a failure result.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	private void OnDeathAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribe before calling NextGame so a later completion on the same track cannot
		// report the loss twice.
		_Skeleton.state.Complete -= OnDeathAnimComplete;
		Singleton<GameSequenceController>.Instance.NextGame(false);
	}


	/// <summary>
	/// Called when the Dippy win animation finishes. Takes the Dippy animation complete event
	/// off and starts the end game process to say the player won.
	/// </summary>
	/// <param name="state">State.</param>
	/// <param name="trackIndex">Track index.</param>
	/// <param name="loopCount">Loop count.</param>
	private void OnWinAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		_Skeleton.state.Complete -= OnWinAnimComplete;
		Singleton<GameSequenceController>.Instance.NextGame(true);
	}

	/// <summary>
	/// Catches the OnDrag event from the EventSystem when the pointer is dragging over the mini
	/// game panel. Pushes the row animation forwards and calculates Dippy's rowing speed based
	/// on how fast the player is dragging the mouse/finger.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnDrag(PointerEventData eventData)
	{
        // Only rightward drags row; left drags, a finished round and pause leave the stroke
        // untouched.
        if (eventData.delta.x <= 0.0f || _Win || _Dead || Controller.Paused) return;
        var track = _Skeleton.state.Tracks.Items[0];
        if (track != null)
        {
            // The row animation is scrubbed by hand, so its own playback is frozen and drag
            // distance sets the frame.
            track.TimeScale = 0.0f;
            // Dragging across 60% of the screen width advances the animation by one second; on a
            // 1000 px wide screen a 600 px drag moves it 1.0 s.
            track.Time += eventData.delta.x / (Screen.width * .6f);

            _Skeleton.Update();
            _Skeleton.state.Update(Time.deltaTime);
            _StrokeCompletion = track.Time / track.EndTime;
			// Speed is the fraction of the stroke reached times 9, so a stroke that is half done
			// gives a velocity of 4.5 units per second.
			_Velocity = (track.Time / track.EndTime) * MAX_ROW_SPEED;
		}

        // Plays the paddle sound once per press, on the first drag that counts, and not on every
        // drag event.
        if (!_DidDrag)
        {
            Controller.Audio.PlayOneShot(Random.Range(0, 2) == 1 ? Controller.Paddle1 : Controller.Paddle2);
        }
        _DidDrag = true;
    }


	/// <summary>
	/// Catches the OnPointerDown event from the EventSystem when the player clicks/touches down
	/// on the mini game panel. It starts the row animation for Dippy to setup the drag speed
	/// function.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown(PointerEventData eventData)
	{
		// Ignores a second press while one is held, so a new touch does not restart a stroke
		// already in progress.
		if (_PointerDown || _Win || _Dead) return;
		_PointerDown = true;

		// Set the row animation but effectively make it paused since the SkeletonAnimation
		// will pull the drag input to determine the row speed.
		TrackEntry entry = _Skeleton.state.SetAnimation(0, "Dippy_Boat_Row_Start", false);
        entry.TimeScale = 0.0f;
        entry.Time = 0.0f;
        _StrokeCompletion = 0f;
        _DidDrag = false;
    }


	/// <summary>
	/// Catches the OnPointerUp event from the EventSystem when the player releases the mouse or
	/// touch from the mini game panel. Ends the row animation base on how much progress the
	/// player has made with their drag progress.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp(PointerEventData eventData)
	{
		if (!_PointerDown || _Win || _Dead) return;
		_PointerDown = false;

        // End the row animation and let the SkeletonAnimation do the rest.
        TrackEntry entry = _Skeleton.state.SetAnimation(0, "Dippy_Boat_Row_End", false);
        if (entry != null)
        {
            entry.TimeScale = 1f;
        }
        _StrokeCompletion = 0f;
        _DidDrag = false;
    }


	/// <summary>
	/// Called when the mini game starts. Gets the SkeletonAnimation component of Dippy
	/// and prepares it for play. Once the mini is completely setup it will attempt
	/// to start playing the water spout idle loop.
	/// </summary>
	/// <returns>The start.</returns>
	private IEnumerator Start()
	{
		// Get a reference to Dippy's SkeletonAnimation.
		_Skeleton = GetComponent<SkeletonAnimation>();
        _Skeleton.timeScale = 1f;

        // Water spout sounds play when the idle loop animation starts to play.
        _WaterLoopStarted = false;

        // Used directly as an index into DifficultyDistances, so it must be between 0 and 5.
        int curDiff = Singleton<GameSequenceController>.Instance.Difficulty;

        // Prepare the Hill's initial position to place it far away from the pirate.
        Hill.localPosition = new Vector3((-DifficultyDistances[curDiff] + 9.04f), 0f, 1f);

        // Wait until we are not paused or game over, or the score screen isn't showing.
        while (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			// Leak animation and water audio wait until play can actually start, so the leak does
			// not run under the score screen.
			yield return null;
		}

		// Wait 10 frames before starting the leak animation.
		yield return new WaitForSeconds(0.167f);

        WaterSpout.state.SetAnimation(0, "Water_Spout_Loop", true);
        Controller.Audio.Play();
	}


	/// <summary>
	/// Called every physics frame. Once the mini game is underway this will push Dippy forwards
	/// at the rate of the current velocity. After each update the velocity will decay on a
	/// 0.95 multiplier creating a slow down effect.
	/// 
	/// Dippy's win condition is checked for during this update.
	/// </summary>
	private void FixedUpdate()
	{
        if (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible) return;

        // Pushes the water group along. We could move Dippy but that could
        // cause instability due to him being in the same parent hierarchy.
        if (!_Win && !_Dead)
		{
			// Moves the water left by the velocity while Dippy stays in place, then applies decay
			// each physics step; after about 14 steps the speed has roughly halved.
			WaterGroup.position -= (new Vector3(_Velocity, 0f, 0f)) * Time.fixedDeltaTime;
			_Velocity *= 0.95f;

            int curDiff = Singleton<GameSequenceController>.Instance.Difficulty;
            // Check for the win condition by measuring Dippy's position against the
            // distance from the end shown above.
            if (WaterGroup.position.x <= DifficultyDistances[curDiff])
			{
				// Stop the timer and hide it, we won.
				Singleton<TimerBarController>.Instance.Stop();
				Singleton<TimerBarController>.Instance.Hide();

				// Win! Play Dippy's win animation and have him slowly glide to the edge
				// of the lake before playing the gulp sound.
				_Win = true;
				_WinMoving = true;
				// The handler is subscribed before the animation is set so the win animation's
				// completion is never missed.
				_Skeleton.state.Complete += OnWinAnimComplete;
				_Skeleton.state.SetAnimation(0, "Dippy_Positive", false);
				Controller.Audio.Stop();
                DOTweenExtensions.Wait(0.1f, ()=> 
                {
                    Controller.Audio.PlayOneShot(Controller.BoatLanding);
                });
			}
		}
		else if (_Win && !_Dead && _WinMoving)
		{
			// A little extra we want to slowly move Dippy to indicate that he has sucked up
			// the lake. Since he's not moving in the world we will move him forwards as if
			// he WERE moving but the lake is closing in on him.
			_Velocity = 3.0f;
			// Uses a fixed speed of 3 after the win, with no decay, until the rotate tween clears
			// _WinMoving.
			WaterGroup.position -= (transform.right * _Velocity) * Time.fixedDeltaTime;

			// Once (supposedly) Dippy reaches the Hill Character stop the movement and end
			// the minigame.
			if (Mathf.Abs(transform.position.x - Hill.transform.position.x) <= 7.5f)
			{
				// Play the water spout end animation.
				if (WaterSpout.AnimationName == "Water_Spout_Loop")
				{
					WaterSpout.state.SetAnimation(0, "Water_Spout_End", false);
				}

				transform.DORotate(new Vector3(0.0f, 0.0f, 12.3f), .5f).OnComplete(()=> {
					_WinMoving = false;
				});

			}
		}
	}
}
