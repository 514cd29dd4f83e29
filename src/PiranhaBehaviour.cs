/*
 * Drives one piranha. The scene controller tweens the fish into place and calls RearUp, which
 * starts the lunge animation and, after a delay scaled by timeScale, calls Attack. A fish still
 * rearing at that moment lunges at Controller.Privates and fails the round. Each frame, Update
 * tests touches against the fish's collider, and Flick, which only acts while the fish is Rearing,
 * throws the fish off screen and may win the round. _State holds this progression and starts at
 * Fresh.
 */
using System;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

public class PiranhaBehaviour : MonoBehaviour {
	public PiranhaSceneController Controller;

	public SkeletonAnimation Animation;

	private State _State;

	private Collider2D _Collider;

	public void RearUp(float timeScale) {
		float temp = 0f;
		_State = State.Rearing;
		Animation.loop = false;
		Animation.AnimationName = "piranha_lunging";
		// A zero-length tween serves as a timer: Attack fires after 1 × timeScale seconds, so a
		// timeScale of 2 gives the player 2 seconds to flick.
		DOTween.To (() => temp, x => temp = x, 0f, 0f).SetDelay(1f * timeScale).OnComplete( Attack );
	}

	public enum State {
		Fresh,
		Rearing,
		Flicked,
		Attacking
	}

	private void Attack() {
		if (Controller.GameOver) {
			return;
		}
		// A fish that was flicked during the delay leaves Attack with nothing to do.
		if (_State == State.Rearing) {
			_State = State.Attacking;
			Controller.Audio.PlayOneShot (Controller.BiteSFX);
			// The bite stops 0.2 units short of the target on the side the fish faces, with the
			// side taken from the sign of localScale.x.
			transform.DOMove (Controller.Privates.position - new Vector3 (Mathf.Sign (transform.localScale.x) * 0.2f, 0f, 0f), 0.167f).SetEase (Ease.InQuad).OnComplete( () => {
				Controller.Fail ();
			});
		}
	}

	private void Start() {
		// Update depends on this cached collider, so the fish object needs a Collider2D.
		_Collider = GetComponent<Collider2D> ();
	}

	private void Update() {
		if (Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible ) {
			return;
		}
		Vector3[] touches;
		if (JalraTraHelpers.HasTouch (Controller.MainCamera, out touches)) {
			for (int i = 0; i < touches.Length; i++) {
				// Several touches on one fish can call Flick more than once, but only the first
				// passes the Rearing check.
				if (_Collider.OverlapPoint (touches [i])) {
					Flick ();
				}
			}
		}
	}

	private void Flick() {
		if (Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.GameOver) {
			return;
		}
		if (_State == State.Rearing) {
			Vector2 flickVector = Vector2.zero;

			_State = State.Flicked;
			// This kills only the tweens that target the transform; the untargeted timer from
			// RearUp still calls Attack, which then finds the state Flicked and returns.
			DG.Tweening.DOTween.Kill (transform);

			// Play Audio
			Controller.Audio.PlayOneShot( Controller.SquishSFX, 0.5f);
			Controller.Audio.PlayOneShot( Controller.FlickSFX, 0.25f);

			// flickVector starts at zero, so the direction always comes from the side of world x =
			// 0 the fish is on.
			if (flickVector.x == 0f) {
				flickVector.x = transform.position.x < 0f ? -1f : 1f;
			}

			flickVector.Normalize ();

			// The visible half-width of an orthographic camera is its size times its aspect; at
			// size 5 and aspect 1.6 that is 8, and the fish is sent to x = ±9.6, past the edge.
			float halfWidth = Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect;
			transform.DOMove (new Vector3 (flickVector.x < 0f ? - halfWidth * 1.2f : halfWidth * 1.2f, transform.position.y + flickVector.y * 0.2f, 0f), 0.33f).SetEase (Ease.OutQuad);
			transform.DORotate (new Vector3 (0f, 0f, flickVector.x < 0f ? -180f : 180f), 0.33f, RotateMode.Fast).SetEase (Ease.OutQuad);

			// The count reaches 0 once the last fish has spawned; the round is won when every fish
			// then in the water has been flicked.
			if (Controller.PiranhasRemaining == 0 && Array.TrueForAll (Controller.FishParent.GetComponentsInChildren<PiranhaBehaviour> (), p => p._State == State.Flicked)) {
				Controller.Win ();
			}
		}
	}
}
