/*
 * Runs a character-customization screen where the player equips parts on a bean, previews its
 * death animation, buys unowned parts, and saves the bean or records a sticker. Start clones the
 * saved bean into _BeanState as a baseline; reverting a part, or dropping one from a bulk
 * purchase, copies that type's ID back from the baseline. Clicks on spawned part elements update
 * the editor, then FinishedReloading and RefreshSelection resync the highlights and buy buttons,
 * and BeanEditor.Price decides whether Buy or Done is shown. Purchases run as coroutines that wait
 * on popups and then charge money, add inventory items and save. Sticker creation plays the death
 * animation while a capture camera records frames, and writes a thumbnail once the animation
 * completes.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class BuildABeanController : MonoBehaviour
{
	[Header("Data Spawners")]
	public BeanPartDataElementSpawner ElementSpawner;
	[Header("Tabs")]
	public TabController PartTabController;

	public BeanEditorController BeanEditor;

	public GameObject ShowVideoButton;

	public ScrollRect AttireScrollRect;
	public Button DoneButton;
	public Button BuyButton;
	public Button BackButton;
	public GameObject PlayButton;
	public TMPro.TextMeshProUGUI BuyButtonText;
	public Toggle UseInGameToggle;

	public Camera UICamera;
	public FrameCapturer CaptureCamera;
	public YYImageWrapper ImageConverter;
	public GameObject RecordingOverlay;

	public BuySinglePopup BuySingle;
	public BuyMultiplePopup BuyMultiple;

	public AudioSource Audio;
	public Button CreateStickerButton;
	public GameObject GetMoneyButton;

	public GameObject ColorSets;

	/// <summary>
	/// Part types listed by the open tab. It starts empty and is set from the tab page in
	/// HandleSubTabOpened.
	/// </summary>
	private BeanPartData.Type[] _PartFilters = new BeanPartData.Type[0];
	/// <summary>
	/// True while the open tab's first part type is Death_Animation. It decides whether the Play
	/// button comes back after an animation or a capture ends.
	/// </summary>
	private bool _ViewingAnimations = false;

	/// <summary>
	/// Baseline copy of the saved bean, taken in Start. RevertItem and bulk-purchase removals read
	/// part IDs back from it.
	/// </summary>
	private BeanState _BeanState;
	private bool _ChangesMade = false;
	private bool _Animating = false;
	private bool _ShowPlayButton;
	/// <summary>
	/// Kept false during Start so that setting the toggle and selecting the default tab play no
	/// button sounds.
	/// </summary>
	private bool _PlayButtonSounds = false;

	private List<string> _BuyItemIDs = new List<string>();

	/// <summary>
	/// Set in Awake, so it always points at the most recently awakened controller.
	/// </summary>
	public static BuildABeanController buildInstance;

	public delegate void BasicDelegate();
	/// <summary>
	/// Raised at the end of SaveCapture, after the thumbnail is written and the frames are cleared.
	/// </summary>
	public event BasicDelegate OnSaveComplete;

	/// <summary>
	/// Filters queued by RefreshElementSpawnerAward. They are applied once after the next tab
	/// opens, override that tab's own filters, and are then cleared.
	/// </summary>
	private BeanPartData.Type[] _QueuedPartFilters;

	/// <summary>
	/// Subscribing in Awake means the tab selection and element spawning done in Start already
	/// reach these handlers.
	/// </summary>
	private void Awake()
	{
		buildInstance = this;
		PartTabController.OnTabOpened += HandleSubTabOpened;
		ElementSpawner.OnElementSpawned += HandleAttireSpawned;
		ElementSpawner.OnElementRefreshed += HandleAttireRefreshed;
	}

	void Start()
	{
		_PlayButtonSounds = false;
		UseInGameToggle.isOn = true;
		Singleton<FadeController>.Instance.FadeFromBlack(null);
		_BeanState = Singleton<GameSaveManager>.Instance.CurrentBean.Clone();
		// Price is computed before FinishedReloading, because UpdateButtonPrice reads it to choose
		// between Buy and Done.
		BeanEditor.CalculatePrice();
		BeanEditor.FlipCharacter(false);
		FinishedReloading();
		PartTabController.SelectPage(PartTabController.DefaultPage);
		// The first-visit flag is saved at once, so it persists even if the player leaves without
		// saving the bean.
		if (!Singleton<GameSaveManager>.Instance.HasEnteredBuildABean)
		{
			Singleton<GameSaveManager>.Instance.HasEnteredBuildABean = true;
			Singleton<GameSaveManager>.Instance.Save();
		}
		_PlayButtonSounds = true;
	}

	private void Update()
	{
		// Escape closes the topmost overlay first, the store, then multi-buy, then single-buy, and
		// only then acts as Back, while the Back button is enabled.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (Singleton<StoreController>.Instance.IsShowing)
				Singleton<StoreController>.Instance.Hide();
			else if (BuyMultiple.IsOpen)
				BuyMultiple.Close();
			else if (BuySingle.IsOpen)
				BuySingle.Close();
			else if (BackButton.interactable)
				HandleBackButtonClick();
		}
	}

	private void OnDestroy()
	{
		PartTabController.OnTabOpened -= HandleSubTabOpened;
		ElementSpawner.OnElementSpawned -= HandleAttireSpawned;
		ElementSpawner.OnElementRefreshed -= HandleAttireRefreshed;

		// Spawned elements outlive this handler's subscription check, so their click and buy events
		// are detached here.
		for (int i = 0; i < ElementSpawner.SpawnedElements.Count; i++)
		{
			BeanPartDataElement element = ElementSpawner.SpawnedElements[i];
			element.OnButtonClick -= HandleAttireButtonClick;
			element.OnBuyPressed -= HandleBuyAttireClick;
		}
	}

	/// <summary>
	/// Starts the whole-outfit purchase flow, which gathers every unowned equipped part.
	/// </summary>
	public void HandleBuyButtonClick()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		StartCoroutine(ConfirmBuy());
	}

	public void HandleDoneButtonClick()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		Singleton<GameSaveManager>.Instance.UseBeanInGame = UseInGameToggle.isOn;
		BeanEditor.SaveCharacter();
		ContinueToMainMenu();
	}

	public void HandleBackButtonClick()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();

		// A positive price means unowned parts are equipped. Back then opens the purchase flow
		// instead of saving, and leaving needs another press once the price is zero.
		if (BeanEditor.Price > 0)
		{
			StartCoroutine(ConfirmBuy());
		}
		else
		{
			Singleton<GameSaveManager>.Instance.UseBeanInGame = UseInGameToggle.isOn;
			BeanEditor.SaveCharacter();
			ContinueToMainMenu();
		}
	}

	public void HandleCreateStickerButtonClick()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();

		// A sticker can only be made when every equipped part is owned, so the price must be zero.
		if (BeanEditor.Price > 0)
		{
			Singleton<BasicAnswerPopup>.Instance.OpenPopup("Unowned Items", "You need to buy or remove any unowned items before creating a sticker", "OK");
			return;
		}
		CreateSticker();
	}

	public void HandleGetMoneyClicked()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		Singleton<StoreController>.Instance.Show(true);
	}

	public void HandlePlayPressed()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		PlayButton.SetActive(false);
		// Unsubscribing before subscribing leaves exactly one handler, however often Play is
		// pressed.
		BeanEditor.CharacterAppearence.OnAnimationCompleted -= OnAnimationFinished;
		BeanEditor.CharacterAppearence.OnAnimationCompleted += OnAnimationFinished;
		_Animating = true;

		BeanPartData deathData = Singleton<DataManager>.Instance.FindPart(BeanPartData.Type.Death_Animation, BeanEditor.EditorCharacterState.AttireIDs[BeanPartData.Type.Death_Animation]);
		BeanEditor.CharacterAppearence.SetToFirstFrameOfAnimation(deathData.AssetID);
		BeanEditor.CharacterAppearence.PlayAnimation(deathData.AssetID, false);
		// The sound is loaded from Resources at the bundle name plus "SFX_" plus the part ID. For
		// example, bundle "Deaths/" and ID "d1" give "Deaths/SFX_d1". If no clip is found, the
		// animation plays silently.
		string sfxPath = deathData.ArtAssetBundleName + "SFX_" + deathData.ID;
		AudioClip clip = Resources.Load(sfxPath) as AudioClip;
		if (clip != null)
		{
			Audio.Stop();
			Audio.PlayOneShot(clip);
		}
	}

	public void ContinueToMainMenu()
	{
		// Every exit button is disabled first, so the fade and scene load can't be triggered
		// twice.
		DoneButton.interactable = false;
		BuyButton.interactable = false;
		BackButton.interactable = false;
		CreateStickerButton.interactable = false;

		Singleton<FadeController>.Instance.FadeToBlack(() =>
		{
			Singleton<SceneLoader>.Instance.LoadScene("Main");
		});
	}

	public void UseInGameToggled()
	{
		Debug.Log("Toggle Value Changed");
		if (_PlayButtonSounds)
			Singleton<SFXController>.Instance.PlayButtonSound();
	}

	private void CreateSticker()
	{
		// Sends one analytics event that maps each part type's name to its equipped ID.
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		foreach (KeyValuePair<BeanPartData.Type, string> pair in BeanEditor.EditorCharacterState.AttireIDs)
		{
			dictionary.Add(pair.Key.ToString(), pair.Value);
		}
		Analytics.CustomEvent("CreateCustomSticker", dictionary);

		PlayButton.SetActive(false);
		GetMoneyButton.SetActive(false);
		ColorSets.SetActive(false);

		RecordingOverlay.SetActive(true);
		// Swaps the play-completion handler for the capture handler, so the end of the animation
		// finishes the recording instead of only restoring Play.
		BeanEditor.CharacterAppearence.OnAnimationCompleted -= OnAnimationFinished;
		BeanEditor.CharacterAppearence.OnAnimationCompleted += OnCaptureFinished;
		BeanPartData deathData = Singleton<DataManager>.Instance.FindPart(BeanPartData.Type.Death_Animation, BeanEditor.EditorCharacterState.AttireIDs[BeanPartData.Type.Death_Animation]);
		BeanEditor.CharacterAppearence.SetToFirstFrameOfAnimation(deathData.AssetID);
		BeanEditor.CharacterAppearence.PlayAnimation(deathData.AssetID, false);
		Audio.Stop();
		// Copying the UI camera's orthographic size makes the captured frames match the framing on
		// screen.
		CaptureCamera.Camera.orthographicSize = UICamera.orthographicSize;
		CaptureCamera.StartCapture();
	}

	private void HandleSubTabOpened(TabPage tabPage)
	{
		if (_PlayButtonSounds)
			Singleton<SFXController>.Instance.PlayButtonSound();

		// Stops scrolling and jumps to the top, so a new tab's list starts at its first row.
		AttireScrollRect.StopMovement();
		AttireScrollRect.content.anchoredPosition = new Vector2(AttireScrollRect.content.anchoredPosition.x, 0);
		_ViewingAnimations = tabPage.PartType[0] == BeanPartData.Type.Death_Animation;
		PlayButton.SetActive(_ViewingAnimations);

		if (_ViewingAnimations)
		{
			SetToFirstFrameOfDeath();
		}
		else
		{
			// Outside the death tab, both appearances are reset to unit scale and zero offset,
			// because death parts apply their own Scale and Offset.
			BeanEditor.CharacterAppearence.transform.localScale = Vector3.one;
			BeanEditor.CharacterAppearence.transform.localPosition = Vector3.zero;
			BeanEditor.CharacterAppearence.SetToFirstFrameOfAnimation(BeanEditor.CharacterAppearence.CurrentIdleName);
			BeanEditor.CharacterAppearence.SetIdle();
			BeanEditor.NextCharacterAppearence.transform.localScale = Vector3.one;
			BeanEditor.NextCharacterAppearence.transform.localPosition = Vector3.zero;
			// The next appearance is posed with the current appearance's idle name, which keeps
			// the two in the same pose.
			BeanEditor.NextCharacterAppearence.SetToFirstFrameOfAnimation(BeanEditor.CharacterAppearence.CurrentIdleName);
			BeanEditor.NextCharacterAppearence.SetIdle();
		}

		_PartFilters = tabPage.PartType;
		RefreshElementSpawner();
		RefreshSelection();


		// Award filters queued before this tab opened replace the tab's filters for this one
		// refresh only.
		if (_QueuedPartFilters != null)
		{
			_PartFilters = _QueuedPartFilters;
			RefreshElementSpawner();
			RefreshSelection();
			_QueuedPartFilters = null;
		}


	}

	private void HandleAttireSpawned(BeanPartDataElement baseDataElement)
	{
		// Removing before adding keeps a single subscription when the same element is spawned
		// again.
		baseDataElement.OnButtonClick -= HandleAttireButtonClick;
		baseDataElement.OnButtonClick += HandleAttireButtonClick;
		baseDataElement.OnBuyPressed -= HandleBuyAttireClick;
		baseDataElement.OnBuyPressed += HandleBuyAttireClick;
	}

	private void HandleAttireRefreshed(BeanPartDataElement baseDataElement)
	{
		ActivateGlowIfEquipped(baseDataElement);
	}

	private void HandleAttireButtonClick(BeanPartDataElement baseDataElement)
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		_ChangesMade = true;
		// The first click on a part marks it seen, saves the seen list and redraws the element.
		if (!Singleton<GameSaveManager>.Instance.Seen.ContainsItem(baseDataElement.Data.ID))
		{
			Singleton<GameSaveManager>.Instance.Seen.AddItem(baseDataElement.Data.ID);
			Singleton<GameSaveManager>.Instance.Seen.Save();
			baseDataElement.RefreshData();
		}

		// The previous ID is read before UpdateSetup replaces it, so the comparison below can tell
		// whether a different death animation was chosen.
		string currentSelection = BeanEditor.EditorCharacterState.AttireIDs[baseDataElement.Data.PartType];
		BeanEditor.UpdateSetup(baseDataElement.Data.PartType, baseDataElement.Data, false);

		FinishedReloading();
		RefreshSelection();

		// update scale if needed
		if (baseDataElement.Data.PartType == BeanPartData.Type.Death_Animation)
		{
			BeanEditor.CharacterAppearence.transform.localScale = baseDataElement.Data.Scale;
			BeanEditor.CharacterAppearence.transform.localPosition = baseDataElement.Data.Offset;
			BeanEditor.NextCharacterAppearence.transform.localScale = baseDataElement.Data.Scale;
			BeanEditor.NextCharacterAppearence.transform.localPosition = baseDataElement.Data.Offset;
			// Only a newly chosen death animation updates the price and plays as a preview.
			// Clicking the equipped one again does not replay it.
			if (currentSelection != baseDataElement.Data.ID)
			{
				BeanEditor.CalculatePrice();
				UpdateButtonPrice();
				HandlePlayPressed();
			}
		}
	}

	private void HandleBuyAttireClick(BeanPartDataElement element)
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		StartCoroutine(ConfirmBuy(element.Data));
	}

	public void UpdateButtonPrice()
	{
		// For example, a price of 150 shows Buy labelled "150" and hides Done, while a price of 0
		// hides Buy and shows Done.
		if (BeanEditor.Price > 0)
		{
			BuyButtonText.text = BeanEditor.Price.ToString();
			BuyButton.gameObject.SetActive(true);
			DoneButton.gameObject.SetActive(false);
		}
		else
		{
			BuyButton.gameObject.SetActive(false);
			DoneButton.gameObject.SetActive(true);
		}
	}

	public void RefreshSelection()
	{
		for (int i = 0; i < ElementSpawner.SpawnedElements.Count; i++)
		{

			ActivateGlowIfEquipped(ElementSpawner.SpawnedElements[i]);
		}
	}

	public void RefreshElementSpawner()
	{
		ElementSpawner.RefreshWithFilter(Singleton<DataManager>.Instance.PartCollection[BeanPartData.Type.All], _PartFilters, false);
	}
	/// <summary>
	/// Only queues the filters; they take effect in the next HandleSubTabOpened.
	/// </summary>
	public void RefreshElementSpawnerAward(BeanPartData.Type[] type)
	{
		_QueuedPartFilters = type;
	}
	public void AllListCopy()
	{
		// Runs the spawner's filter over the store's data with a fixed list of part types and
		// stores the result in StoreController.AllList.
		StoreController.AllList = ElementSpawner.RefreshWithFilter(StoreController.AllListData, new BeanPartData.Type[] { BeanPartData.Type.Hat, BeanPartData.Type.Head, BeanPartData.Type.Face, BeanPartData.Type.Body, BeanPartData.Type.Waist, BeanPartData.Type.Legs, BeanPartData.Type.Socks, BeanPartData.Type.Shoes, BeanPartData.Type.Hat }, false);
	}

	private void ActivateGlowIfEquipped(BeanPartDataElement attireDataElement)
	{
		// Inactive elements are skipped, so they keep their old highlight until they are refreshed
		// while active.
		if (attireDataElement.gameObject.activeSelf)
		{
			if (BeanEditor.EditorCharacterState.HasAttire(attireDataElement.Data))
			{
				attireDataElement.SetSelected(true);
				// The buy button appears only on equipped parts that have a non-negative
				// PriceAmount and are not in the inventory. An unowned part priced 0 still shows
				// it.
				attireDataElement.ShowBuyButton(attireDataElement.Data.PriceAmount >= 0 && !Singleton<GameSaveManager>.Instance.Inventory.ContainsItem(attireDataElement.Data.ID));
			}
			else
			{
				attireDataElement.SetSelected(false);
				attireDataElement.ShowBuyButton(false);
			}
		}
	}

	private void HandleBodytypeChanged(BeanPartData bodyTypeData)
	{
		// Rebuilds the list and its highlights, and reopens the tab's extra set if it is currently
		// visible.
		RefreshElementSpawner();
		RefreshSelection();
		FinishedReloading();

		if (PartTabController.SelectedPage.ExtraSet != null && PartTabController.SelectedPage.ExtraSet.gameObject.activeInHierarchy)
			PartTabController.SelectedPage.ExtraSet.OpenPage();
	}

	private void FinishedReloading()
	{
		BeanEditor.ShowCharacter();
		UpdateButtonPrice();
	}

	private void SetToFirstFrameOfDeath()
	{
		BeanPartData deathData = Singleton<DataManager>.Instance.FindPart(BeanPartData.Type.Death_Animation, BeanEditor.EditorCharacterState.AttireIDs[BeanPartData.Type.Death_Animation]);
		BeanEditor.CharacterAppearence.transform.localScale = deathData.Scale;
		BeanEditor.CharacterAppearence.transform.localPosition = deathData.Offset;
		BeanEditor.CharacterAppearence.SetToFirstFrameOfAnimation(deathData.AssetID);
		// Updating with zero elapsed time applies the first-frame pose now, without advancing the
		// animation.
		BeanEditor.CharacterAppearence.Animation.Update(0);
		BeanEditor.NextCharacterAppearence.transform.localScale = deathData.Scale;
		BeanEditor.NextCharacterAppearence.transform.localPosition = deathData.Offset;
		BeanEditor.NextCharacterAppearence.SetToFirstFrameOfAnimation(deathData.AssetID);
		BeanEditor.NextCharacterAppearence.Animation.Update(0);
	}

	/// <summary>
	/// Collects equipped parts whose ID is not "None", is not in the inventory, and can be found by
	/// DataManager. One part opens the single-buy popup, several open the multi-buy popup, and none
	/// only refreshes the price.
	/// </summary>
	private IEnumerator ConfirmBuy()
	{
		List<BeanPartData> parts = new List<BeanPartData>();

		foreach (KeyValuePair<BeanPartData.Type, string> pair in BeanEditor.EditorCharacterState.AttireIDs)
		{
			if (pair.Value != "None"
				&& !Singleton<GameSaveManager>.Instance.Inventory.ContainsItem(pair.Value))
			{
				var part = Singleton<DataManager>.Instance.FindPart(pair.Key, pair.Value);
				if (part != null) parts.Add(part);
			}
		}

		if (parts.Count == 1)
		{
			yield return ConfirmBuy(parts[0]);
		}
		else if (parts.Count > 1)
		{
			yield return BuyMultiple.OpenPopupAndWait(parts);

			if (BuyMultiple.RemovedItems.Count > 0)
			{
				var state = BeanEditor.EditorCharacterState.Clone();

				foreach (var partType in BuyMultiple.RemovedItems)
				{
					// Each part the player removed in the popup goes back to its baseline ID from
					// _BeanState.
					state.AttireIDs[partType] = _BeanState.AttireIDs[partType];
				}

				BeanEditor.SetBeanState(state);

				if (PartTabController.SelectedPage.PartType[0] == BeanPartData.Type.Death_Animation)
				{
					SetToFirstFrameOfDeath();
				}
			}

			if (BuyMultiple.SelectedButton == BuyMultiplePopup.Button.Buy)
			{
				// The price is recalculated after removals, so only the parts kept are charged.
				// For example, three parts at 100 with one removed gives 200, which is then
				// checked against the player's money.
				BeanEditor.CalculatePrice();
				if (Singleton<GameSaveManager>.Instance.Money >= BeanEditor.Price)
				{
					BuySelectedItems();
				}
				else
				{
					Debug.Log("OpenPopupAndWait-----------02");
					yield return Singleton<BasicAnswerPopup>.Instance.OpenPopupAndWait("购买失败！", "金币不足，无法购买！", "好的");
				}
			}

			// These refreshes run whichever popup button was chosen, including cancel.
			BeanEditor.CalculatePrice();
			UpdateButtonPrice();
			RefreshSelection();
			ElementSpawner.RefreshAllElements();
		}
		else
		{
			BeanEditor.CalculatePrice();
			UpdateButtonPrice();
		}
	}

	private IEnumerator ConfirmBuy(BeanPartData data)
	{
		// The video option is hidden when PlayerPrefs already holds a key equal to the part ID, or
		// when there is no network.
		if (PlayerPrefs.HasKey(data.ID))
		{
			ShowVideoButton.gameObject.SetActive(false);
		}
		else if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			ShowVideoButton.gameObject.SetActive(false);
		}
		else
		{
			ShowVideoButton.gameObject.SetActive(true);
		}
		yield return BuySingle.OpenPopupAndWait(data);
		if (BuySingle.SelectedButton == BuySinglePopup.Button.Buy)
        {
			if (Singleton<GameSaveManager>.Instance.Money < data.PriceAmount)
			{
				Debug.Log("OpenPopupAndWait-----------03");
				yield return Singleton<BasicAnswerPopup>.Instance.OpenPopupAndWait("购买失败！", "金币不足，无法购买！", "好的");
			}
			else
			{
				// If ConsumeMoney returns false, no item is added, but the refresh and save below
				// still run.
				if (Singleton<GameSaveManager>.Instance.ConsumeMoney((ulong)data.PriceAmount, "BuildABean : " + data.PartType))
				{
					Singleton<GameSaveManager>.Instance.Inventory.AddItem(data.ID);
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					dictionary.Add("type", data.PartType.ToString());
					dictionary.Add("id", data.ID);
					dictionary.Add("price", data.PriceAmount);
					Analytics.CustomEvent("BuildABean_PartPurchase", dictionary);
				}
				RefreshSelection();
				BeanEditor.CalculatePrice();
				UpdateButtonPrice();
				ElementSpawner.RefreshAllElements();
				Singleton<GameSaveManager>.Instance.Save();
			}
		}
		else if (BuySingle.SelectedButton == BuySinglePopup.Button.Remove)
		{
			// Remove puts the baseline part back for this type, then resyncs the character,
			// highlights and price.
			RevertItem(data.PartType);
			FinishedReloading();
			RefreshSelection();
			BeanEditor.CalculatePrice();
			UpdateButtonPrice();
			
			if (PartTabController.SelectedPage.PartType[0] == BeanPartData.Type.Death_Animation)
			{
				SetToFirstFrameOfDeath();
			}
		}
	}

	private void BuySelectedItems()
	{
		// Charges the whole current price at once, then adds each unowned equipped ID other than
		// "None". This relies on Price having just been calculated over those same items.
		if (Singleton<GameSaveManager>.Instance.ConsumeMoney((ulong)BeanEditor.Price, "BuildABean : Batch"))
		{
			Analytics.CustomEvent("BuildABean_BulkPurcahse", new Dictionary<string, object> {
				{ "price", BeanEditor.Price }
			});

			foreach (var pair in BeanEditor.EditorCharacterState.AttireIDs)
			{
				if (pair.Value != "None"
					&& !Singleton<GameSaveManager>.Instance.Inventory.ContainsItem(pair.Value))
				{
					Analytics.CustomEvent("BuildABean_PartPurchase", new Dictionary<string, object> {
						{ "type", pair.Key.ToString() },
						{ "id", pair.Value }
					});

					Singleton<GameSaveManager>.Instance.Inventory.AddItem(pair.Value);
				}
			}
		}

		// Saves even when the charge fails.
		Singleton<GameSaveManager>.Instance.Save();
	}

	private void BuyFinished(string errorMessage)
	{
		// A null message means success and refreshes the list; any other message is shown to the
		// player.
		if (errorMessage == null)
		{
			RefreshElementSpawner();
			RefreshSelection();
			ElementSpawner.RefreshAllElements();
		}
		else
		{
			Singleton<BasicAnswerPopup>.Instance.OpenPopup("支付错误", errorMessage, "好的");
		}
	}

	private IEnumerator PromptForUnsavedChanges()
	{
		yield return Singleton<BasicAnswerPopup>.Instance.OpenPopupAndWait("Unsaved Changes", "Are you sure you want to exit and lose any unsaved changes?", "CANCEL", "EXIT");
		// The right-hand button (EXIT) restores the saved bean in the editor and then leaves.
		if (Singleton<BasicAnswerPopup>.Instance.SelectedButton == BasicAnswerPopup.Button.Right)
		{
			BeanEditor.SetBeanState(Singleton<GameSaveManager>.Instance.CurrentBean);
			ContinueToMainMenu();
		}
	}

	private void RevertItem(BeanPartData.Type type)
	{
		// Looks up the part for this type using the baseline ID, not the currently equipped one.
		BeanPartData part = Singleton<DataManager>.Instance.FindPart(type, _BeanState.AttireIDs[type]);
		BeanEditor.UpdateSetup(type, part, false);
	}

	private void OnCaptureFinished(BeanAppearance CharacterAppearance)
	{
		// A completion event from any other appearance only unsubscribes that appearance and
		// returns. Only the current appearance ends the capture.
		if (CharacterAppearance != BeanEditor.CharacterAppearence)
		{
			CharacterAppearance.OnAnimationCompleted -= OnCaptureFinished;
			return;
		}
		BeanEditor.CharacterAppearence.OnAnimationCompleted -= OnCaptureFinished;
		BeanEditor.CharacterAppearence.SetIdle();
		SaveCapture();
		PlayButton.SetActive(_ViewingAnimations);
	}

	private void SaveCapture()
	{
		CaptureCamera.StopCapture();

		string gifFileName = "BeanSticker";
		// All frames are converted into the sticker using the capture's frame time.
		ImageConverter.ConvertToSticker(CaptureCamera.Frames, CaptureCamera.FrameTime);
		string saveDirectory = Path.Combine(Application.persistentDataPath, "Thumbnails/");
		Directory.CreateDirectory(saveDirectory);

		// The middle frame becomes the PNG thumbnail. Nine frames give index 4, and ten give index
		// 5.
		Texture2D tex = CaptureCamera.Frames[CaptureCamera.Frames.Count / 2];
		string savePath = saveDirectory + "/" + gifFileName;
		// Any existing thumbnail is deleted before the new PNG is written to the same path.
		if (File.Exists(savePath))
		{
			File.Delete(savePath);
		}
		File.WriteAllBytes(savePath, tex.EncodeToPNG());

		RecordingOverlay.SetActive(false);
		GetMoneyButton.SetActive(true);
		ColorSets.SetActive(true);
		// Frames are cleared and unused assets unloaded before listeners are notified.
		CaptureCamera.ClearFrames();
		Resources.UnloadUnusedAssets();

		if (OnSaveComplete != null) OnSaveComplete.Invoke();
	}

	private void OnAnimationFinished(BeanAppearance CharacterAppearance)
	{
		if (CharacterAppearance != BeanEditor.CharacterAppearence)
		{
			CharacterAppearance.OnAnimationCompleted -= OnAnimationFinished;
			return;
		}
		CharacterAppearance.OnAnimationCompleted -= OnAnimationFinished;
		// Restores normal animation speed before returning to idle.
		CharacterAppearance.Animation.timeScale = 1;
		BeanEditor.CharacterAppearence.SetIdle();
		_Animating = false;
		PlayButton.SetActive(_ViewingAnimations);
	}
}
