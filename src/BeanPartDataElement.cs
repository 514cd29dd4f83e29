/*
 * Displays one BeanPartData as a shop entry. SetData stores the data, and Load releases any
 * earlier icon, refreshes ownership and price, then instantiates an icon prefab from Resources
 * into IconContainer. The banners follow two flags, owned and selected. Clicks on a sibling Button
 * and calls to HandleBuyClicked raise events that carry this element.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

using JalraTra.Core.Common;
using JalraTra.Core.AssetManagement;

public class BeanPartDataElement : MonoBehaviour
{
	public delegate void BaseDataElementDelegate(BeanPartDataElement baseDataElement);
	/// <summary>
	/// The empty delegate lets HandleClick invoke the event without a null check.
	/// </summary>
	public event BaseDataElementDelegate OnButtonClick = delegate { };

	[Header("Basic Components")]
	public Image SelectedBanner;

	[Header("Item Components")]
	public GameObject IconContainer;

	[Header("Item Text Components")]
	public TextMeshProUGUI PriceText;
	public TextMeshProUGUI BuyPriceText;
	public Image PriceBackground;

	[Header("Banners")]
	public GameObject PriceBanner;
	public GameObject BuyBanner;
	public GameObject OwnedBanner;

	public Button BuyButton;

	public BeanPartData Data { get; private set; }
	public event BaseDataElementDelegate OnBuyPressed;

	private Button _CachedButton;
	
	protected List<AssetManager.LoadedAssetBundle> _AssetBundlesToUnload = new List<AssetManager.LoadedAssetBundle>();
	protected GameObject _SpawnedIcon;

	private bool _IsSelected;
	private bool _IsOwned;

	void Awake()
	{
		_CachedButton = GetComponent<Button>();

		if (_CachedButton)
		{
			_CachedButton.onClick.AddListener(HandleClick);
		}
	}

	void OnDestroy()
	{
		if (_CachedButton)
		{
			_CachedButton.onClick.RemoveListener(HandleClick);
		}
	}

	public virtual void SetData(BeanPartData baseData)
	{
		Data = baseData;

		Load();
	}

	public virtual void RefreshData()
	{
		// Ownership comes from the saved inventory, and the price text is written only for items
		// that are not owned.
		_IsOwned = Singleton<GameSaveManager>.Instance.Inventory.ContainsItem(Data.ID);

		if (!_IsOwned)
		{
			SetPrice(Data.PriceAmount);
		}

		RefreshBanners();
	}

	public void SetSelected(bool selected)
	{
		_IsSelected = selected;

		RefreshBanners();
	}

	/// <summary>
	/// When owned, only OwnedBanner shows, plus SelectedBanner if selected. When not owned,
	/// PriceBanner shows while unselected and BuyBanner while selected.
	/// </summary>
	private void RefreshBanners()
	{
		if (SelectedBanner)
		{
			SelectedBanner.gameObject.SetActive(_IsSelected);
		}
		if (PriceBanner)
		{
			PriceBanner.SetActive(!_IsOwned && !_IsSelected);
		}
		if (BuyBanner)
		{
			BuyBanner.SetActive(!_IsOwned && _IsSelected);
		}
		if (OwnedBanner)
		{
			OwnedBanner.SetActive(_IsOwned);
		}
	}

	public virtual void Unload()
	{
		// Bundles are released only if AssetManager is initialized, but the list is cleared either
		// way.
		for (int index = 0; index < _AssetBundlesToUnload.Count; ++index)
		{
			if (Singleton<AssetManager>.Initialized)
			{
				Singleton<AssetManager>.Instance.UnloadLoadedAssetBundle(_AssetBundlesToUnload[index].Name);
			}
		}

		_AssetBundlesToUnload.Clear();

		if (_SpawnedIcon)
		{
			GameObject.Destroy(_SpawnedIcon);
		}
	}

	public void HandleBuyClicked()
	{
		if (OnBuyPressed != null)
		{
			OnBuyPressed(this);
		}
	}

	public void ShowBuyButton(bool show)
	{
		BuyButton.gameObject.SetActive(show);
	}

	public void SetPrice(float amount)
	{
		if (PriceBackground == null || PriceText == null || BuyPriceText == null)
		{
			return;
		}

		PriceText.text 		= amount.ToString();
		BuyPriceText.text 	= amount.ToString();
	}

	protected virtual void Load()
	{
		// Unloading first lets a reused element drop the icon of its previous data before the new
		// icon loads.
		Unload();

		RefreshData();

		// The Resources path joins the bundle name and icon ID with no separator, so "Icons/" and
		// "Hat01" give "Icons/Hat01".
		GameObject template 	= Resources.Load<GameObject>(Data.IconArtBundleName + Data.IconID);
		_SpawnedIcon 			= GameObject.Instantiate(template);

		if (IconContainer)
		{
			_SpawnedIcon.transform.SetParent(IconContainer.transform, false);

			Image icon = _SpawnedIcon.GetComponentInChildren<Image>();
			icon.raycastTarget = false;

			// Turning the icon off and on again makes it re-run its OnDisable and OnEnable
			// callbacks after it has been reparented.
			icon.gameObject.SetActive(false);
			icon.gameObject.SetActive(true);
		}
	}

	protected virtual void HandleClick()
	{
		OnButtonClick(this);
	}
}
