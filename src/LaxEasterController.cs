/*
 * Runs an egg-dragging minigame: on start it collects egg components from the children of the egg
 * map, shuffles them, activates the first EggTotal of them and gives each a good or bad type with
 * a random sprite, counting how many of each it made. Each frame it asks every egg to step toward
 * the pointer, and the eggs call back into ClampToCameraBounds, CheckForWin, Win and Fail. On time
 * out it decides win or fail from the basket state and then raises OnGameEnd, which the basket and
 * every initialized egg subscribe to. Victory and failure replace the base cutscene handling with
 * their own background swap, sounds and Spine animation, and go to the next game when that
 * animation completes.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using JalraTra.Core.Common;
using Spine.Unity;
using Spine;

public class LaxEasterController : MiniGame
{
	[Header("Game")]
	public Camera SceneCamera;
	public delegate void OnLaxDelegate();
	public event OnLaxDelegate OnGameEnd;
	public LaxEasterBasketScript Basket;
	public GameObject NormalBG;
	public GameObject EndOfGameBG;
	[Header("Asset Data")]
	[SerializeField]
	private GameObject _EggMap;
	public Sprite[] _GoodEggSprites;
	public Sprite[] _BadEggSprites;
	/// <summary>
	/// The three difficulty tables below each have six entries, so Difficulty must be 0 to 5; for
	/// example difficulty 2 gives 3.5 of time limit, 4 good eggs and 2 bad eggs.
	/// </summary>
	private float[] _DifficultyTime = new float[] { 4f, 4f, 3.5f, 3.5f, 3f, 3f };
	private int[] _GoodEggMap = new int[] { 3, 4, 4, 4, 5, 5 };
	private int[] _BadEggMap = new int[] { 1, 1, 2, 3, 3, 4 };
	private bool _GameStarted;
	/// <summary>
	/// Number of good eggs actually assigned by InitializeEggs; CheckForWin compares the basket
	/// against this count.
	/// </summary>
	private int _GoodEggCount;
	private int _BadEggCount;
	[Header("Audio Objects")]
	public AudioSource OtherAudio;
	public AudioSource OneShotAudio;
	public AudioClip BadEggSFX;
	public AudioClip GoodEggSFX;
	public AudioClip BearBurpSFX;
	public AudioClip EggPickupSFX;
	public AudioClip LaxGulpSFX;
	public AudioClip WinSFX;
	public AudioClip BigBarfSFX;
	public AudioClip EggGulpSFX;
	public AudioClip RetchSFX;
	[Header("Basket")]
	[Range(1f, 10f)]
	public int _BasketShakeIntensity = 10;
	public float _BasketShakeDuration = 0.5f;
	public bool _BasketRotate = true;
	public bool _BasketShake = true;
	[Header("Egg Objects")]
	public float EggDragSpeed = 50f;
	public float EggDragRestrainingOrder = 5f;
	public float EggScale = 1f;
	private List<LaxEasterEggScript> _Eggs = new List<LaxEasterEggScript>();

	public int EggTotal
	{
		// Sum of both quotas, e.g. 5 + 4 = 9 at difficulty 5, so the egg map needs at least that
		// many children or InitializeEggs indexes past the list.
		get { return _GoodEggMap[Singleton<GameSequenceController>.Instance.Difficulty] + _BadEggMap[Singleton<GameSequenceController>.Instance.Difficulty]; }
	}

	public int GoodEggTotal
	{
		get { return _GoodEggMap[Singleton<GameSequenceController>.Instance.Difficulty];  }
	}

	public int BadEggTotal
	{
		get { return _BadEggMap[Singleton<GameSequenceController>.Instance.Difficulty]; }
	}

	public override float TimeLimit
	{
		get { return _DifficultyTime[Singleton<GameSequenceController>.Instance.Difficulty]; }
	}
	public bool CanPlay
	{
		get { return _GameStarted && !GameOver && !Paused; }
	}

	public int Difficulty
	{
		get { return Singleton<GameSequenceController>.Instance.Difficulty; }
	}

	/// <summary>
	/// Eggs are set up before base.Start, which waits for the overlays to close and starts the
	/// timer; only after that does CanPlay turn true.
	/// </summary>
	protected override IEnumerator Start()
	{
		foreach (Transform child in _EggMap.transform)
		{
			_Eggs.Add(child.gameObject.GetComponent<LaxEasterEggScript>());
		}
		ShuffleEggs();
		InitializeEggs();

		Basket.gameObject.SetActive(true);
		OnGameEnd += Basket.HandleGameEnd;
		yield return base.Start();

		// Runs after base.Start, which turned multi-touch on, so that this game only has to track
		// one dragging pointer.
		Input.multiTouchEnabled = false;
		_GameStarted = true;
	}

	void Update()
	{
		if(_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			return;
		}
		// HandleVictory clears this list, so eggs stop moving once the game is won.
		foreach(LaxEasterEggScript egg in _Eggs)
		{
			egg.RefreshView();
		}
	}

	/// <summary>
	/// A win needs no bad egg in the basket and at least as many eggs collected as good eggs were
	/// created; a quota table value is not used here.
	/// </summary>
	public bool CheckForWin()
	{
		if (Basket.BadEgged || Basket.EggsCollected < _GoodEggCount)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Win or Fail sets GameOver before OnGameEnd fires, so when the eggs later fade out and call
	/// Win or Fail, HandleVictory and HandleFailure return at their GameOver check.
	/// </summary>
	protected override void HandleTimeOut()
	{
		if (Basket != null)
		{
			var won = CheckForWin();
			if (won)
			{
				Win();
			}
			else
			{
				Fail();
			}
		}
		else
		{
			Debug.Log("Basket reference not set in scene.");
			Fail();
		}
		if (OnGameEnd != null)
			OnGameEnd();
	}

	protected override void HandleVictory()
	{
		// Guards against a second result, e.g. an egg's fade callback calling Win after a time-out
		// has already decided the game.
		if(GameOver)
		{
			return;
		}
		// The cutscene renderer is switched off here and switched back on in a callback scheduled
		// with a 0.05 delay.
		CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;
		0.05f.Wait(() =>
		{
			CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
		});
		NormalBG.SetActive(false);
		EndOfGameBG.SetActive(true);
		_Eggs.Clear();
		TimerBarController.Instance.Stop();
		TimerBarController.Instance.Hide();
		OneShotAudio.PlayOneShot(WinSFX);
		_GameOver = true;
		// Play out win Animation
		TitleAnim.gameObject.SetActive(false);
		CutsceneAnimation.gameObject.SetActive(true);
		CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
		GameScene.SetActive(false);
		// Subscribed only once per game because of the GameOver check above; the handler removes
		// itself when it runs.
		CutsceneAnimation.state.Complete += OnWinAnimComplete;
	}

	protected override void HandleFailure()
	{
		if(GameOver)
		{
			return;
		}
		CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;
		0.05f.Wait(() =>
		{
			CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
		});
		NormalBG.SetActive(false);
		EndOfGameBG.SetActive(true);
		TimerBarController.Instance.Stop();
		TimerBarController.Instance.Hide();
		_GameOver = true;
		//Play out fail animations
		1f.Wait(() =>
		{
			OtherAudio.PlayOneShot(LaxGulpSFX);
		});
		2f.Wait(() =>
		{
			OneShotAudio.PlayOneShot(BigBarfSFX);
		});
		2f.Wait(() =>
		{
			OtherAudio.PlayOneShot(RetchSFX);
		});
		TitleAnim.gameObject.SetActive(false);
		CutsceneAnimation.gameObject.SetActive(true);
		CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);
		GameScene.SetActive(false);
		CutsceneAnimation.state.Complete += OnFailAnimComplete;
	}

	private void OnWinAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribing first means a later completion on the same Spine state cannot call
		// NextGame a second time.
		CutsceneAnimation.state.Complete -= OnWinAnimComplete;
		CutsceneAnimation.gameObject.SetActive(false);
		Singleton<GameSequenceController>.Instance.NextGame(true);
	}

	private void OnFailAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		CutsceneAnimation.state.Complete -= OnFailAnimComplete;
		CutsceneAnimation.gameObject.SetActive(false);
		Singleton<GameSequenceController>.Instance.NextGame(false);
	}

	/// <summary>
	/// Not a clamp onto the circle: it jumps to the destination only if that lies within radius,
	/// otherwise it keeps the current position; with radius 2 and a destination 3 away, currentPos
	/// comes back.
	/// </summary>
	public Vector3 ClampFromRadius(Vector3 currentPos, Vector3 destination, float radius)
	{
		var targetDist = (destination - currentPos).magnitude;
		if(targetDist <= radius)
		{
			return destination;
		}
		return currentPos;
	}

	/// <summary>
	/// Clamps through viewport space, keeping x and y within the 0 to 1 range of the camera view
	/// while keeping the viewport depth, and falls back to the scene camera when none is passed.
	/// </summary>
	public Vector3 ClampToCameraBounds(Vector3 worldPos, Camera cam = null)
	{
		var theCamera = cam != null ? cam : SceneCamera;
		if (theCamera == null)
		{
			Debug.Log("Camera reference was not set!");
			return new Vector3(0f, 0f, 0f);
		}

		var vpPos = theCamera.WorldToViewportPoint(worldPos);
		vpPos.x = Mathf.Clamp01(vpPos.x);
		vpPos.y = Mathf.Clamp01(vpPos.y);
		return theCamera.ViewportToWorldPoint(vpPos);
	}

	/// <summary>
	/// Fisher-Yates shuffle: integer Random.Range excludes its upper bound, so each slot swaps with
	/// a random slot from itself to the end of the list.
	/// </summary>
	private void ShuffleEggs()
	{
		for (int i = 0; i < _Eggs.Count; i++)
		{
			LaxEasterEggScript temp = _Eggs[i];
			int randomIndex = Random.Range(i, _Eggs.Count);
			_Eggs[i] = _Eggs[randomIndex];
			_Eggs[randomIndex] = temp;
		}
	}

	/// <summary>
	/// Each active egg gets a random preferred type, but a full quota switches it to the other one;
	/// counts grow by one per egg, so after k eggs they sum to k, below EggTotal, and one quota
	/// always has room, e.g. at difficulty 0 with 3 good and 1 bad, a second Bad pick becomes Good.
	/// </summary>
	public void InitializeEggs()
	{
		var upper = SceneCamera.ViewportToWorldPoint(Vector3.zero);
		var lower = SceneCamera.ViewportToWorldPoint(Vector3.one);

		for (int i = 0; i < EggTotal; i++)
		{
			LaxEasterEggScript egg = _Eggs[i].GetComponent<LaxEasterEggScript>();
			egg.gameObject.SetActive(true);
			if (egg != null)
			{
				// Length is excluded by the integer Random.Range, so the pick is Good or Bad only.
				LaxEasterEggScript.EggType eggType = (LaxEasterEggScript.EggType)Random.Range(0, (int)LaxEasterEggScript.EggType.Length);
				Sprite sprite = null;
				switch (eggType)
				{
					case LaxEasterEggScript.EggType.Good:
						{
							// Prefer good eggs
							if (_GoodEggCount < GoodEggTotal)
							{
								int randomSpriteIndex = Random.Range(0, _GoodEggSprites.Length);
								sprite = _GoodEggSprites[randomSpriteIndex];
								_GoodEggCount++;
							}                   
							else if (_BadEggCount < BadEggTotal)
							{
								int randomSpriteIndex = Random.Range(0, _BadEggSprites.Length);
								sprite = _BadEggSprites[randomSpriteIndex];
								eggType = LaxEasterEggScript.EggType.Bad;
								_BadEggCount++;
							}
						}
						break;
					case LaxEasterEggScript.EggType.Bad:
						{
							if (_BadEggCount < BadEggTotal)
							{
								int randomSpriteIndex = Random.Range(0, _BadEggSprites.Length);
								sprite = _BadEggSprites[randomSpriteIndex];
								_BadEggCount++;
							}
							else if (_GoodEggCount < GoodEggTotal)
							{
								int randomSpriteIndex = Random.Range(0, _GoodEggSprites.Length);
								sprite = _GoodEggSprites[randomSpriteIndex];
								eggType = LaxEasterEggScript.EggType.Good;
								_GoodEggCount++;
							}
						}
						break;
					default:
						break;
				}
				// The 0.5 is the egg's fade-out duration when the game ends.
				egg.SetData(this, eggType, sprite, 0.5f);
			}
		}
	}
}
