/*
 * Lets the player build a playlist of minigames and start it. Opening rebuilds one PlaylistToggle
 * per scene definition, sorted by Order. Each toggle reports selection changes back through
 * UpdateSelectedCounter, which enables Play only once at least TOGGLE_MINIMUM games are chosen.
 * Locked games open a buy popup, and its pending scene and toggle are held in two fields until the
 * purchase completes or the popup closes. Play closes the menu, which saves progress, then fades
 * out and starts the playlist game sequence.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using DG.Tweening;
using System.Collections.Generic;
using System;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using TMPro;

/// <summary>
/// Inspector-editable data for one playlist entry; SceneName is the key the save manager uses for
/// unlock, playlist and purchase records.
/// </summary>
[Serializable]
public class PlaylistSceneDefinition
{
    public string Title;
    public string SubTitle;
    public Sprite Thumbnail;
    public int Price;
    public string SceneName;
    public int Order;
}

public class PlaylistController : Singleton<PlaylistController>
{
    /// <summary>
    /// Play needs at least TOGGLE_MINIMUM selections, and PlaylistToggle.SetOn refuses to select
    /// beyond TOGGLE_LIMIT.
    /// </summary>
    public const int TOGGLE_MINIMUM = 4;
    public const int TOGGLE_LIMIT = 8;

    public List<PlaylistSceneDefinition> GameScenes = new List<PlaylistSceneDefinition>();
    public GameObject SpawnPrefab;
    public Transform SpawnRoot;
    public TextMeshProUGUI ToggleCounter;
    public Button PlayButton;
    public TextMeshProUGUI PlayButtonText;
    public GameObject Container;   
    /// <summary>
    /// When set, PopulateList overwrites every definition's Price with 1, and the change stays on
    /// those objects.
    /// </summary>
    public bool CheapGames;

    [Header( "Buy Popup" )]
    public TextMeshProUGUI BuyHeader;
    public TextMeshProUGUI BuyBody;
    public TextMeshProUGUI BuyCost;
    public Transform BuyPopup;

    [Header( "Error Popup" )]
    public TextMeshProUGUI ErrorHeader;
    public TextMeshProUGUI ErrorBody;
    public GameObject ErrorPopup;

    /// <summary>
    /// Set by ShowBuyPopup and read by OnBuyPressed; CloseBuyPopup sets both back to null.
    /// </summary>
    PlaylistSceneDefinition _ActiveBuyScene;
    PlaylistToggle _ActiveToggleControl;

    List<PlaylistToggle> _Toggles = new List<PlaylistToggle>();

    public List<PlaylistToggle> Toggles
    {
        get { return _Toggles; }
    }

    public bool IsOpen
    {
        get { return Container.activeInHierarchy; }
    }

    public void Open()
    {
        PopulateList();
        Container.SetActive( true );
    }

    public void Close()
    {
        SDKAdaptController.BannerOperation("true");
        SFXController.Instance.PlayButtonSound();
        GameSaveManager.Instance.Save();
        Container.SetActive( false );
    }

    /// <summary>
    /// The buy popup takes priority, so one back press closes only the popup and a second closes
    /// the playlist.
    /// </summary>
    public void BackPressed()
    {
        if (BuyPopup.gameObject.activeInHierarchy)
        {
            CloseBuyPopup();
        }
        else
        {
            Close();
        }
    }

    public void CloseBuyPopup()
    {
        _ActiveBuyScene = null;
        _ActiveToggleControl = null;
        BuyPopup.gameObject.SetActive( false );
    }

    public void SelectNone()
    {
        foreach (PlaylistToggle t in Toggles)
        {
            t.SetOn( false );
        }
    }

    public void ShowBuyPopup(PlaylistSceneDefinition def, PlaylistToggle activeToggle)
    {
        _ActiveBuyScene = def;
        _ActiveToggleControl = activeToggle;

        BuyHeader.text = def.Title;
        BuyBody.text = def.SubTitle;
        BuyCost.text = def.Price.ToString();

        BuyPopup.gameObject.SetActive( true );
    }

	public void Play()
    {
		StoreController.Instance.HideCoinCounter();

        // Passing false kills all running tweens without completing them, so none keep running
        // into the game scene.
        DOTween.KillAll( false );

        Close();

        // Blocks repeat presses while the fade runs; UpdateSelectedCounter re-enables it the next
        // time the list is populated.
        PlayButton.interactable = false;
        
        FadeController.Instance.FadeToBlack(()=>
            {
                GameSequenceController.Instance.Initialize( GameSequenceController.GameType.Playlist, null, 0 );
            } );
    }

    public void OnBuyPressed()
    {
        if(GameSaveManager.Instance.Money < _ActiveBuyScene.Price)
        {
            ShowErrorPopup( "金币不足", "没有足够的金币无法购买！" );
        }
        else
        {
            // Money is deducted before unlocking. Re-initializing the same toggle then switches it
            // from the coin layout to the selectable layout, and SetOn adds the game to the
            // playlist unless it is already full.
            GameSaveManager.Instance.ConsumeMoney( (ulong) _ActiveBuyScene.Price, _ActiveBuyScene.SceneName );
            GameSaveManager.Instance.UnlockGame( _ActiveBuyScene.SceneName );

            _ActiveToggleControl.Initialize( this, _ActiveBuyScene );
            _ActiveToggleControl.SetOn( true );

            UpdateSelectedCounter();

            string evt = "PurchasePlaylistGame";
            Dictionary<string, object> eventMap = new Dictionary<string, object>();
            eventMap.Add( "ID", _ActiveBuyScene.SceneName );
            eventMap.Add( "Cost", _ActiveBuyScene.Price );

            Analytics.CustomEvent( evt, eventMap );

            StoreController.Instance.Audio.PlayOneShot( StoreController.Instance.CashSound );

            // This runs last because it clears the fields used above.
            CloseBuyPopup();
        }
    }

    public void ShowErrorPopup(string title, string body)
    {
        ErrorHeader.text = title;
        ErrorBody.text = body;

        ErrorPopup.SetActive( true );
    }

    public void HideErrorPopup()
    {
        ErrorPopup.SetActive( false );
    }

    public void UpdateSelectedCounter()
    {
        int numSelected = GetSelectedToggleCount();

        if (numSelected < TOGGLE_MINIMUM)
        {
            PlayButton.interactable = false;

            // Below the minimum the button shows how many more games are needed: with 1 selected
            // it reads 3 and the counter reads 1/8.
            PlayButtonText.text = (TOGGLE_MINIMUM - numSelected).ToString();
        }
        else
        {
            PlayButton.interactable = true;

            PlayButtonText.text = "开始";
        }

        ToggleCounter.text = GetSelectedToggleCount().ToString() + "/" + TOGGLE_LIMIT.ToString();
    }

    public int GetSelectedToggleCount()
    {
        int count = 0;

        for (int i = 0; i < _Toggles.Count; ++i)
            count += _Toggles[i].Toggle.isOn ? 1 : 0;

        return count;
    }

    private void PopulateList()
    {
        // Sorts ascending by Order; List.Sort is not stable, so entries with equal Order may swap
        // places.
        GameScenes.Sort( ( PlaylistSceneDefinition a, PlaylistSceneDefinition b )=> 
        {
            return a.Order.CompareTo( b.Order );
        } );
        
        // Removing the old rows first means repeated Open calls rebuild the list instead of
        // appending to it.
        ClearList();

        for (int i = 0; i < GameScenes.Count; ++i)
        {
            PlaylistSceneDefinition def = GameScenes[i];

            // Allows all minigames to cost 1 coin for build previews.
            if (CheapGames == true)
                 def.Price = 1;

            var go = Instantiate( SpawnPrefab );
            go.transform.SetParent( SpawnRoot, false );

            PlaylistToggle ctrl = go.GetComponent<PlaylistToggle>();

            if(ctrl != null)
            {
                // Initialize may call SetOn, which counts only toggles already in _Toggles, so
                // this row is not yet counted for itself.
                ctrl.Initialize( this, def );

                _Toggles.Add( ctrl );
            }
        }

        UpdateSelectedCounter();
    }

    private void ClearList()
    {
        for (int i = _Toggles.Count - 1; i >= 0; --i)
            DestroyImmediate( _Toggles[i].gameObject );

        _Toggles.Clear();
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
