using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

public class Doomed2Behaviour : MonoBehaviour
{
    public Doomed2Controller Controller;            // Reference to the mini controller script.
    public SkeletonAnimation DoomedAnim;            // Reference to the Doomed animation.
    public int CurrentLane;                         // The lane that Doomed is currently in.
    public float StrafeTime = 0.2f;                 // Time to strafe to the left or right lane.

    bool _Dead;                                     // Toggles between dead and alive.

    public bool Dead
    {
        get
        {
            return _Dead;
        }
    }

    /// <summary>
    /// Resets Doomed to the middle lane, still.
    /// </summary>
    public void Reset()
    {
        _Dead = false;
        // Lane 0 means the first entry in LaneMarkers; the index is not range-checked.
        SetLane(0);
    }

	/// <summary>
	/// Called before the first update, Doomed moves to the center of the mini scene.
	/// </summary>
	void Start ()
    {
        Reset();
    }

    	
	/// <summary>
	/// Called once per frame. 
	/// </summary>
	void Update ()
    {
        if (Controller.Paused || Controller.GameOver || _Dead || Singleton<ScoreScreenController>.Instance.IsVisible) return;
	}


	/// <summary>
	/// Handles per-frame physics calculations.
	/// </summary>
	private void FixedUpdate()
    {
        if (Controller.Paused || Controller.GameOver || _Dead || Singleton<ScoreScreenController>.Instance.IsVisible) return;
	}


    /// <summary>
    /// Catches the trigger event from the Unity Physics engine when Doomed passes through a
    /// collider. Checks for obstacles and reports a hit to the controller.
    /// </summary>
    /// <param name="col">Col.</param>
    void OnTriggerEnter(Collider col)
    {
        // Only the first obstacle hit counts, so HitPylon is called once per death.
        if (_Dead) return;
        Debug.Log("Entered Trigger");

        // Determine what we hit split by tag.
        if (col.CompareTag("Obstacle"))
        {
            // Mark as a death and have the manager do whatever it does from here
            // on out.
            _Dead = true;
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();
            Controller.HitPylon();
        }
    }

    /// <summary>
    /// Changes lanes for Doomed by tweening him to the new X position.
    /// </summary>
    /// <param name="laneNumber">Lane number.</param>
    public void StrafeToLane(int laneNumber)
    {
        // Changing lanes again during a tween starts a second DOMove without killing the first.
        if (laneNumber == CurrentLane) return;
        CurrentLane = laneNumber;

        // Tween to to the new lane based on the strafe time.
        transform.DOMove(new Vector3(Controller.LaneMarkers[CurrentLane].transform.position.x, transform.position.y, transform.position.z), StrafeTime);
    }

    /// <summary>
    /// Sets Doomed to a specific lane instantly.
    /// </summary>
    /// <param name="laneNumber">Lane number.</param>
    public void SetLane(int laneNumber)
    {
        CurrentLane = laneNumber;
        transform.position = new Vector3(Controller.LaneMarkers[CurrentLane].transform.position.x, transform.position.y, transform.position.z);
    }
}
