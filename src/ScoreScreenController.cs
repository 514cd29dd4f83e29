/*
 * Runs the between-rounds score screen and the final game over screen. Show starts ShowCoroutine,
 * which reveals the panel and may hand control to ExtraLifeController on a game over. It then
 * plays the death animation for the life just lost and counts the round and bonus points through
 * CountScores. After that it either hides itself or leaves animation-complete handlers to build
 * the game over panel through GameOverComplete and CountCoins. Nearly every wait polls
 * PauseController.Instance.Visible, so counting freezes while paused. Button handlers run the
 * pledge prompt, the share popup with frame capture, replay, main menu and the coin-doubling video
 * reward, which shares the "DouBleGoldTimer" PlayerPrefs key with CountCoins.
 */
#region

using DG.Tweening;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

#endregion

public class ScoreScreenController : Singleton<ScoreScreenController>
{
	/// <summary>
	/// Bonus labels and point values shown after a won round. Values may be negative. NextPositive
	/// walks this list in a cycle, starting from a random index that Init picks.
	/// </summary>
	private static readonly List<KeyValuePair<string, int>> BonusScorePositive =
		new List<KeyValuePair<string, int>>
		{
			new KeyValuePair<string, int>("装扮奖励", 22),
			new KeyValuePair<string, int>("给予特别的你", 4),
			new KeyValuePair<string, int>("这是你应得的", 19),
			new KeyValuePair<string, int>(":-)", 10),
			new KeyValuePair<string, int>("小小奖励", 3),
			new KeyValuePair<string, int>("DUUUUDE", 30),
			new KeyValuePair<string, int>("好极了！", 41),
			new KeyValuePair<string, int>("唉...", -35),
			new KeyValuePair<string, int>("运气有点背", -60),
			new KeyValuePair<string, int>("今天真是个好天气", 14)
		};

	/// <summary>
	/// Bonus labels and values for a lost round that is not game over. NextNegative walks this list
	/// in a cycle from a random start.
	/// </summary>
	private static readonly List<KeyValuePair<string, int>> BonusScoreNegative =
		new List<KeyValuePair<string, int>>
		{
			new KeyValuePair<string, int>("好的尝试", 25),
			new KeyValuePair<string, int>("可怜的奖励", 36),
			new KeyValuePair<string, int>("雪上加霜", -44),
			new KeyValuePair<string, int>("哎呀！", -39),
			new KeyValuePair<string, int>("介意你说的话", -15),
			new KeyValuePair<string, int>("必须更努力", -22),
			new KeyValuePair<string, int>("一线希望", 99),
			new KeyValuePair<string, int>("如此之近", 17)
		};

	/// <summary>
	/// Points for a won round. CountScores counts this down in steps of 5, so 100 takes 20 frames.
	/// </summary>
	public const int BaseWinScore = 100;

	public GameObject Contents = null;

	public GameObject CustomAvatarContainer = null;

	public GameObject Background = null;

	public TextMeshProUGUI TotalScore = null;

	public TextMeshProUGUI LevelScore = null;

	public TextMeshProUGUI LevelScoreText = null;

	public TextMeshProUGUI OtherScore = null;

	public TextMeshProUGUI OtherName = null;

	public SkeletonGraphic[] Lives = null;

	public BeanAppearance[] CustomLives = null;

	public BeanAppearance CustomShareAnim = null;

	public AudioSource Audio = null;

	public AudioSource LoopAudio = null;

	public GameObject SharePopup = null;

	public GameObject SharePopupRT = null;

	public FrameCapturer CaptureCamera = null;

	public YYImageWrapper ImageConverter = null;

	public Camera UICamera = null;

	public TextMeshProUGUI ShareText = null;

	public TextMeshProUGUI ShareTextRT = null;

	public GameObject ShareSpinner = null;

	[Header("Game Over Objects")]
	public GameObject GameOverContainer = null;

	public GameObject GameOverText = null;

	public GameObject RegularGOContainer = null;

	public GameObject CharacterGOContainer = null;

	public TextMeshProUGUI BestScoreText = null;

	public TextMeshProUGUI UnlockText = null;

	public TextMeshProUGUI GoalText = null;

	public TextMeshProUGUI CoinScore = null;

	public Button PledgeButton = null;

	public CanvasGroup PledgeContainer = null;

	public SkeletonGraphic PledgeAnim = null;

	public CanvasGroup PledgeBubble = null;

	public GameObject CoinsDoubledText = null;

	public Button PledgeYesButton = null;

	public Button PledgeNoButton = null;

	public GameObject ShareToFacebookButton = null;

	public Button DoubleGoldButton = null;

	[Header("Audio Clips")]
	public AudioClip GraveBounceSFX;

	public AudioClip KidneyDieSFX;

	public GameObject PlayAgainButton;

	/// <summary>
	/// Holds -1 until Init sets a random start. NextNegative must not run before Init.
	/// </summary>
	private int _NegativeScoreIdx = -1;

	/// <summary>
	/// Holds -1 until Init sets a random start. NextPositive must not run before Init.
	/// </summary>
	private int _PositiveScoreIdx = -1;

	private bool _Visible;

	/// <summary>
	/// Set by CueFaster. The end of a non-game-over ShowCoroutine reads it once, calls ShowFaster
	/// and clears it.
	/// </summary>
	private bool _CueFaster;

	/// <summary>
	/// True while a custom bean plays the death animation for a lost, non-final life.
	/// LoseLiveAnimationComplete clears it, and ShowCoroutine waits on it.
	/// </summary>
	private bool _WaitingForAnimation;

	private byte[] _ShareGIFBytes;
	/// <summary>
	/// On game over, parsed from the displayed total. double.Parse throws if that text is not a
	/// number.
	/// </summary>
	public double currentScore;
	public GameObject doubleAwardPanel;
	public GameObject NotNetworkPanel;

	public bool IsVisible => _Visible;

	protected override void Init()
	{
		base.Init();
		// The int overload of Random.Range excludes the upper bound, so each start index falls in
		// 0..Count-1.
		_NegativeScoreIdx = Random.Range(0, BonusScoreNegative.Count);
		_PositiveScoreIdx = Random.Range(0, BonusScorePositive.Count);
		// Bean mode hides the Spine lives and uses the custom beans. Each bean's idle animation is
		// advanced by 0.01 + 0.2 × index seconds, so beans 0, 1 and 2 start at 0.01, 0.21 and 0.41
		// s and do not move in step.
		if (GameSaveManager.Instance.UseBeanInGame)
		{
			var idx = 0;
			foreach (var bean in CustomLives)
			{
				// Beans are built here but kept hidden until ShowCoroutine calls Show(true).
				bean.Show(false);
				bean.LoadBeanState(GameSaveManager.Instance.CurrentBean);
				bean.RebuildCharacter();
				bean.ApplyColorToSlots();
				bean.PlayAnimation(bean.CurrentIdleName, true);
				bean.Animation.Update(0.01f + 0.2f * idx);
				bean.SetOrder(2);
				idx++;
			}

			foreach (var life in Lives)
			{
				life.gameObject.SetActive(false);
			}
		}
		else
		{
			foreach (var bean in CustomLives)
			{
				bean.gameObject.SetActive(false);
			}

			foreach (var life in Lives)
			{
				life.gameObject.SetActive(true);
			}
		}

        ShareToFacebookButton.SetActive(false);
		// Init ends with the screen hidden and _Visible false.
		Hide();
	}

	public void Show(bool gameOver = false)
	{
		PauseController.Instance.HidePauseButton();
		// The pause button is hidden before the coroutine starts. The coroutine still waits
		// whenever the pause menu is open.
		StartCoroutine(ShowCoroutine(gameOver));
	}

	public void CueFaster()
	{
		_CueFaster = true;
	}

	public void Hide()
	{
		StoreController.Instance.HideCoinCounter();
		Contents.SetActive(false);
		CustomAvatarContainer.SetActive(false);
		Background.SetActive(false);
		RegularGOContainer.SetActive(false);
		GameOverContainer.SetActive(false);
		_Visible = false;
	}
	//显示支票
	public void ShowPledge()
	{
		// A player who has already pledged skips the prompt and sees only the bubble.
		if (PlayerData.Instance.HasPledged())
		{
			ShowPledgeBubble();
			return;
		}

		PledgeContainer.gameObject.SetActive(true);
		// Alpha is set to 0 before the fade, so the prompt fades in from fully transparent.
		PledgeContainer.alpha = 0;
		PledgeAnim.AnimationState.SetAnimation(0, "blink", true);
		PledgeContainer.DOFade(1, 0.2f);

		// Re-enables the buttons that CancelPledge and PromisePledge turn off.
		PledgeNoButton.interactable = true;
		PledgeYesButton.interactable = true;
	}

	public void HidePledge(bool success)
	{
		PledgeContainer.alpha = 1;
		// The container is deactivated only after the fade ends. The pledge is recorded, and the
		// analytics event sent, only when success is true.
		PledgeContainer.DOFade(0, 0.2f).OnComplete(() =>
		{
			PledgeContainer.gameObject.SetActive(false);
			if (success)
			{
				Analytics.CustomEvent("TakePledge");
				PlayerData.Instance.SetPledged();
				ShowPledgeBubble();
			}
		})
		;
	}

	public void ShowPledgeBubble()
	{
		// Killing running tweens first lets repeated calls restart the chain cleanly. The chain
		// fades in over 0.2 s, holds 3 s, fades out over 0.2 s, then deactivates.
		DOTween.Kill(PledgeBubble);
		PledgeBubble.gameObject.SetActive(true);
		PledgeBubble.alpha = 0;
		PledgeBubble.DOFade(1, 0.2f).OnComplete(() => PledgeBubble.DOFade(0, 0.2f).SetDelay(3).OnComplete(() => PledgeBubble.gameObject.SetActive(false)));
	}

	public void CancelPledge()
	{
		PledgeAnim.AnimationState.SetAnimation(0, "negative", false);
		// The handler removes itself in PledgeNegativeComplete. Disabling both buttons prevents a
		// second tap from adding a second subscription.
		PledgeAnim.AnimationState.Complete += PledgeNegativeComplete;
		PledgeNoButton.interactable = false;
		PledgeYesButton.interactable = false;
	}

	public void PromisePledge()
	{
		PledgeAnim.AnimationState.SetAnimation(0, "positive", false);
		// Same single-fire pattern as CancelPledge, through PledgePositiveComplete.
		PledgeAnim.AnimationState.Complete += PledgePositiveComplete;
		PledgeNoButton.interactable = false;
		PledgeYesButton.interactable = false;
	}
//分享界面
	public void ShowSharePopup()
	{
		StoreController.Instance.HideCoinCounter();
		Contents.SetActive(false);

		SharePopup.SetActive(true);
		SharePopupRT.SetActive(true);
		CustomShareAnim.gameObject.SetActive(true);
		// Both share labels show the current total score.
		ShareText.text = GameSequenceController.Instance.Score.ToString();
		ShareTextRT.text = GameSequenceController.Instance.Score.ToString();
		CustomShareAnim.LoadBeanState(GameSaveManager.Instance.CurrentBean);
		CustomShareAnim.RebuildCharacter();
		CustomShareAnim.ApplyColorToSlots();
		CustomShareAnim.SetOrder(2);
		// Finds the death animation part equipped on the current bean. Its AssetID names the
		// animation to play. Its sound is loaded from Resources at bundle name + "SFX_" + ID, so
		// bundle "Bean/" with ID 3 gives "Bean/SFX_3".
		var part = DataManager.Instance.FindPart(BeanPartData.Type.Death_Animation,
			GameSaveManager.Instance.CurrentBean.AttireIDs[BeanPartData.Type.Death_Animation]);
		CustomShareAnim.PlayAnimation(part.AssetID, false);
		var sfxName = part.ArtAssetBundleName + "SFX_" + part.ID;
		var sfxObject = Resources.Load(sfxName);
		// The as cast gives null when the asset is missing or is not an AudioClip, and then no
		// sound plays.
		var sfxClip = sfxObject as AudioClip;
		if (sfxClip != null)
		{
			var sfx = CustomShareAnim.GetComponent<AudioSource>();
			if (sfx != null)
			{
				sfx.loop = false;
				sfx.clip = sfxClip;
				sfx.Play();
			}
		}
		//----分享的gif
		CaptureCamera.gameObject.SetActive(true);
		// Capture height is 412 pixels and width follows the camera aspect: aspect 1.5 gives 618.
		// Frames are taken 10 times a second.
		CaptureCamera.ImageSize.y = 412;
		CaptureCamera.ImageSize.x = 412 * CaptureCamera.Camera.aspect;
		CaptureCamera.FrameRate = 10;
		CaptureCamera.StartCapture();

		CustomShareAnim.Show(true);
		// OnCaptureComplete removes itself on the first completion, so capture stops after one
		// play of the death animation.
		CustomShareAnim.OnAnimationCompleted += OnCaptureComplete;
	}


	public void HideSharePopup()
	{
		// Reverses ShowSharePopup and turns off the spinner.
		StoreController.Instance.ShowCoinCounter();
		Contents.SetActive(true);

		SharePopup.SetActive(false);
		SharePopupRT.SetActive(false);
		CustomShareAnim.gameObject.SetActive(false);
		ShareSpinner.SetActive(false);
	}

	void OnCaptureComplete(BeanAppearance characterAppearanceController)
	{
		CustomShareAnim.OnAnimationCompleted -= OnCaptureComplete;
		// Capture stops when the bean's animation ends, and the first captured frame is dropped.
		CaptureCamera.StopCapture();

		CaptureCamera.Frames.RemoveAt(0);

		Debug.Log("[FB] Attempting to authenticate...");
	}



	IEnumerator LoadBytesOfShareGIF()
	{
		var filename = Application.persistentDataPath + "/share.gif";
		var file = new WWW("file://" + filename);
		while (!file.isDone)
		{
			yield return null;
		}

		_ShareGIFBytes = file.bytes;
	}

	void ShareGIFSuccess()
	{
		// Reports success, then closes the share popup and restores the score contents.
		ShareStatusPopup.Instance.OpenPopup("Hooray!", "Successfully shared to Facebook!");
		HideSharePopup();
	}

	void ShareGIFFail()
	{
		// Reports failure, then closes the share popup in the same way as a success.
		ShareStatusPopup.Instance.OpenPopup("Sorry!", "Unable to share to Facebook at this time.");
		HideSharePopup();
	}

	private void PledgeNegativeComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// Unsubscribes first, so later completions on the same AnimationState do not call
		// HidePledge again.
		PledgeAnim.AnimationState.Complete -= PledgeNegativeComplete;
		HidePledge(false);
	}

	private void PledgePositiveComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		PledgeAnim.AnimationState.Complete -= PledgePositiveComplete;
		HidePledge(true);
	}

	private KeyValuePair<string, int> NextPositive()
	{
		// Returns the current entry, then advances with wrap-around. With 10 entries and index 9,
		// it returns entry 9 and the next call gets entry 0.
		var ret = _PositiveScoreIdx;
		_PositiveScoreIdx = (_PositiveScoreIdx + 1) % BonusScorePositive.Count;
		return BonusScorePositive[ret];
	}

	private KeyValuePair<string, int> NextNegative()
	{
		var ret = _NegativeScoreIdx;
		_NegativeScoreIdx = (_NegativeScoreIdx + 1) % BonusScoreNegative.Count;
		return BonusScoreNegative[ret];
	}

	private IEnumerator ShowCoroutine(bool gameOver)
	{
		// Stays the default pair, with value 0, only on a game-over loss, and that path never adds
		// it to the score.
		var bonus = new KeyValuePair<string, int>();
        CoinsDoubledText.SetActive(false);
		_Visible = true;
		Contents.SetActive(true);
		Background.SetActive(true);
		// Practice and other non-normal runs hide the coin and best-score labels for the whole
		// screen.
		if (GameSequenceController.Instance.CurrentGameType != GameSequenceController.GameType.Normal)
		{
			CoinScore.gameObject.SetActive(false);
			BestScoreText.gameObject.SetActive(false);
		}

		StoreController.Instance.ShowCoinCounter();
		// Waits one frame after activating the panel before animating the lives.
		yield return null;
		if (GameSaveManager.Instance.UseBeanInGame)
		{
			CustomAvatarContainer.SetActive(true);
			foreach (var bean in CustomLives)
			{
				bean.Show(true);
			}
		}
		else
		{
			// Resets the Spine lives to opaque white, undoing the fade that GameOverComplete
			// applies. This needs at least three entries in Lives.
			Lives[0].color = Color.white;
			Lives[1].color = Color.white;
			Lives[2].color = Color.white;
		}

		if (gameOver)
		{
            //续命页面
            currentScore = double.Parse(TotalScore.text);
            // An extra life is offered only when the displayed total is above zero.
            if (currentScore > 0)
                ExtraLifeController.Instance.Show();
		}

		// Waits for the pause menu and then the extra-life offer to close before going on.
		while (PauseController.Instance.Visible)
		{
			yield return null;
		}

		while (ExtraLifeController.Instance.Visible)
		{
			yield return null;
		}

		// An accepted extra life clears the flag, grants a life and reloads the current game
		// scene. The screen hides after 0.5 s, and no scoring or death animation runs.
		if (ExtraLifeController.Instance.EarnedExtraLife)
		{
			ExtraLifeController.Instance.EarnedExtraLife = false;
			gameOver = false;
			GameSequenceController.Instance.GiveLife();
			SceneLoader.Instance.LoadScene(GameSequenceController.Instance.CurrentGame);
			yield return new WaitForSeconds(0.5f);
			Hide();
			yield break;
		}

		if (!GameSequenceController.Instance.DidWin)
		{
			// LivesLeft, clamped to 0..3, picks which life plays its death. LivesLeft 2 animates
			// index 2, and 0 animates index 0.
			var lifeIdx = Mathf.Clamp(GameSequenceController.Instance.LivesLeft, 0, 3);
			if (GameSaveManager.Instance.UseBeanInGame)
			{
				var part = DataManager.Instance.FindPart(BeanPartData.Type.Death_Animation,
					GameSaveManager.Instance.CurrentBean.AttireIDs[BeanPartData.Type.Death_Animation]);
				// On game over, the completion handler builds the game over panel. Otherwise the
				// waiting flag is set, and LoseLiveAnimationComplete clears it.
				CustomLives[lifeIdx].PlayAnimation(part.AssetID, false);
				if (gameOver)
				{
					CustomLives[lifeIdx].OnAnimationCompleted += CustomGameOverComplete;
				}
				else
				{
					CustomLives[lifeIdx].OnAnimationCompleted += LoseLiveAnimationComplete;
					_WaitingForAnimation = true;
				}

				var sfxName = part.ArtAssetBundleName + "SFX_" + part.ID;
				var sfxObject = Resources.Load(sfxName);
				var sfxClip = sfxObject as AudioClip;
				if (sfxClip != null)
				{
					var sfx = CustomLives[lifeIdx].GetComponent<AudioSource>();
					if (sfx != null)
					{
						sfx.loop = false;
						sfx.clip = sfxClip;
						sfx.Play();
					}
				}
			}
			else
			{
				// In Spine mode, a completion handler is attached only on game over. A lost life
				// that is not final uses a fixed 1 s wait instead.
				Lives[lifeIdx].AnimationState.SetAnimation(0, "Kidney_grave", false);
				if (gameOver)
				{
					Lives[lifeIdx].AnimationState.Complete += GameOverComplete;
				}
				Audio.PlayOneShot(KidneyDieSFX);
			}
		}

		while (PauseController.Instance.Visible)
		{
			yield return null;
		}

		// CountScores starts its display from Score, so the 100 is added to Score only after
		// counting ends. This keeps the display from counting it twice.
		if (GameSequenceController.Instance.DidWin)
		{
			bonus = NextPositive();
			yield return CountScores(BaseWinScore, bonus);
			GameSequenceController.Instance.Score += BaseWinScore;
		}
		else
		{
			// A loss that is not final counts a level score of 0 plus a negative-list bonus. On
			// game over the bonus fields are hidden instead.
			if (!gameOver)
			{
				bonus = NextNegative();
				yield return CountScores(0, bonus);
			}
			else
			{
				OtherScore.gameObject.SetActive(false);
				OtherName.gameObject.SetActive(false);
			}
		}

		if (!gameOver)
		{
			// The bonus reaches Score only here, after its animation. A win with bonus 22 adds 100
			// and then 22.
			GameSequenceController.Instance.Score += bonus.Value;
			while (PauseController.Instance.Visible)
			{
				yield return null;
			}

			// A lost bean life waits for its death animation plus 0.2 s. Every other case waits a
			// fixed 1 s.
			if (GameSaveManager.Instance.UseBeanInGame && !GameSequenceController.Instance.DidWin)
			{
				while (_WaitingForAnimation)
				{
					yield return null;
				}

				yield return new WaitForSeconds(0.2f);
			}
			else
			{
				yield return new WaitForSeconds(1);
			}

			while (PauseController.Instance.Visible)
			{
				yield return null;
			}

			if (_CueFaster)
			{
				GameSequenceController.Instance.ShowFaster();
				_CueFaster = false;
			}

			while (PauseController.Instance.Visible)
			{
				yield return null;
			}

			// Only screens that are not game over hide themselves. The game over panel stays up
			// until replay or menu.
			Hide();
		}
	}

	private void LoseLiveAnimationComplete(BeanAppearance characterAppearanceController)
	{
		// The handler removes itself, so each subscription in ShowCoroutine fires once.
		characterAppearanceController.OnAnimationCompleted -= LoseLiveAnimationComplete;
		_WaitingForAnimation = false;
	}

	private void CustomGameOverComplete(BeanAppearance characterAppearanceController)
	{
		characterAppearanceController.OnAnimationCompleted -= CustomGameOverComplete;
		// Forwards to GameOverComplete with the bean's skeleton state. GameOverComplete ignores
		// the track and loop arguments.
		GameOverComplete(characterAppearanceController.Animation.state, 0, 0);
	}

	/// <summary>
	/// Runs once the death animation ends on the last life. It records the high score in a
	/// normal run, and then chooses the game over panel: regular, or the new character unlock.
	/// </summary>
	private void GameOverComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		PauseController.Instance.HidePauseButton();
		StoreController.Instance.ShowCoinCounter();
        SFXController.Instance.PlayMusic(SFXController.Instance.TitleMusic);
        if (!GameSaveManager.Instance.UseBeanInGame)
		{
			// Unsubscribes from the same clamped index that ShowCoroutine used, which relies on
			// LivesLeft not having changed since.
			var lifeIdx = Mathf.Clamp(GameSequenceController.Instance.LivesLeft, 0, 3);
			Lives[lifeIdx].AnimationState.Complete -= GameOverComplete;
		}
		bool newHighScore = false;
		if (GameSequenceController.Instance.CurrentGameType == GameSequenceController.GameType.Normal)
		{
			// SetHighScore's result sets newHighScore, which picks the best-score message. Only
			// normal runs record a score.
			newHighScore = PlayerData.Instance.SetHighScore(GameSequenceController.Instance.Score);
        }

        GameOverContainer.SetActive(true);
		LevelScore.gameObject.SetActive(false);
		LevelScoreText.gameObject.SetActive(false);

		// The title moves to local y 392 over 0.4 s. The panel and its text are chosen when the
		// move ends.
		GameOverText.transform.DOLocalMoveY(392, 0.4f).OnComplete(() => {
			if (GameSequenceController.Instance.CurrentGameType != GameSequenceController.GameType.Normal)
			{
				RegularGOContainer.SetActive(true);
				GoalText.text = "坚持练习来提高你的技能!";
				RegularGOContainer.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);
			}
			else
			{
				// Coins are counted only in a normal run, and only after the game over title has
				// moved into place.
				StartCoroutine(CountCoins(GameSequenceController.Instance.Score));
				// The new-things flag selects the character-unlock panel. The new-video flag then
				// chooses which message it shows.
				if (PlayerData.Instance.GetHasNewThingsOnTitle())
				{
					CharacterGOContainer.SetActive(true);
					if (PlayerData.Instance.GetHasNewVideoOnTitle())
					{
						UnlockText.text = "继续玩，来解锁更多角色!";
                    }
					else
					{
						UnlockText.text = "做得好!你已经为你的火车站解锁了一个新角色.";
					}
					CharacterGOContainer.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);
                }
				else
				{
					//当没有角色可用的时候
					RegularGOContainer.SetActive(true);
					if(PlayerData.Instance.GetGameIsComplete())
					{
						GoalText.text = "到目前为止，您已经解锁了所有的东西!";
					}
					else
					{
						GoalText.text = PlayerData.Instance.GetNextUnlockMessage(true);
					}
					RegularGOContainer.GetComponent<RectTransform>().DOAnchorPosY(0, 0.3f);
				}
			}
		});
		// The pledge button starts fully transparent and fades in over 0.5 s.
		PledgeButton.image.color = new Color(1,1,1,0);
		PledgeButton.image.DOFade(1, 0.5f);

		TotalScore.transform.DOLocalMoveY(275, 0.4f);
		if (GameSequenceController.Instance.CurrentGameType == GameSequenceController.GameType.Normal)
		{
			if(newHighScore)
			{
				BestScoreText.text = "那是你最好的成绩!";
			}
			else
			{
				BestScoreText.text = "最高分: " + PlayerData.Instance.GetHighScore();
			}
			// From() swaps the tween's ends, so the text fades in from alpha 0 to its current
			// alpha.
			BestScoreText.DOFade(0, 0.4f).From();
		}

		if (GameSaveManager.Instance.UseBeanInGame)
		{
			foreach (var ba in CustomLives)
			{
				// Each bean shrinks to scale 0 and is then hidden. Since C# 5, foreach gives each
				// lambda its own copy of ba.
				ba.transform.DOScale(0, 0.4f).OnComplete(
					() =>
					{
						ba.Show(false);
					});
			}
		}
		else
		{
			for (var i = 0; i < Lives.Length; ++i)
			{
				//动画，小人消失！
				Lives[i].transform.DOScaleY(0, 0.4f);
				Lives[i].DOFade(0, 0.4f);
			}
		}
	}

	private IEnumerator CountCoins(int finalScore)
	{
		LoopAudio.Play();
		// Coins are 7.5% of the final score, truncated: 1234 gives 92. A negative score gives 0.
		const float scoreMultiplier = 0.075f;

		var coins = 0;
		var targetCoins = (int)(finalScore * scoreMultiplier);
		if(finalScore < 0)
		{
			targetCoins = 0;
		}
		//设置翻倍数据
		if (PlayerPrefs.HasKey("DouBleGoldTimer"))
		{
			// The doubler counts only if the purchase flag is set and the stored time is within an
			// hour of now, in either direction. Then 92 becomes 184. Otherwise the purchase key is
			// deleted and the double button is offered.
			var t = System.DateTime.Parse(PlayerPrefs.GetString("DouBleGoldTimer"));
			var timeDelta = System.DateTime.Now - t;
			if (GameSaveManager.Instance.HasCoinDoubler && System.Math.Abs(timeDelta.TotalSeconds) <= 60 * 60)
			{
				DoubleGoldButton.gameObject.SetActive(false);
				CoinsDoubledText.SetActive(true);
				targetCoins *= 2;
			}
			else
			{
				PlayerPrefs.DeleteKey("Purchased:DWTD_IAP_COIN_DOUBLER");
				DoubleGoldButton.gameObject.SetActive(true);
				CoinsDoubledText.SetActive(false);
			}
		}
		else
		{
			DoubleGoldButton.gameObject.SetActive(true);
			CoinsDoubledText.SetActive(false);
		}

		CoinScore.text = "获得金币: " + coins;
		// The full amount is awarded before counting, so the loop below only updates the display,
		// one coin per frame. 184 coins take 184 frames.
		GameSaveManager.Instance.AwardMoney((ulong)targetCoins);
		while (coins < targetCoins)
		{
			while (PauseController.Instance.Visible)
			{
				yield return null;
			}
			coins++;
			CoinScore.text = "获得金币: " + coins;
			yield return new WaitForEndOfFrame();
		}

		LoopAudio.Stop();

	}

	private IEnumerator CountScores(int score, KeyValuePair<string, int> bonus)
	{
		LoopAudio.Play();

		TotalScore.text = GameSequenceController.Instance.Score.ToString();
		// The total starts at the current Score and the level line at the round's points.
		LevelScore.text = score.ToString();

		var bonusCount = bonus.Value;
		var displayScore = GameSequenceController.Instance.Score;
		var countDownThisScore = score;
		var bonusCurValue = 0;

		// A zero bonus leaves the bonus name and value blank.
		if (bonus.Value == 0)
		{
			OtherScore.text = string.Empty;
			OtherName.text = string.Empty;
		}
		else
		{
			OtherScore.text = bonus.Value.ToString();
			OtherName.text = bonus.Key;
		}

		// Counts in steps of 5. Only 100 and 0 are passed here, both multiples of 5, so the level
		// line ends at exactly 0.
		while (countDownThisScore > 0)
		{
			while (PauseController.Instance.Visible)
			{
				yield return null;
			}

			countDownThisScore -= 5;
			displayScore += 5;
			TotalScore.text = displayScore.ToString();
			LevelScore.text = countDownThisScore.ToString();
			yield return new WaitForEndOfFrame();
		}
		LoopAudio.Stop();
		yield return new WaitForSeconds(0.6f);
		LoopAudio.Play();

		// Moves toward the bonus in steps of 5 while more than 5 away, then in steps of 1. Bonus
		// 22 goes 5, 10, 15, 20, 21, 22. Bonus -35 goes -5 through -30, then -31 to -35.
		// OtherScore shows what is left to count.
		while (bonusCount != bonusCurValue)
		{
			if (bonusCount > bonusCurValue + 5)
			{
				bonusCurValue += 5;
				displayScore += 5;
			}
			else
			{
				if (bonusCount < bonusCurValue - 5)
				{
					bonusCurValue -= 5;
					displayScore -= 5;
				}
				else
				{
					if (bonusCount > bonusCurValue)
					{
						bonusCurValue++;
						displayScore++;
					}
					else
					{
						bonusCurValue--;
						displayScore--;
					}
				}
			}

			while (PauseController.Instance.Visible)
			{
				yield return null;
			}

			TotalScore.text = displayScore.ToString();
			OtherScore.text = (bonusCount - bonusCurValue).ToString();
			yield return new WaitForEndOfFrame();
		}
		LoopAudio.Stop();
	}

	private IEnumerator PlayAgainCoroutine()
	{
		// Fades to black, then restarts the sequence with the same game type.
		FadeController.Instance.FadeToBlack(() =>
		{
			GameSequenceController.Instance.Initialize(GameSequenceController.Instance.CurrentGameType);
		});

		yield return null;
	}

	void OnAdWillClose()
	{
		// Same restart as PlayAgainCoroutine: fade to black, then reinitialize the current game
		// type.
		FadeController.Instance.FadeToBlack(() =>
		{
			GameSequenceController.Instance.Initialize(GameSequenceController.Instance.CurrentGameType);
		});
	}

	public void OnPlayAgain()
	{
		// Input is ignored during a fade, so repeated taps cannot start a second restart.
		if (FadeController.Instance.IsFading) return;

		Analytics.CustomEvent("PlayAgain");
		StartCoroutine(PlayAgainCoroutine());

    }

	public void OnMainMenu()
	{
		if (FadeController.Instance.IsFading) return;
		FadeController.Instance.FadeToBlack(() =>
		{
             // Loads Main, then unloads this ScoreScreen scene inside the fade callback.
             SceneLoader.Instance.LoadScene("Main");
			SceneManager.UnloadSceneAsync("ScoreScreen");
		});
	}

	public void OnPractice()
	{
		if (FadeController.Instance.IsFading) return;

		PlaylistController.Instance.Open();
	}



    //双倍按钮页面
    public void AwardPanelShow()
    {
        // Opens the panel whose buttons lead to DoubleVideoShow.
        doubleAwardPanel.SetActive(true);
    }
    public void DoubleVideoShow()
    {
        // With no network, an error panel appears. Otherwise the video is requested with the
        // "DoubleCoin_Over" placement. The offer panel closes either way.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            NotNetworkPanel.SetActive(true);
        }
        else
        {
            SDKAdaptController.instance.SDKVideoShow("DoubleCoin_Over");        
        }
        doubleAwardPanel.SetActive(false);
    }
    public void SDKVideoBackDoubleCoin()
    {
        // The reward callback stamps the current time, which CountCoins parses to check the
        // one-hour doubling window. It sets the doubler flags and then returns to the main menu.
        PlayerPrefs.SetString("DouBleGoldTimer", System.DateTime.Now.ToString());
        ProductItem.isCanAwardDoubleGold = true;
        PlayerPrefs.SetInt("Purchased:DWTD_IAP_COIN_DOUBLER", 1);
        OnMainMenu();
    }


}
