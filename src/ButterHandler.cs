/*
 * Moves the butter by device tilt. The current gravity direction is captured as the level pose.
 * Each frame the accelerometer reading, rotated by that calibration, pushes the Rigidbody2D and
 * turns the first child toward the tilt. Calibration repeats for the first five running frames and
 * on every halted frame, so the pose the player holds when play resumes counts as level.
 */
using UnityEngine;
using DG.Tweening;
using JalraTra.Core.Common;

public class ButterHandler : MonoBehaviour
{
    public const float InputModifier = 7f;

    public BaconController Controller;

    private Rigidbody2D _Rigidbody;

    private bool _Calibrated = false;

    private int _FrameCounter;

    /// <summary>
    /// Inverse of the rotation that takes straight down (0,0,-1) onto the measured gravity, so a
    /// reading equal to the calibration gravity maps back to (0,0,-1).
    /// </summary>
    private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;

    private void Start()
	{
        _Rigidbody = GetComponent<Rigidbody2D>();

        CalibrateAccelerometer();
        _FrameCounter = 0;
	}

    private void Update()
    {
		if (Controller.Paused || Controller.GameOver || 
			Singleton<ScoreScreenController>.Instance.IsVisible || 
			Time.timeScale < 1f)
		{
			// Halted frames freeze the butter and restart the five-frame calibration window.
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

        // A normalized 3D vector whose x and y feed AddForce. Held level, the push is near zero. A
        // calibrated reading of (0.5, 0, -0.87) gives an impulse of 0.5 × 7 × 0.05 = 0.175 along x
        // each frame.
        var accelerometer = GetAccelerometer().normalized;

        _Rigidbody.AddForce(accelerometer * InputModifier * .05f, ForceMode2D.Impulse);

        // Turns the child's right axis 2.5% of the way toward the tilt each frame, which smooths
        // its heading.
        transform.GetChild(0).transform.right = Vector3.Lerp(transform.GetChild(0).transform.right, new Vector3(accelerometer.x, accelerometer.y, 0), 0.025f);
    }

    private void CalibrateAccelerometer()
    {
        var accelerometerWithGravity = Input.acceleration;
        
        // A zero reading keeps the previous matrix and leaves _Calibrated false, so Update keeps
        // retrying.
        if (accelerometerWithGravity == Vector3.zero)
        {
            return;
        }
        
        var gravityRotation = Quaternion.FromToRotation(new Vector3(0, 0, -1), accelerometerWithGravity);
        var calibrationRotation = Matrix4x4.TRS(Vector3.zero, gravityRotation, Vector3.one);
        _CalibrationMatrix = calibrationRotation.inverse;
        _Calibrated = true;
    }

    private Vector3 GetAccelerometer()
    {
        return _CalibrationMatrix.MultiplyVector(Input.acceleration.normalized);
    }
}
