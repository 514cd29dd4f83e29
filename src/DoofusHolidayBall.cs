/*
 * Drives a tilt-steered ball: each live frame it reads the accelerometer through a calibration
 * matrix, pushes the Rigidbody2D with a fixed-size impulse, drops a paint copy along its path at
 * the controller's PaintInterval, and grows once for each PukeCheck collider it first touches.
 * When its scale reaches the difficulty's SizeGoals entry it calls Controller.Win. Calibration is
 * redone while play is halted and for the first five live frames, so the neutral tilt matches how
 * the device is held when play resumes.
 */
using System.Collections.Generic;
using JalraTra.Core.Common;
using UnityEngine;

public class DoofusHolidayBall : MonoBehaviour 
{
    public DoofusHolidayController Controller;

	private Rigidbody2D _Rigidbody;
	public Transform Guide;
	private bool _Calibrated;
	private int _FrameCounter;
	/// <summary>
	/// Inverse of the rotation that takes screen-down (0,0,-1) to the resting reading, so the pose
	/// held at calibration reads as straight down and only tilt away from it moves the ball.
	/// </summary>
	private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;

	private float _PaintTimer = 0.0f;
	private Vector3 _LastPos = Vector3.zero;
	
	public const float InputModifier = 2.5f;

	private float _AudioTimer = 1.0f;

	/// <summary>
	/// Colliders already counted, so each PukeCheck grows the ball only once.
	/// </summary>
	private List<PukeCheck> _PC = new List<PukeCheck>();

	/// <summary>
	/// Indexed by Difficulty, so Difficulty must be 0 to 5; each pickup adds 0.027 to the scale
	/// compared against this goal.
	/// </summary>
	private static float[] SizeGoals = new float[] { 1.03f, 1.129f, 1.129f, 1.264f, 1.279f, 1.279f };

	private static float[] GuideScales = new float[] { 1.0f, 1.096f, 1.096f, 1.227f, 1.318f, 1.318f };

    private void Start()
	{
		_Rigidbody = GetComponent<Rigidbody2D>();
		CalibrateAccelerometer();
		_FrameCounter = 0;
		_LastPos = transform.position;

		_PC = new List<PukeCheck>();

		Guide.localScale = new Vector3(GuideScales[Singleton<GameSequenceController>.Instance.Difficulty], GuideScales[Singleton<GameSequenceController>.Instance.Difficulty], 1.0f);
	}
	
	private void Update () 
    {
		if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing || Time.timeScale < 1.0f)
		{
			// Zeroing the frame counter means five fresh calibrations run once play resumes.
			_Rigidbody.velocity = Vector3.zero;
			_FrameCounter = 0;
			CalibrateAccelerometer();
			return;
		}

		if (_FrameCounter < 5 || !_Calibrated)
		{
			CalibrateAccelerometer();
			_FrameCounter++;
		}

		Vector3 accel = GetAccelerometer().normalized;
		// Because the reading is normalized, every frame adds an impulse of 2.5 * 0.05 = 0.125
		// whatever the tilt strength; only its direction changes.
		_Rigidbody.AddForce(accel *= InputModifier * 0.05f, ForceMode2D.Impulse);

		_PaintTimer += Time.deltaTime;

        _AudioTimer += Time.deltaTime;

		if (_PaintTimer >= Controller.PaintInterval)
		{
			// A normalized vector has squared length 1 or 0, so this test only asks whether the
			// ball moved at all since the last paint; the timer keeps running while it is still.
			Vector3 moveDirection = (transform.position- _LastPos).normalized;

			if (moveDirection.sqrMagnitude > 0.1f)
			{
				GameObject paint = GameObject.Instantiate(Controller.PaintPrefab);
				paint.transform.SetParent(Controller.PaintHolder.transform);
				paint.transform.position = new Vector3(transform.position.x, transform.position.y, 1.0f);
				// The paint scales with the ball, so the trail widens as it grows.
				paint.transform.localScale = transform.localScale * 2.33f;
				_PaintTimer = 0.0f;
				_LastPos = transform.position;
			}
		}

		Guide.position = transform.position;

		if(transform.localScale.x >= SizeGoals[Singleton<GameSequenceController>.Instance.Difficulty])
        {
			Controller.Win();
        }
	}
	
	private void CalibrateAccelerometer()
	{
		Vector3 accelerator = Input.acceleration;
		if(accelerator == Vector3.zero)
			return;
		
		Quaternion rotation = Quaternion.FromToRotation(new Vector3(0, 0, -1), accelerator);
		Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotation, Vector3.one);
		_CalibrationMatrix = matrix.inverse;
		_Calibrated = true;
	}
	
	private Vector3 GetAccelerometer()
	{
		return _CalibrationMatrix.MultiplyVector(Input.acceleration.normalized);
	}

	private void OnTriggerEnter2D(Collider2D collision)
	{
		PukeCheck pc = collision.GetComponent<PukeCheck>();

		if (pc == null)
			return;

		if (_PC.Contains(pc))
			return;

		_PC.Add(pc);

        // Roll sounds need the controller's source to be idle and at least 0.4 s since the last
        // one; the timer starts at 1.0 so the first pickup can play.
        if (!Controller.Audio.isPlaying && _AudioTimer >= 0.4f)
        {
            _AudioTimer = 0.0f;
            Controller.Audio.PlayOneShot(Controller.RollSFX[Random.Range(0, Controller.RollSFX.Length)]);
        }

		transform.localScale += new Vector3(0.027f,0.027f,0);
	}
}
