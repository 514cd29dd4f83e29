/*
 * Steers the player body by device tilt. Each unblocked frame, the accelerometer reading is
 * rotated by a calibration matrix and applied as a small impulse, along with a constant spin.
 * Calibration treats the current tilt as neutral. It is redone on every blocked frame and during
 * the first five active frames after that. Touching an object tagged Goal reports a win to the
 * controller.
 */
using JalraTra.Core.Common;
using UnityEngine;

public class SpacePlayer : MonoBehaviour
{
    public const float InputModifier = 2.5f;

    public SpaceSceneController Controller;

    private Rigidbody2D _Rigidbody;
    private bool _Calibrated = false;
    private int _FrameCounter;
    
    private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;

// Use this for initialization
    void Start()
    {
        _Rigidbody = GetComponent<Rigidbody2D>();
        CalibrateAccelerometer();
        _FrameCounter = 0;
    }

// Update is called once per frame
    void Update()
    {
        if (Controller.Paused ||
            Controller.GameOver ||
            Singleton<ScoreScreenController>.Instance.IsVisible ||
            Singleton<GameSequenceController>.Instance.FasterShowing ||
            Time.timeScale < 1)
        {
            // Holds the body still while play is blocked; resetting the counter makes the next
            // five active frames recalibrate again.
            _Rigidbody.velocity = Vector3.zero;
            _FrameCounter = 0;
            CalibrateAccelerometer();
            
            return;
        }

        //  Bit of recalibration at the beginning
        if (_FrameCounter < 5 || !_Calibrated)
        {
            // If no non-zero reading ever arrives, _Calibrated stays false and this retries every
            // frame.
            CalibrateAccelerometer();
            ++_FrameCounter;
        }

        // The 3D unit vector loses z when it is passed as a 2D force, so the push grows with tilt
        // away from the calibrated neutral. At neutral it maps to (0,0,-1), which gives no push;
        // the largest push is 2.5 * 0.05 = 0.125.
        Vector3 inputVec = GetAccelerometer().normalized;
        _Rigidbody.AddForce(inputVec * InputModifier * 0.05f, ForceMode2D.Impulse);
        _Rigidbody.AddTorque(0.0125f);
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.CompareTag("Goal"))
        {
            Controller.Win();
        }
    }

    /// <summary>
    /// Builds the rotation that turns (0,0,-1) onto the current reading and stores its inverse, so
    /// GetAccelerometer maps the present tilt back to (0,0,-1). An all-zero reading is ignored,
    /// keeping the previous matrix and flag.
    /// </summary>
    void CalibrateAccelerometer()
    {
        var rawAccel = Input.acceleration;
        if (rawAccel == Vector3.zero)
        {
            return;
        }

        var rot = Quaternion.FromToRotation(new Vector3(0, 0, -1), rawAccel);
        var newTransform = Matrix4x4.TRS(Vector3.zero, rot, Vector3.one);
        _CalibrationMatrix = newTransform.inverse;
        _Calibrated = true;
    }

    Vector3 GetAccelerometer()
    {
        return _CalibrationMatrix.MultiplyVector(Input.acceleration.normalized);
    }
}
