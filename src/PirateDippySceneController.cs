/*
 * Runs a balancing round. A self-reinforcing lean on Dippy has to be countered by tilting the
 * device, read through a calibrated accelerometer, while DippyMover slides down and grows as the
 * timer runs. Start waits until the score screen and the faster banner are gone, calibrates, and
 * gives a random opening lean. Update then integrates momentum and rotation each frame. A lean
 * past ±0.5 fails, and reaching y ≤ 0.8 or running out of time wins. While paused or behind an
 * overlay it keeps recalibrating, so the pose the device is held in becomes neutral.
 */
using System.Collections;
using JalraTra.Core.Common;
using UnityEngine;
using DG.Tweening;

public class PirateDippySceneController : MiniGame {

	/// <summary>
	/// Added to _Sensitive every active frame, so tilt weight grows with frame count: at difficulty
	/// 0 and 60 fps it rises by 0.6 per second.
	/// </summary>
	private float[] VolatileMap = new float[]{ 0.01f, 0.012f, 0.014f, 0.016f, 0.018f, 0.02f };

	private float[] TimeMap = new float[]{ 5f, 6f, 7f, 8f, 8f, 8f };

	/// <summary>
	/// How far DippyMover drops over the full time limit.
	/// </summary>
	private float[] SpeedMap = new float[]{ 2.75f, 2.5f, 2f, 1.5f, 1f, 1f};

	public GameObject Dippy;
	public GameObject DippyMover;
	public AudioSource Audio;
	public AudioSource CreakAudio;

	[Header("Audio Clips")]
	public AudioClip WinkSFX;
	public AudioClip SandLandSFX;
	public AudioClip SplashSFX;
	public AudioClip ChompSFX;

	private bool _Calibrated;

	private float _Momentum;

	private float _Rotation;

	private int _FallSign;

	private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;

	private float _Sensitive = 1f;

	private Vector3 _BaseScale = Vector3.zero;

	private Vector3 _BasePosition = Vector3.zero;

	public override float TimeLimit {
		get {
			return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty];
		}
	}

	public float Speed {
		get {
			return SpeedMap[Singleton<GameSequenceController>.Instance.Difficulty];
		}
	}

	protected override IEnumerator Start () {
		yield return base.Start ();
		// Input must not begin while an overlay covers the scene.
		while (Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing) {
			yield return null;
		}
		CalibrateAccelerometer ();
		_Sensitive = 1f;
		// The opening lean is 0.15–0.22 with a random sign, and momentum starts at twice that in
		// the same direction.
		_Rotation = Random.Range (0.15f, 0.22f);
		_Rotation = Random.value < 0.5f ? _Rotation * -1f : _Rotation;
		_Momentum = _Rotation * 2f;
		CreakAudio.Play ();
	}

	void Update() {
		if (Paused || GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing ) {
			CalibrateAccelerometer ();
			return;
		}
		_Sensitive += VolatileMap [Singleton<GameSequenceController>.Instance.Difficulty];
		Vector3 accelerometer = GetAccelerometer();
		// Tilt pushes momentum against the lean sign; this term is not scaled by deltaTime.
		_Momentum += accelerometer.x * -1f * _Sensitive;
		// Rotation feeds back into momentum, so without tilt the lean keeps growing.
		_Momentum += _Rotation * Time.deltaTime;
		_Rotation += _Momentum * 0.1f * Time.deltaTime;
		// ±0.5 is the limit, shown as ±30° because rotation is drawn at 60° per unit.
		if (_Rotation < -0.5f || _Rotation > 0.5f) {
			_FallSign = (int)Mathf.Sign(_Rotation);
			CreakAudio.Stop();
			Fail();
		}
		// The creak volume runs from 0 when upright to 1 at the limit.
		CreakAudio.volume = Mathf.Abs (_Rotation) / 0.5f;
		Dippy.transform.rotation = Quaternion.Euler (0, 0, _Rotation * 60f);
		float timePercent = Singleton<TimerBarController>.Instance.CurrentTime / TimeLimit;
		// y = 1.9 − Speed × ratio, so at difficulty 0 (Speed 2.75) y reaches 0.8 when the ratio is
		// 0.4. At Speed 1, y bottoms out at 0.9, leaving the timeout as the only way to win.
		DippyMover.transform.localPosition = new Vector3(DippyMover.transform.localPosition.x, 1.9f - Speed * timePercent, 0f);
		// The scale grows from 0.8 to 1.0 as the time ratio goes from 0 to 1.
		DippyMover.transform.localScale = Vector3.one * (0.2f * timePercent + 0.8f);
		if (DippyMover.transform.localPosition.y <= 0.8f ) {
			CreakAudio.Stop();
			Win ();
		}
	}

	protected override void HandleFailure ()
	{
		CreakAudio.volume = 1f;
		0.3f.Wait (delegate() {
			Audio.PlayOneShot(SplashSFX);		
		});

		0.55f.Wait (delegate() {
			Audio.PlayOneShot(ChompSFX);		
		});

		CutsceneAnimation.gameObject.SetActive (true);
		CutsceneAnimation.GetComponent<MeshRenderer> ().enabled = false;
		if (_FallSign == -1) {
			FailureAnimation = "negative_scene";
			CutsceneAnimation.AnimationName = FailureAnimation;
		} else {
			FailureAnimation = "negative_scene";
			CutsceneAnimation.AnimationName = FailureAnimation;
		}
		// The cutscene renderer is shown together with hiding GameScene, so both change in one
		// step.
		0.001f.Wait (() => {
			CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
			GameScene.SetActive(false);
		});
		Singleton<TimerBarController>.Instance.Stop ();
		Singleton<TimerBarController>.Instance.Hide ();
		_GameOver = true;
		CutsceneAnimation.state.Complete += delegate( Spine.AnimationState state, int index, int loop ) {
			Singleton<GameSequenceController>.Instance.NextGame(false);
		};
	}

	protected override void HandleVictory ()
	{
		CreakAudio.volume = 1f;
		0.7f.Wait (delegate() {
			Audio.PlayOneShot(SandLandSFX);		
		});
		base.HandleVictory ();
	}

	protected override void HandleTimeOut ()
	{
		// The creak stops before Win, because HandleVictory raises its volume.
		CreakAudio.Stop ();
		Win ();
	}

	private void CalibrateAccelerometer() {
		Vector3 accelerationSnapshot = Input.acceleration;
		// A zero reading keeps the previous matrix, which is identity until a nonzero reading has
		// been taken.
		if (accelerationSnapshot == Vector3.zero) {
			return;
		}
		// The rotation maps face-up gravity (0,0,−1) onto the current reading; its inverse brings
		// the current pose back to (0,0,−1), so x reads near 0 at the calibrated pose.
		Quaternion rotateQuaternion = Quaternion.FromToRotation (new Vector3 (0f, 0f, -1f), accelerationSnapshot);
		Matrix4x4 matrix = Matrix4x4.TRS (Vector3.zero, rotateQuaternion, Vector3.one);
		_CalibrationMatrix = matrix.inverse;
		_Calibrated = true;
	}

	private Vector3 GetAccelerometer() {
		// Normalizing keeps only the direction of gravity, so the x component measures sideways
		// tilt relative to the calibrated pose.
		return _CalibrationMatrix.MultiplyVector (Input.acceleration.normalized);
	}
}
