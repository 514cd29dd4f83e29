/*
 * Runs a tilt-balance minigame. Once the interstitial screens clear, it calibrates the
 * accelerometer and starts from a random lean. Each frame, device tilt and the current lean feed a
 * momentum that moves the lean. The player fails with a fall in the lean's direction once the lean
 * passes 0.5, and wins when the timer runs out.
 */
using DG.Tweening;
using System.Collections;
using System;
using UnityEngine;
using Spine.Unity;
using Spine;

public class GlueSceneController : MiniGame {
    public override float TimeLimit {
    get {
      return TimeMap[GameSequenceController.Instance.Difficulty];
    }
  }

  /// <summary>
  /// Sensitivity is raised once per frame by this amount. TimeMap gives longer limits at higher
  /// difficulty, from 4 up to 5 seconds.
  /// </summary>
  private float[] VolatileMap = { 0.01f, 0.012f, 0.014f, 0.016f, 0.018f, 0.02f };
  private float[] TimeMap = { 4.0f, 4.2f, 4.4f, 4.6f, 4.8f, 5.0f };

  public GameObject Calamity;
  public AudioSource Audio;
  public AudioSource CreakAudio;

  [Header("Audio Clips")]
  public AudioClip CreakSFX;
  public AudioClip GlueSFX;
  public AudioClip WinkSFX;

  private bool _Calibrated;
  private Matrix4x4 _CalibrationMatrix = Matrix4x4.identity;
  private float _Sensitive = 1.0f;
  private float _Momentum;
  private float _Rotation;
  private int _FallSign;

  protected override IEnumerator Start() {

    yield return base.Start();

    while (ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing)
      yield return null;

    CalibrateAccelerometer();
    _Sensitive = 1.0f;
    // The starting lean is 0.15 to 0.22 with a random sign, -0.18 for example, and momentum starts
    // at twice that.
    _Rotation = UnityEngine.Random.Range(0.15f, 0.22f);
    _Rotation = UnityEngine.Random.value < 0.5f ? _Rotation * -1f : _Rotation;
    _Momentum = _Rotation * 2f;

    CreakAudio.Play();
  }

  private void Update() {
    if (Paused || GameOver || ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing) {
      // Recalibrating on every idle frame makes the device's pose at resume the neutral position.
      CalibrateAccelerometer();
      return;
    }

    // The increase is not scaled by time, so at difficulty 0 sensitivity reaches 2.0 after 100
    // frames.
    _Sensitive += VolatileMap[GameSequenceController.Instance.Difficulty];
    Vector3 accelerometer = GetAccelerometer();
    // Tilt is applied per frame without deltaTime, while lean and momentum feed each other over
    // time, so a lean nobody corrects keeps growing.
    _Momentum += accelerometer.x * -1f * _Sensitive;
    _Momentum += _Rotation * Time.deltaTime;
    _Rotation += _Momentum * 0.1f * Time.deltaTime;

    if (_Rotation < -0.5f || _Rotation > 0.5f) {
      _FallSign = (int)Mathf.Sign(_Rotation);
      Audio.PlayOneShot(GlueSFX);
      0.25f.Wait(() => {
        CreakAudio.Stop();
      });
      Fail();
    }

    // Volume rises linearly to full at the fail threshold, to 0.5 at a lean of 0.25, for example.
    // The sprite turns 60 degrees per unit of lean, which is 30 degrees at the threshold.
    CreakAudio.volume = Mathf.Abs(_Rotation) / 0.5f;

    Calamity.transform.rotation = Quaternion.Euler(0, 0, _Rotation * 60.0f);

  }

  protected override void HandleFailure() {
    CutsceneAnimation.gameObject.SetActive(true);
    CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;

    if (_FallSign == -1) {
      FailureAnimation = "fall_forward";
      CutsceneAnimation.AnimationName = FailureAnimation;
    } else {
      FailureAnimation = "fall_back";
      CutsceneAnimation.AnimationName = FailureAnimation;
    }

    0.001f.Wait(() => {
      CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
      GameScene.SetActive(false);
    });

    TimerBarController.Instance.Stop();
    TimerBarController.Instance.Hide();

    _GameOver = true;
    CutsceneAnimation.state.Complete += delegate {
      GameSequenceController.Instance.NextGame(false);
    };
  }

  protected override void HandleVictory() {
    Audio.PlayOneShot(WinkSFX);
    base.HandleVictory();
  }

  protected override void HandleTimeOut() {
    CreakAudio.Stop();
    Win();
  }

  private void CalibrateAccelerometer() {
    Vector3 accelerationSnapshot = Input.acceleration;

    if (accelerationSnapshot == Vector3.zero)
      return;

    // The inverse maps the current reading back onto (0, 0, -1), so the x value used in Update is
    // zero in the calibrated pose.
    Quaternion rotateQuaternion = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), accelerationSnapshot);
    Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotateQuaternion, new Vector3(1f, 1f, 1f));
    _CalibrationMatrix = matrix.inverse;
    _Calibrated = true;
  }

  private Vector3 GetAccelerometer() {
    return _CalibrationMatrix.MultiplyVector(Input.acceleration.normalized);
  }
}
