/*
 * Represents one minigame row in the playlist menu. Initialize shows either a price for a locked
 * game or a selectable toggle restored from the saved playlist. A click either flips the selection
 * or asks the parent controller to show the buy popup. SetOn keeps the Toggle, the saved playlist,
 * every row's tap text and the parent's counter in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using JalraTra.Core.Common;
using TMPro;

public class PlaylistToggle : MonoBehaviour
    ,IPointerClickHandler
{
    public PlaylistController Parent;
    public Image Thumbnail;
    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI SubtitleText;
    public Toggle Toggle;
    public TextMeshProUGUI CoinText;
    public TextMeshProUGUI TapText;
    public GameObject CoinImage;

    PlaylistSceneDefinition _Definition;

    public void Initialize(PlaylistController pc, PlaylistSceneDefinition def)
    {
        _Definition = def;

        Thumbnail.sprite = def.Thumbnail;
        TitleText.text = def.Title;
        SubtitleText.text = def.SubTitle;

        Parent = pc;

        bool unlocked = GameSaveManager.Instance.IsGameUnlocked( def.SceneName );

        if(unlocked)
        {
            CoinText.gameObject.SetActive( false );
            CoinImage.SetActive( false );
            TapText.gameObject.SetActive( true );
            Toggle.gameObject.SetActive( true );

            bool onPlaylist = GameSaveManager.Instance.IsGameInPlaylist( def.SceneName );

            if(onPlaylist)
            {
                SetOn( true );
            }
            else
            {
                SetOn( false );
            }
        }
        else
        {
            CoinText.text = def.Price.ToString();
            TapText.gameObject.SetActive( false );
            CoinText.gameObject.SetActive( true );
            CoinImage.SetActive( true );
            Toggle.gameObject.SetActive( false );
        }
    }
    
    /// <summary>
    /// curCount is read before this toggle changes. With TOGGLE_LIMIT 8, a request to select when 8
    /// are already on returns without touching anything. Selecting when 7 are on makes this row the
    /// eighth, so the other unselected rows are relabelled.
    /// </summary>
    public void SetOn( bool toggle)
    {
        int curCount = Parent.GetSelectedToggleCount();

        if (curCount >= PlaylistController.TOGGLE_LIMIT && toggle)
            return;

        Toggle.isOn = toggle;

        if(toggle)
        {
            GameSaveManager.Instance.AddPlaylistScene( _Definition.SceneName );

            if(curCount>= (PlaylistController.TOGGLE_LIMIT-1))
            {
                for(int i=0; i<Parent.Toggles.Count;++i)
                {
                    if(!Parent.Toggles[i].Toggle.isOn)
                    {
                        Parent.Toggles[i].TapText.text = "Playlist Full";
                    }
                }
            }

            TapText.text = "点击取消";
        }
        else
        {
            TapText.text = "点击选择";
            // Deselecting always frees a slot, so every unselected row gets the select prompt
            // back, replacing any full label.
            GameSaveManager.Instance.RemovePlaylistScene( _Definition.SceneName );

            for (int i = 0; i < Parent.Toggles.Count; ++i)
            {
                if (!Parent.Toggles[i].Toggle.isOn)
                {
                    Parent.Toggles[i].TapText.text = "点击选择";
                }
            }
        }

        Parent.UpdateSelectedCounter();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Unlock state is checked on every click, so a locked row routes to the buy popup and an
        // unlocked one flips its selection.
        if(GameSaveManager.Instance.IsGameUnlocked(_Definition.SceneName))
        {
            SetOn( !Toggle.isOn );
            SFXController.Instance.PlayButtonSound();
        }
        else
        {
            Parent.ShowBuyPopup( _Definition, this );
        }
    }

    public void PlayToggleSound()
	{

	}
}
