/*
 * Moves a character vertically each frame: gravity pulls it down and holding the primary mouse
 * button lifts it, both scaled by a difficulty-indexed multiplier. Movement stops while play is
 * paused or over, and after Kill. Falling below the floor, or finishing the hit animation after
 * Kill, reports failure to the controller.
 */
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

public class Putz2Player : MonoBehaviour
{
	public Putz2Controller Controller;
	private SkeletonAnimation _Spine;
	private bool _Dead;
	private float _YVel;

	/// <summary>
	/// Indexed by the sequence controller's Difficulty, so values outside 0 to 5 throw.
	/// </summary>
	public float[] GravityMultiplier = { 1, 1.2f, 1.5f, 1.6f, 1.75f, 2f };

	public float Gravity = 2;
	public float RiseAccel = 2.5f;

	private void Start()
	{
		_Spine = GetComponent<SkeletonAnimation>();
	}

	private void Update()
	{
		if (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
			return;
        if (_Dead)
            return;
		// Positive _YVel means downward motion, so gravity adds to it and rising subtracts.
		_YVel += Gravity * Time.deltaTime * GravityMultiplier[Singleton<GameSequenceController>.Instance.Difficulty];
		if (Input.GetMouseButton(0) && transform.position.y < 2.71f)
		{
			_YVel -= RiseAccel * Time.deltaTime * GravityMultiplier[Singleton<GameSequenceController>.Instance.Difficulty];
		}
		else if (transform.position.y >= 2.71f)
		{
			// Snaps just under the 2.71 ceiling test and zeroes velocity, so the character cannot
			// build speed at the top.
			transform.position = new Vector3(transform.position.x, 2.7f, transform.position.z);
			_YVel = 0;
		}

		transform.position += Vector3.down * _YVel * Time.deltaTime;

		if (transform.position.y < -4.4f)
		{
			Controller.Fail();
		}
	}

	public void Kill()
	{
        if (Controller.GameOver || _Dead)
            return;
        
        Controller.Audio.PlayOneShot(Controller.GullHitSFX);
		_Spine.state.SetAnimation(0, "Putz_Hit", false);
		// Failure is reported only when the non-looping hit animation completes, not immediately.
		_Spine.state.Complete += OnDeathComplete;
		_Dead = true;
	}

	private void OnDeathComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Controller.Fail();
	}
}
