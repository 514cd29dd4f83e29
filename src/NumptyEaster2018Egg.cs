using UnityEngine;
using JalraTra.Core.Common;

public class NumptyEaster2018Egg : MonoBehaviour
{
	public NumptyEaster2018Controller Controller;
	public Transform Egg;

	private bool _Calibrated;
	private float _Momentum;
	private float _Rotation;
	/// <summary>
	/// Per-difficulty amount added to _Sensitive every frame, so it rises faster on harder levels.
	/// </summary>
	private float[] VolatileMap = new float[]
	{
		0.01f,
		0.012f,
		0.014f,
		0.016f,
		0.018f,
		0.02f
	};
	/// <summary>
	/// Indexed by Difficulty like VolatileMap; both need six entries.
	/// </summary>
	private float[] SpeedMap = new float[]
	{
		2.75f,
		2.5f,
		2.0f,
		1.5f,
		1.0f,
		1.0f
	};
	private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;

	private float _Sensitive = 1f;

	private void Start()
	{
		CalibrateAccelerometer();

		_Sensitive = 1;
		// A random tilt of 0.22 to 0.32 with a random sign, so the starting lean is never near
		// zero.
		_Rotation = Random.Range(0.22f, 0.32f);
		_Rotation = Random.value < 0.5f ? _Rotation * -1 : _Rotation;

		Vector3 raw = GetAccelerometer();

		// A fixed rightward nudge at start so the spoon is already moving.
		GetComponent<Rigidbody2D>().AddForce(new Vector3(0.75f, 0, 0), ForceMode2D.Impulse);
		_Momentum = _Rotation * 2f;
	}
	
	private void Update()
	{
		if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
		{
			// Recalibrating while paused or in overlays makes however the phone is held when play
			// resumes count as level.
			CalibrateAccelerometer();
			return;
		}

		// Grows every frame, so the longer a round lasts the larger this value gets.
		_Sensitive += VolatileMap[Singleton<GameSequenceController>.Instance.Difficulty];

		Vector3 raw = GetAccelerometer();

		// Only the calibrated x tilt pushes the spoon; a tilt of 1 adds an impulse of 0.75 each
		// 1/60 s (the game's frame rate), whatever the frame rate.
		GetComponent<Rigidbody2D>().AddForce(new Vector3(raw.x * 0.75f * Time.deltaTime * 60f, 0, 0), ForceMode2D.Impulse);

		// Clamps the spoon to x between -2.55 and 2.55 and reverses its velocity, bouncing it off
		// the edges.
		if (transform.position.x < -2.55f)
		{
			transform.position = new Vector3(-2.55f, transform.position.y, transform.position.z);
			GetComponent<Rigidbody2D>().velocity *= -1;
		}
		else if (transform.position.x > 2.55f)
		{
			transform.position = new Vector3(2.55f, transform.position.y, transform.position.z);
			GetComponent<Rigidbody2D>().velocity *= -1;
		}

		// All three must hold, so an egg that is low but still near or touching the spoon does not
		// fail the round.
		if (Egg.position.y < -1.5f && Vector2.Distance(Egg.position, transform.position) > 2 && !Egg.GetComponent<Collider2D>().IsTouching(GetComponent<Collider2D>()))
		{
			Controller.OtherAudio.PlayOneShot(Controller.DropSFX);
			Controller.Fail();
		}
	}

		/// <summary>
		/// Stablises a raw accelerometer value such that the phone is always calibrated relative
		/// to the orientation it is held in initially.
		/// </summary>
	private void CalibrateAccelerometer()
	{
		// Get the acceleration diection from the accelerometer.
		Vector3 accel = Input.acceleration;

		// A zero reading has no direction, so the previous calibration is kept instead of building
		// a rotation from it.
		if(accel == Vector3.zero)
		{
			return;
		}

		// Calculate the rotation from the accelration direction to gravity.
		Quaternion rotationQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), accel);

		// Calculate the rotation by the opposite amount.
		Matrix4x4 rotationMatrix = Matrix4x4.TRS(Vector3.zero, rotationQuaternion, Vector3.one);

		// Set the calibration matrix so future calls reject any rotation relative to the original orientation.
		_CalibrationMatrix = rotationMatrix.inverse;
		_Calibrated = true;
	}

	private Vector3 GetAccelerometer()
	{
		// The reading is normalised, so only the tilt direction counts, not how hard the phone is
		// shaken.
		return _CalibrationMatrix.MultiplyVector(Input.acceleration.normalized);
	}
}
