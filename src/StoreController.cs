/*
 * Runs the in-game store. It keeps the coin counters, the coin and sticker tabs, real-money
 * purchases through PurchasingManager, sticker purchases paid with coins, and rewarded videos for
 * free coins. Start subscribes to the purchasing events and runs UpdateProducts. That coroutine
 * fills the key-to-identifier and key-to-coin maps, requests store data, attaches market products
 * to each ProductItem, and only then restores past purchases. A purchase started by
 * InitiatePurchase holds _PurchasingItem as a lock until a success or failure handler clears it.
 * The spinner and the error popup are shared by every path.
 */
using JalraTra.Core.Common;
using JalraTra.Core.Purchasing;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class StoreController : Singleton<StoreController> {
	public GameObject CoinCounter;
	public TextMeshProUGUI CoinCounterMain;
	public TextMeshProUGUI CoinCounterStore;

	public GameObject StoreContainer;

	public TabController TabManager;
	public TabPage StickerTab;
	public TabPage CoinTab;

	public GameObject CoinStoreGroup;

	public GameObject LoaderSpinner;

	public ProductPopup BuyPopup;

	public GameObject FirstLaunchPopup;

	public Button FreeMoneyButton;
	public TextMeshProUGUI FreeMoneyCounter;
	public TextMeshProUGUI StickerHelpText;

	[Header( "Error Popup" )]
	public GameObject ErrorPopup;
	public TextMeshProUGUI ErrorHeader;
	public TextMeshProUGUI ErrorBody;

	[Header( "Purchaseables" )]
	public ProductItem[] Products;
	public VirtualProductItem[] VirtualProducts;

	// Static array of iAP identifiers as they have been set up on iTunesConnect and Google Play
	static string[] IAPConsumables = new string[] {
		"com.jalratra.dwtd.iap01.a",
		"com.jalratra.dwtd.iap02.a",
		"com.jalratra.dwtd.iap03.a",
		"com.jalratra.dwtd.iap04.a",
		
		"com.jalratra.dwtd.iap01.b",
		"com.jalratra.dwtd.iap02.b",
		"com.jalratra.dwtd.iap03.b",
		"com.jalratra.dwtd.iap04.b"
	};

	/// <summary>
	/// These two arrays, and not the per-item lists built in UpdateProducts, are the identifiers
	/// sent in the product request.
	/// </summary>
	static string[] IAPNonConsumables = new string[] {
		"com.jalratra.dwtd.remove_ads",
		"com.jalratra.dwtd.coin_doubler",
	};

	public static List<BeanPartData> AllListData = new List<BeanPartData>();
	public static List<BeanPartDataContainer> AllList = new List<BeanPartDataContainer>();
	public static List<BeanPartData> NeedList = new List<BeanPartData>();

	/// <summary>
	/// Maps a ProductItem's ProductKey to its store identifier. It is filled once in UpdateProducts
	/// and read by every purchase path.
	/// </summary>
	private Dictionary<string, string> _KeyToIAP = new Dictionary<string, string>();
	/// <summary>
	/// Coin amounts for the coin packs, keyed by ProductKey. Items that have no entry here are not
	/// coin packs.
	/// </summary>
	private Dictionary<string, int> _IAPToValue = new Dictionary<string, int>();
	private List<ProductItem> _ConsumableIAPS = new List<ProductItem>();
	private List<ProductItem> _NonConsumableIAPS = new List<ProductItem>();

	[Header( "Audio" )]
	public AudioSource Audio;
	public AudioClip CashSound;

	[Header( "Stickers" )]
	public string[] FreeStickers;

	public GameObject FiveAwardCoin;

	public bool IsShowing
	{
		get { return _IsShowing; }
	}

	/// <summary>
	/// The item whose real-money purchase is in progress. While it is non-null, InitiatePurchase
	/// ignores new requests.
	/// </summary>
	private ProductItem _PurchasingItem;

	private bool _FirstLaunch;
	private bool _ProductsFailed;

	private bool _IsShowing;

	private RequestProductsRequest _ProductRequest;

	public BeanPartDataElementSpawner ElementSpawner;

	BeanPartData.Type[] PartFilters = new BeanPartData.Type[9];

	public bool ProductsReceived
	{
		// This reads true until a product request fails, and that includes the time before the
		// first response arrives.
		get { return !_ProductsFailed; }
	}

	public void ShowCoinCounter()
	{
		UpdateCoinCounter();
		CoinCounter.SetActive( true );
	}

	public void HideCoinCounter()
	{
		UpdateCoinCounter();
		CoinCounter.SetActive( false );
	}

	public void BackPressed()
	{
		// Each back press closes only the topmost layer, checked in order: error popup, help
		// overlay, buy popup, then the store itself.
		if( ErrorPopup.activeInHierarchy )
			HideErrorPopup();

		else if( Singleton<HowToUse>.Instance.IsShowing )
		{
			Singleton<HowToUse>.Instance.Hide();
		}

		else if( BuyPopup.gameObject.activeInHierarchy )
			BuyPopup.Hide();

		else
			Hide();
	}

	public void UpdateCoinCounter()
	{
		CoinCounterMain.text = GameSaveManager.Instance.Money.ToString();
	}

	public void Show( bool showMoney = true )
	{
		Analytics.CustomEvent( "OpenStore" );
		StoreContainer.SetActive( true );
		CoinCounterStore.text = GameSaveManager.Instance.Money.ToString();

		// The coin tab is always selected first. This runs its retry-on-failure logic even when
		// the sticker tab is shown afterwards.
		ShowCoinTab();

		if( showMoney )
		{
			Debug.Log( "show money--------" );
			TabManager.DefaultPage = CoinTab;
			ShowCoinTab();
		}
		else
		{
			if( _FirstLaunch )
			{
				// SetFirstSession is called only the first time the store opens on the sticker tab
				// after Start.
				_FirstLaunch = false;
				GameSaveManager.Instance.SetFirstSession();
			}
			TabManager.DefaultPage = StickerTab;
			ShowStickerTab();
		}

		_IsShowing = true;

		// The countdown ticks according to its position, but if we've 
		// opened the store then we should make sure the countdown is
		// updated so it doesn't display a negative number.
		GameSaveManager.Instance.RefreshFreeMoneyTimer();
		RefreshFreeMoneyState();
	}

	public void Hide()
	{
		SDKAdaptController.BannerOperation( "true" );

		// The main counter is refreshed on close because purchases made in the store update only
		// the store counter.
		CoinCounterMain.text = GameSaveManager.Instance.Money.ToString();
		StoreContainer.SetActive( false );
		_IsShowing = false;
	}

	public void ShowHowToUse()
	{
		Singleton<HowToUse>.Instance.Show();
	}

	public void ShowCoinTab()
	{
		Debug.Log( " ShowCoinTab --------" );
		TabManager.SelectPage( CoinTab );

		// After a failed request the coin packs are hidden behind the spinner while
		// UpdateProducts(true) retries. A success reveals them, and a failure shows an error and
		// switches to the sticker tab.
		if( _ProductsFailed )
		{
			CoinStoreGroup.SetActive( false );
			ShowSpinner();
			StartCoroutine( UpdateProducts( true ) );
		}
		else
		{
			CoinStoreGroup.SetActive( true );
		}

		for( int i = 0; i < Products.Length; ++i )
		{
			if( _IAPToValue.ContainsKey( Products[i].ProductKey ) )
			{
				// Re-applies the coin amount to every coin pack, passing a null market product.
				Products[i].SetProduct( null, _IAPToValue[Products[i].ProductKey] );
			}
		}
	}

	/// <summary>
	/// Clicked by buttons.
	/// </summary>
	public void InitiatePurchase( ProductItem product )
	{
		if( _PurchasingItem != null )
			return;

		_PurchasingItem = product;
		ShowSpinner();
		// The key must already be in _KeyToIAP, which UpdateProducts fills. The spinner stays up
		// until one of the purchasing event handlers hides it.
		PurchasingManager.Instance.PurchaseProduct( _KeyToIAP[product.ProductKey] );
	}



	public void InitiateVirtualItemPurchase( VirtualProductItem item )
	{
		if( item == null )
			return;

		// The check runs before anything is charged. For example, 250 coins against a cost of 300
		// stops at the error popup.
		if( GameSaveManager.Instance.Money < item.ProductCost )
		{
			ShowErrorPopup( "购买失败！", "金币不足，无法购买！" );
			return;
		}

		GameSaveManager.Instance.ConsumeMoney( ( ulong )item.ProductCost, item.ProductKey );
		Analytics.CustomEvent( "PurchaseSticker", new Dictionary<string, object>
		{
			{ "ID", item.ProductKey },
			{ "Cost", item.ProductCost }
		} );
		// Ownership is marked before the manifest is rebuilt, so the new sticker is included in
		// it.
		item.ValidatePurchase();
		UpdateStickerManifestFromOwnedItems();

		CoinCounterMain.text = GameSaveManager.Instance.Money.ToString();
		CoinCounterStore.text = GameSaveManager.Instance.Money.ToString();

		Audio.PlayOneShot( CashSound );
	}

	public void ShowStickerTab()
	{
		TabManager.SelectPage( StickerTab );
	}





	public void SetProductForNonConsumable( ProductItem nonCon )
	{
		for( int i = 0; i < Products.Length; ++i )
		{
			// Takes the first non-consumable Products entry with the same key and copies its
			// market product with an amount of 0. If nothing matches, nonCon is left unchanged.
			if( Products[i].ProductKey == nonCon.ProductKey && !Products[i].Consumable )
			{
				nonCon.SetProduct( Products[i].Product, 0 );
				break;
			}
		}
	}



	public void FiveMinutesAwardCoin()
	{
		FiveAwardCoin.SetActive( true );
	}

	public void HandleFreeCoinsClick()
	{
		if( Application.internetReachability == NetworkReachability.NotReachable )
		{
			ShowErrorPopup( "非常抱歉!", "广告无法播放，请检查网络设置!" );
		}
		else
		{
			SDKAdaptController.instance.SDKVideoShow( "AwardCoin" );
		}
		// The award prompt is hidden whether or not the video was requested.
		FiveAwardCoin.SetActive( false );
	}


	/// <summary>
	/// Called after the "AwardCoin" video. It grants 100 coins and stores the current time as text
	/// under "DayGoldTimer".
	/// </summary>
	public void SDKVideoBack100Cion()
	{
		GameSaveManager.Instance.AwardMoney( 100 );
		PlayerPrefs.SetString( "DayGoldTimer", DateTime.Now.ToString() ); //金币奖励时间记录
		FiveAwardCoin.SetActive( false );
	}


	#region Unity Events

	void Start()
	{
		CoinCounterMain.text = GameSaveManager.Instance.Money.ToString();
		CoinCounterStore.text = GameSaveManager.Instance.Money.ToString();

		StickerHelpText.text = "Send stickers using the Dumb Ways keyboard!";

		_FirstLaunch = true;

		UpdateStickerManifestFromOwnedItems();

		// Subscribe to Purchasing Events

		PurchasingManager.Instance.OnVerificationSucceeded += OnPurchaseSuccessful;
		PurchasingManager.Instance.OnTransactionFailed += OnPurchaseFailed;
		PurchasingManager.Instance.OnVerificationError += OnVerficationError;
		PurchasingManager.Instance.OnVerificationFailed += OnVerificationFailed;
		PurchasingManager.Instance.OnTransactionRestored += OnTransactionRestored;

		// Passing false means a failure here is silent: no popup and no change to the spinner.
		StartCoroutine( UpdateProducts( false ) );
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unsubscribe from purchasing events
		if( PurchasingManager.Instance != null )
		{
			PurchasingManager.Instance.OnVerificationSucceeded -= OnPurchaseSuccessful;
			PurchasingManager.Instance.OnTransactionFailed -= OnPurchaseFailed;
			PurchasingManager.Instance.OnVerificationError -= OnVerficationError;
			PurchasingManager.Instance.OnVerificationFailed -= OnVerificationFailed;
			PurchasingManager.Instance.OnTransactionRestored -= OnTransactionRestored; 
		}
	}

	#endregion

	#region Events

	void OnVerificationFailed( string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse )
	{
		ShowErrorPopup( "Purchase Failed", "YOU WERE NOT CHARGED FOR THIS TRANSACTION" );
		// Every failure handler clears the purchase lock and hides the spinner, so the next
		// purchase can start.
		_PurchasingItem = null;
		HideSpinner();
	}

	void OnVerficationError( string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse )
	{
		ShowErrorPopup( "购买失败", "这笔交易没有向您收费" );
		_PurchasingItem = null;
		HideSpinner();
	}

	void OnPurchaseFailed( string productIdentifier, string transactionIdentifier, int errorCode )
	{
		ShowErrorPopup( "购买失败", "这笔交易没有向您收费" );
		_PurchasingItem = null;
		HideSpinner();
	}

	void OnTransactionRestored( string productIdentifier, string transactionIdentifier, string firstData, string secondData )
	{
		Debug.Log( "[Purchasing] Transcation Restored: " + productIdentifier );
		// The work is deferred to a coroutine that waits one frame before validating.
		StartCoroutine( OnRestoreTransactionInternal( productIdentifier, transactionIdentifier ) );
	}

	IEnumerator OnRestoreTransactionInternal( string productIdentifier, string transactionIdentifier )
	{
		yield return null;
		Debug.Log( "[DWTD] Restored Transaction: " + productIdentifier );
		for( int i = 0; i < Products.Length; ++i )
		{
			string key = Products[i].ProductKey;
			string nmsKey = productIdentifier;
			if( nmsKey[nmsKey.Length - 1] == 'b' )
			{
				nmsKey = nmsKey.Substring( 0, nmsKey.LastIndexOf( '.' ) );
			}

			// This is a substring match against each mapped identifier, so every product whose
			// identifier contains the restored one is validated.
			if( _KeyToIAP[key].Contains( productIdentifier ) )
			{
				Products[i].ValidatePurchase();
				continue;
			}
		}
	}

	void OnPurchaseSuccessful( string productIdentifier, string transactionIdentifier, string firstData, string secondData, string jsonResponse )
	{
		HideSpinner();

		// A success that arrives with no purchase in progress, such as one outside
		// InitiatePurchase, is matched to a product by exact identifier.
		if( _PurchasingItem == null )
		{
			for( int i = 0; i < Products.Length; ++i )
			{
				if( _KeyToIAP[Products[i].ProductKey] == productIdentifier )
				{
					_PurchasingItem = Products[i];
					break;
				}
			}
		}

		if( _PurchasingItem.Product != null )
		{
			// Calling Analytics.Transaction adds a revenue event for the purchased item
			// so that you can see how much money you are making.
			//
			// The locale is used to convert the currency to USD so that total revenue can be calculated
			// more easily

			Analytics.Transaction( productIdentifier, (decimal)_PurchasingItem.Product.Price / 1000000, _PurchasingItem.Product.PriceLocale );
		}

		_PurchasingItem.ValidatePurchase();
		// Clearing the lock lets the next InitiatePurchase go ahead.
		_PurchasingItem = null;
	}

	void UpdateStickerManifestFromOwnedItems()
	{
		string manifest = "[";

		for( int i = 0; i < VirtualProducts.Length; ++i )
		{
			if( VirtualProducts[i].Owned )
			{
				// Each key is quoted and followed by a comma. The Remove below drops the final
				// comma, so an owned "a" and a free "b" give ["a","b"].
				manifest += "\"" + VirtualProducts[i].ProductKey + "\",";
			}
		}

		for( int i = 0; i < FreeStickers.Length; ++i )
		{
			manifest += "\"" + FreeStickers[i] + "\",";
		}

		manifest = manifest.Remove( manifest.Length - 1 );
		manifest += "]";

		// The manifest is only logged here.
		Debug.Log( "[DWTD] Outbound Manifest; " + manifest );
	}
	#endregion

	#region IAP

	IEnumerator UpdateProducts( bool fromStore )
	{
		float timeOut = 5f;
		// The guard means the maps are filled once, so retries from ShowCoinTab do not call Add on
		// duplicate keys, which would throw.
		if( _KeyToIAP.Count == 0 )
		{
			_KeyToIAP.Add( "DWTD_IAP_COIN_DOUBLER", "com.jalratra.dwtd.coin_doubler" );
			_KeyToIAP.Add( "DWTD_IAP_REMOVE_ADS", "com.jalratra.dwtd.remove_ads" );
			_KeyToIAP.Add( "DWTD_IAP_01", "com.jalratra.dwtd.iap01.a" );
			_KeyToIAP.Add( "DWTD_IAP_02", "com.jalratra.dwtd.iap02.a" );
			_KeyToIAP.Add( "DWTD_IAP_03", "com.jalratra.dwtd.iap03.a" );
			_KeyToIAP.Add( "DWTD_IAP_04", "com.jalratra.dwtd.iap04.a" );

			_IAPToValue.Add( "DWTD_IAP_01", 550 );
			_IAPToValue.Add( "DWTD_IAP_02", 3450 );
			_IAPToValue.Add( "DWTD_IAP_03", 4800 );
			_IAPToValue.Add( "DWTD_IAP_04", 12500 );

		}

		List<string> consumables = new List<string>();
		List<string> nonConsumables = new List<string>();

		// Every ProductItem's ProductKey must be in _KeyToIAP, because this loop and the one after
		// it index the map directly.
		for( int i = 0; i < Products.Length; ++i )
		{
			if( Products[i].Consumable )
			{
				consumables.Add( _KeyToIAP[Products[i].ProductKey] );
			}
			else
			{
				nonConsumables.Add( _KeyToIAP[Products[i].ProductKey] );
			}
		}

		RequestProductsRequest request = new RequestProductsRequest( IAPConsumables, IAPNonConsumables );
		// Yielding the send suspends the coroutine until the request completes.
		yield return request.Send();

		if( request.IsError )
		{
			//// Something went wrong; check request.Error for details ////

			_ProductsFailed = true;
			// Only a retry started from the store shows feedback. It also moves the player to the
			// sticker tab, because the coin tab has nothing to show.
			if( fromStore )
			{
				HideSpinner();
				ShowErrorPopup( "连接错误", "当前操作无法完成. 请稍后再试." );
				ShowStickerTab();
			}
		}
		else
		{
			//// Products were returned from the store ////

			_ProductsFailed = false;

			Debug.Log( "[DWTD] Products Received" );
			Debug.Log( "[DWTD] " + request.Products.Count + " products" );

			for( int i = 0; i < Products.Length; ++i )
			{
				string key = _KeyToIAP[Products[i].ProductKey];
				PurchasingManager.MarketProduct mktProduct = null;

				foreach( PurchasingManager.MarketProduct product in request.Products )
				{
					if( product.ProductIdentifier == key )
					{
						Debug.Log( "[DwTD] Product found: " + product.ToString() );
						mktProduct = product;
						break;
					}
				}

				if( mktProduct != null )
				{
					// Products with no coin value, such as remove-ads and the coin doubler, get
					// -1. Products missing from the response keep whatever they had before.
					int amt = -1;
					if( _IAPToValue.ContainsKey( Products[i].ProductKey ) )
					{
						amt = _IAPToValue[Products[i].ProductKey];
					}

					Products[i].SetProduct( mktProduct, amt );
				}
			}

			//// Products are how loaded, now do whatever stuff is required to keep going ////

			if( fromStore )
			{
				HideSpinner();
				CoinStoreGroup.SetActive( true );
			}

			// IMPORTANT: Restoring purchases has to happen _after_ products have been retrieved
			// so that the SKProduct objects are cached, otherwise OnTransactionRestored will return
			// null
			PurchasingManager.Instance.RestorePurchases();
		}
	}

	#endregion








	public void OnRemoveAdsSuccess()
	{
		// Ownership is stored as PlayerPrefs flags named "Purchased:" plus the product key.
		PlayerPrefs.SetInt( "Purchased:DWTD_IAP_REMOVE_ADS", 1 );
	}

	public void OnDoubleCoinSuccess()
	{
		PlayerPrefs.SetInt( "Purchased:DWTD_IAP_COIN_DOUBLER", 1 );
	}

	public void OnAwardCoinsSuccess( string key )
	{
		// The key must be in _IAPToValue. For example, "DWTD_IAP_02" awards 3450 coins. Only the
		// store counter is updated here.
		GameSaveManager.Instance.AwardMoney( ( ulong )_IAPToValue[key] );
		CoinCounterStore.text = GameSaveManager.Instance.Money.ToString();
	}

	public void ShowSpinner()
	{
		// The spinner is toggled through its CanvasGroup rather than SetActive. While it shows, it
		// blocks raycasts to the controls beneath it.
		LoaderSpinner.GetComponent<CanvasGroup>().alpha = 1;
		LoaderSpinner.GetComponent<CanvasGroup>().blocksRaycasts = true;
		LoaderSpinner.GetComponent<CanvasGroup>().interactable = true;

	}

	public void HideSpinner()
	{
		LoaderSpinner.GetComponent<CanvasGroup>().alpha = 0;
		LoaderSpinner.GetComponent<CanvasGroup>().blocksRaycasts = false;
		LoaderSpinner.GetComponent<CanvasGroup>().interactable = false;
	}

	public void OnCoinDoublerClicked( ProductItem item )
	{
		BuyPopup.Show( ProductPopup.Type.CoinDoubler, item, "获得一小时双倍金币奖励！" );
	}

	public void OnStickerPurchaseClicked( VirtualProductItem item )
	{
		BuyPopup.Show( ProductPopup.Type.Sticker, item );
	}

	#region HELPERS

	public void ShowErrorPopup( string title, string body )
	{
		ErrorHeader.text = title;
		ErrorBody.text = body;
		ErrorPopup.SetActive( true );
	}

	public void HideErrorPopup()
	{
		ErrorPopup.SetActive( false );
	}

	public void HideFirstLaunchPopup()
	{
	}

	public void DayButtonYes()
	{
		// The button is enabled only while FreeMoneyCount is below 1,000,000 and the daily gold
		// award is allowed.
		FreeMoneyButton.interactable = ( GameSaveManager.Instance.FreeMoneyCount < 1000000
			 && TextOpretion.instance.isCanAwardDayGold );
	}

	private void RefreshFreeMoneyState()
	{

		int freeMoney = 100;
		
		// The label always shows 100 free coins.
		FreeMoneyCounter.SetText( freeMoney.ToString() + " 免费金币\n\n\n\n<size=-14><#a19f9f>" );
	}

	void HandleAdFailed()
	{
		ShowErrorPopup( "Sorry!", "NO ADS AVAILABLE. PLEASE TRY AGAIN LATER!" );
	}

	IEnumerator PlayCashSoundInOneFrame()
	{
		// Waits one frame before playing the cash sound.
		yield return null;
		Audio.PlayOneShot( CashSound );
	}
	#endregion
}
