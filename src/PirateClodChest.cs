/*
 * Controls one chest in the shuffle game. The IsSafe setter picks the gold or psycho animation;
 * Start freezes it with timeScale 0 until StartTween lets it play. MoveToAnchor either snaps the
 * chest to an anchor or moves it there along a bent path in two eased halves. OnMouseDown is the
 * player's pick and is ignored unless the controller is choosing and nothing has been tapped yet.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

public class PirateClodChest : MonoBehaviour {
	public SkeletonAnimation Animation;
	public PirateClodSceneController Controller;
	public GameObject Psycho;
	public GameObject Gold;
	public string PsychoAnim;
	public string GoldAnim;

	private bool _IsSafe = false;

	public bool IsSafe {
		get {
			return _IsSafe;
		}
		set {
			_IsSafe = value;
			if (_IsSafe) {
				// The animation is only queued here; it stays still while timeScale is 0 and plays
				// once StartTween runs.
				Animation.state.SetAnimation (0, GoldAnim, false);
			} else {
				Animation.state.SetAnimation (0, PsychoAnim, false);
			}
		}
	}

	public GameObject CurrentAnchor {
		get;
		private set;
	}

	public bool Moving {
		get;
		private set;
	}

	public void StartTween() {
		Animation.timeScale = 1f;
	}

	public void MoveToAnchor(GameObject newAnchor, bool moveForward, float time) {
		if (time <= 0f) {
			transform.localPosition = newAnchor.transform.localPosition;
			// The snap path leaves Moving unchanged.
			CurrentAnchor = newAnchor;
		} else {
			Moving = true;
			// Sorting order 1 for the forward chest and −1 for the back one keeps crossing chests
			// layered; ResetOrder returns both to 0.
			Animation.GetComponent<Renderer> ().sortingOrder = moveForward ? 1 : -1;
			// CurrentAnchor is the destination as soon as the move starts, so a caller reading it
			// mid-move gets where the chest is heading.
			CurrentAnchor = newAnchor;
			Vector3 between = (newAnchor.transform.localPosition - transform.localPosition) / 2f + transform.localPosition;
			// The midpoint dips 0.5 for forward moves and rises 0.5 for backward ones: going from
			// (0,0) to (2,0) forward passes (1,−0.5), so two swapped chests pass on separate
			// paths.
			between.y += moveForward ? -0.5f : 0.5f;
			transform.DOLocalMove (between, time / 2f).SetEase (Ease.InQuad).OnComplete (() => {
				transform.DOLocalMove (newAnchor.transform.localPosition, time / 2f).SetEase (Ease.OutQuad).OnComplete (() => {
					Moving = false;
				});
			});
		}
	}

	public void ResetOrder() {
		Animation.GetComponent<Renderer> ().sortingOrder = 0;
	}

	void Start() {
		Animation.timeScale = 0f;
	}

	void OnMouseDown() {
		if (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.Tapped || !Controller.Choosing ) {
			return;
		}
		Singleton<TimerBarController>.Instance.Stop ();
		Singleton<TimerBarController>.Instance.Hide ();
		Controller.Tapped = true;
		Controller.Audio.PlayOneShot (Controller.OneChestOpenSFX);

		if (_IsSafe) {
			Controller.Win ();
		} else {
			Controller.Fail ();
		}
	}
}
