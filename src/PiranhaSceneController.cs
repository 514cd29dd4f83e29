/*
 * Runs the piranha round. Start lays out screen-space spawn spots, waits for the base start plus
 * two seconds, and then AddNextFish spawns fish one after another until the difficulty's count is
 * used up. Each fish flies in from beyond its spot and then gets RearUp, after which
 * PiranhaBehaviour calls Win or Fail. _GameOver guards both outcome handlers, so only the first
 * outcome counts. _PiranhasRemaining, read by the fish, reaches zero once the last fish has
 * spawned.
 */
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using UnityEngine;

public class PiranhaSceneController : MiniGame {
	public GameObject PiranhaPrefab;

	public Camera MainCamera;

	public Transform Privates;

	public GameObject FishParent;

	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip BiteSFX;
	public AudioClip SquishSFX;
	public AudioClip FlickSFX;
	public AudioClip SwishSFX;

	private int _PiranhasRemaining;

	private float _TimeScale;

	/// <summary>
	/// Difficulty-indexed base seconds and fish counts; TimeLimit and _TimeScale both derive from
	/// their ratio.
	/// </summary>
	private static float[] TimeMap = new float[]{ 6f, 5.5f, 5f, 4.5f, 4f, 4f };

	private static int[] PiranhaMap = new int[]{ 3, 4, 5, 6, 7, 8 };

	private System.Collections.Generic.List<Vector3> _Positions = new System.Collections.Generic.List<Vector3>();

	public override float TimeLimit {
		get {
			float time = TimeMap [Singleton<GameSequenceController>.Instance.Difficulty];
			// time²/count + 3: difficulty 0 gives 36/3 + 3 = 15 s, and difficulty 5 gives 16/8 + 3
			// = 5 s.
			return time * time / PiranhaMap [Singleton<GameSequenceController>.Instance.Difficulty] + 3;
		}
	}
	public int PiranhasRemaining {
		get {
			return _PiranhasRemaining;
		}
	}

	protected override IEnumerator Start () {
		_PiranhasRemaining = PiranhaMap [Singleton<GameSequenceController>.Instance.Difficulty];
		// The seconds-per-fish pace: 6/3 = 2 at difficulty 0 and 4/8 = 0.5 at difficulty 5. It
		// scales the approach tween, the rear-up delay and, squared, the gap between spawns.
		_TimeScale = TimeMap [Singleton<GameSequenceController>.Instance.Difficulty] / PiranhaMap [Singleton<GameSequenceController>.Instance.Difficulty];
		// y takes 370, 415, 460 and 505, and each row adds a left and a right spot, for eight in
		// total. Source-resolution pixels are scaled to the screen with y flipped, and z marks the
		// side: 0 is left, 1 is right. At y = 370 the left x is 360 − 7.5 = 352.5 and the right x
		// is 607.5.
		for (int y = 370; y <= 540; y += 45) {
			_Positions.Add (new Vector3((360f + (y - 340) * -0.25f) / SourceResolution.x * Screen.width,
				(SourceResolution.y - y) / SourceResolution.y * Screen.height, 0f));
			_Positions.Add (new Vector3((600f + (y - 340) * 0.25f) / SourceResolution.x * Screen.width,
				(SourceResolution.y - y) / SourceResolution.y * Screen.height, 1f));
		}
		yield return base.Start ();
		yield return new WaitForSeconds (2.0f);
		yield return AddNextFish ();
	}

	/// <summary>
	/// Outlasting the timer counts as a win.
	/// </summary>
	protected override void HandleTimeOut () {
		HandleVictory ();
	}
	protected override void HandleVictory ()
	{
		if (_GameOver) {
			return;
		}
		Singleton<TimerBarController>.Instance.Stop ();
		Singleton<TimerBarController>.Instance.Hide ();
		_GameOver = true;
		float temp = 0f;
		// A zero-length tween delayed 0.66 s serves as a timer before the next game starts.
		DOTween.To( () => temp, x => temp = x, 0f, 0f).SetDelay(0.66f).OnComplete( () => {
			Singleton<GameSequenceController>.Instance.NextGame(true);
		});
	}

	protected override void HandleFailure () {
		if (_GameOver) {
			return;
		}
		Singleton<TimerBarController>.Instance.Stop ();
		Singleton<TimerBarController>.Instance.Hide ();
		FishParent.SetActive (false);
		_GameOver = true;
		CutsceneAnimation.state.SetAnimation (0, FailureAnimation, false);
		// The cutscene is shifted 2 units along negative z so it draws over the scene.
		CutsceneAnimation.transform.Translate (0, 0, -2);
		CutsceneAnimation.state.Complete += delegate( Spine.AnimationState state, int index, int loop ) {
			Singleton<GameSequenceController>.Instance.NextGame(false);
		};
	}

	private IEnumerator AddNextFish() {
		if (_GameOver) {
			yield break;
		}
		GameObject piranha = Instantiate (PiranhaPrefab);
		piranha.GetComponent<PiranhaBehaviour> ().Controller = this;
		piranha.transform.parent = FishParent.transform;
		// Only the first Count − 4 entries can be picked, and the picked spot moves to the end, so
		// a new fish never reuses any of the four most recently used spots.
		int idx = Random.Range (0, _Positions.Count - 4);
		Vector3 pos = _Positions [idx];
		_Positions.RemoveAt (idx);
		_Positions.Add (pos);
		// Right-side spots mirror the fish horizontally so it faces inward.
		if (pos.z == 1f) {
			piranha.transform.localScale = new Vector3 (-piranha.transform.localScale.x, piranha.transform.localScale.y, 1f);
		}
		// Jitters the spot by up to 80 source pixels against the facing sign and up to 60 pixels
		// downward.
		pos.x -= Random.Range (0f, 80f) / SourceResolution.x * Screen.width * Mathf.Sign (piranha.transform.localScale.x);
		pos.y -= Random.Range(0f, 60f) / SourceResolution.y * Screen.height;
		Vector3 targetPos = MainCamera.ScreenToWorldPoint (pos);
		targetPos.z = -2f;
		// The aim point is source (480 ∓ 40, 380), with the offset set by facing. The rotation
		// comes from atan2 of the vertical gap over the absolute horizontal gap, in degrees,
		// negated and signed by facing.
		float destY = (SourceResolution.y - 380f) / SourceResolution.y * Screen.height;
		float destX = (480 - Mathf.Sign (piranha.transform.localScale.x) * 40f) / SourceResolution.x * Screen.width;
		float lineX = pos.x - destX;
		float lineY = pos.y - destY;
		float rot = Mathf.Atan2 (lineY, Mathf.Abs (lineX)) * 180f / Mathf.PI * -1f * Mathf.Sign (piranha.transform.localScale.x);
		piranha.transform.rotation = Quaternion.Euler (0f, 0f, rot);
		// The start point continues the spot-to-aim line outward by 3× horizontally and 2.25×
		// vertically, so the fish swoops in along its own heading.
		Vector3 startPos = MainCamera.ScreenToWorldPoint (pos + new Vector3 (lineX * 3f, lineY * 2.25f, 0f));
		startPos.z = -2f;
		piranha.transform.position = startPos;
		Audio.PlayOneShot (SwishSFX);
		piranha.transform.DOMove (targetPos, 0.25f * _TimeScale).SetEase (Ease.OutQuad).OnComplete( () => {
			piranha.GetComponent<PiranhaBehaviour>().RearUp(_TimeScale);
		});
		// Decremented only after the fish is launched, so zero means the last fish is already on
		// its way.
		_PiranhasRemaining--;
		if (_PiranhasRemaining > 0 && !_GameOver) {
			yield return new WaitForSeconds (_TimeScale * _TimeScale);
			// Nesting the coroutine chains spawns until the count runs out or the game ends.
			yield return AddNextFish ();
		}
	}
}
