/*
 * Runs a ladder-balancing game: after the base start and any score or speed-up screen, it
 * calibrates the accelerometer, then each frame turns sideways tilt into momentum, momentum into
 * rotation, and rotation into the ladder's z angle. Sensitivity rises every live frame, so balance
 * gets harder the longer it lasts. Tipping past either limit fails, and running out the timer wins
 * through HandleTimeOut. Failure shows its own cutscene and moves to the next game when that
 * animation completes.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using System.Collections;
using UnityEngine;

public class DunceHoliday2017Controller : MiniGame 
{
	/// <summary>
	/// Time grows with difficulty because outlasting the timer is the win condition.
	/// </summary>
	private static float[] TimeMap = new float[] { 4.0f, 4.2f, 4.4f, 4.6f, 4.8f, 5.0f };
	
	/// <summary>
	/// Added to _Sensitive every live frame; at difficulty 0, 100 frames raise it from 1.0 to 1.25.
	/// </summary>
	private float[] VolatileMap = new float[] { 0.0025f, 0.0027f, 0.0029f, 0.0031f, 0.0033f, 0.0035f };
	
	public GameObject Confetti;

	public Camera MainCamera;
	
	private bool _Calibrated;
	public GameObject Ladder;
    
    private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;

    private float _Sensitive = 1.0f;

    private float _Momentum, _Rotation;

    /// <summary>
    /// Grace period: Update does nothing else until 0.5 s of live time has counted down.
    /// </summary>
    private float _Timer = 0.5f;

    public AudioSource Audio;
    public AudioSource CreakAudio;

    [Header("Audio Clips")]

    public AudioClip WinSFX;
    public AudioClip LoseSFX;
    public AudioSource PouringSFX;

    public override float TimeLimit
	{
		get { return TimeMap[JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.Difficulty]; }
	}

    private int _FallSign;

	protected override IEnumerator Start()
	{
		yield return base.Start();

        while (Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
            yield return null;

        CalibrateAccelerometer();

        _Sensitive = 1.0f;
        _Rotation = 0;
        _Rotation = (Random.value < 0.5f) ? _Rotation * -1 : _Rotation;
        _Momentum = _Rotation * 2.0f;

        CreakAudio.Play();
	}
	
	private void Update()
	{
		if(Paused || GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
		{
			// While halted, the neutral pose keeps following how the device is held.
			CalibrateAccelerometer();
			return;
		}

        if (_Timer >= 0)
        {
            _Timer -= Time.deltaTime;
            return;
        }

		_Sensitive += VolatileMap[Singleton<GameSequenceController>.Instance.Difficulty];

		Vector3 accel = GetAccelerometer();
		// Momentum accumulates with no decay, and tilting right pushes it negative.
		_Momentum += accel.x * -1.0f * _Sensitive;
		_Rotation += _Momentum * 0.01f * Time.deltaTime;

		// The limits are lopsided: at 60 degrees per unit they allow tipping to -15 degrees but
		// only 9.3 degrees the other way.
		if(_Rotation < -0.25f || _Rotation > 0.155f)
		{
            // Records which side, -1 or 1, the ladder tipped to; rotation is nonzero here, so Sign
            // never returns 1 for zero.
            _FallSign = (int)Mathf.Sign(_Rotation);
            Fail();
		}

		Ladder.transform.rotation = Quaternion.Euler(0, 0, _Rotation * 60.0f);
	}

	protected override void HandleFailure()
    {
        CreakAudio.Stop();
        Audio.Stop();
        Confetti.SetActive(false);

        Audio.PlayOneShot(LoseSFX);

        CutsceneAnimation.gameObject.SetActive(true);
        // The mesh stays hidden until the 0.001 s delay, so the cutscene appears at the same
        // moment GameScene is hidden.
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;
        CutsceneAnimation.AnimationName = FailureAnimation;
        DOTweenExtensions.Wait(0.001f, delegate
        {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
            GameScene.SetActive(false);
        });
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        // When the failure cutscene completes, the sequence moves on with a loss.
        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
    }

	protected override void HandleVictory()
	{
        CreakAudio.Stop();
        Audio.Stop();

        // Confetti appears 1.33 s after the win sound starts.
        DOTweenExtensions.Wait(1.33f, delegate
		{
			Confetti.SetActive(true);
		});
        Audio.PlayOneShot(WinSFX);
        base.HandleVictory();
    }

	/// <summary>
	/// Time running out counts as keeping the ladder up.
	/// </summary>
	protected override void HandleTimeOut()
	{
		Win();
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
}
