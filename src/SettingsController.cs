/*
 * Runs the settings menu: sound toggle, progress reset with confirmation, credits and how-to-use
 * panels, purchase restore, quitting and debug stage selection. Start subscribes to the purchasing
 * manager's restore event and OnDestroy unsubscribes, so restored transactions show a popup while
 * this object exists. Back handling closes the topmost open panel before the menu itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;
using JalraTra.Core.Purchasing;
using JalraTra.Core;
using TMPro;

public class SettingsController : MonoBehaviour
{
    public GameObject SettingsContainer;
    public Toggle Toggle;
    public CreditsScroller Credits;
    public GameObject ResetConfirmContainer;
    public GameObject RestorePopup;
    public TextMeshProUGUI RestoreHeader;
    public TextMeshProUGUI RestoreBody;
    public GameObject DebugStageSelectButton;
    public DebugStageSelectController DebugStageSelect;

    public bool IsShowing
    {
        get{ return SettingsContainer.activeInHierarchy; }
    }

    private void Start()
    {
        PurchasingManager.Instance.OnTransactionRestored += OnTransactionRestored;

        if(DebugStageSelectButton != null)
        {
            // The debug button is optional; when present, it is shown only if the game sequence is
            // in debug mode at start.
            DebugStageSelectButton.SetActive( GameSequenceController.Instance.DebugMode );
        }
    }

    private void OnDestroy()
    {
        // Guarded by Initialized so that teardown does not touch the manager's Instance when it
        // was never initialized.
        if (PurchasingManager.Initialized)
            PurchasingManager.Instance.OnTransactionRestored -= OnTransactionRestored;
    }

    public void Show()
    {
        SDKAdaptController.BannerOperation("false");
        // Syncs the toggle with the saved sound setting each time the menu opens; if the value
        // changes, the Toggle's onValueChanged event fires.
        Toggle.isOn = PlayerData.Instance.GetSoundEnabled();

        SFXController.Instance.PlayButtonSound();

        SettingsContainer.SetActive( true );
    }

    /// <summary>
    /// Unlike BackPressed, this ignores the how-to-use panel and checks only the credits before
    /// leaving the menu.
    /// </summary>
    public void HideFromBackButton()
    {
        if (Credits.IsShowing)
        {
            Credits.Hide();
        }
        else
        {
            BackToMenu();
        }
    }

    public void ResetProgress()
    {
        ResetConfirmContainer.SetActive( true );
    }

    public void ResetConfirm()
    {
        SFXController.Instance.PlayButtonSound();
        // Progress is wiped before the fade, then the Title scene loads once the screen is black.
        PlayerData.Instance.ResetProgress();

        ResetConfirmContainer.SetActive( false );

        FadeController.Instance.FadeToBlack( ()=> 
        {
            SceneLoader.Instance.LoadScene( "Title" );
        } );        
    }

    public void ResetCancel()
    {
        SFXController.Instance.PlayButtonSound();
        ResetConfirmContainer.SetActive( false );
    }

    public void GoToCredits()
    {
        SFXController.Instance.PlayButtonSound();
        Credits.Show();
    }

    public void ToggleSound(bool val)
    {
        PlayerData.Instance.ToggleSound( val );
    }

    public void BackToMenu()
    {
        SDKAdaptController.BannerOperation("true");
        SFXController.Instance.PlayButtonSound();
        SettingsContainer.SetActive( false );
    }

    public void BackPressed()
    {
        if (Credits.IsShowing)
        {
            Credits.Hide();
        }
        else if(HowToUse.Instance.IsShowing)
        {
            HowToUse.Instance.Hide();
        }
        else
        {
            BackToMenu();
        }
    }

    public void ShowHowToUse()
    {
        SFXController.Instance.PlayButtonSound();
        HowToUse.Instance.Show();
    }

    public void ShowStageSelect()
    {
        if(DebugStageSelect != null)
        {
            DebugStageSelect.Open();
        }
    }

    public void ToggleDebug(bool val)
    {
        GameSequenceController.Instance.DebugMode = val;
    }

    public void TryRestorePurchases()
    {
        SFXController.Instance.PlayButtonSound();

        // Without a reachable connection the restore is not attempted; on success the popup comes
        // later from OnTransactionRestored.
        if (JalraTraHelpers.IsInternetReachable())
        {
            PurchasingManager.Instance.RestorePurchases();
        }
        else
        {
            ShowRestorePopup( "Connection Error", "PLEASE CHECK YOUR INTERNET CONNECTION AND TRY AGAIN" );
        }
    }

    public void ExitGame()
    {
       Application.Quit();
    }

    /// <summary>
    /// The identifier and data arguments are not used; every call shows the same success popup.
    /// </summary>
    private void OnTransactionRestored( string productIdentifier, string transactionIdentifier, string firstData, string secondData )
    {
        ShowRestorePopup( "Hooray!", "PURCHASES SUCCESSFULLY RESTORED" );
    }

    public void HideRestorePopup()
    {
        SFXController.Instance.PlayButtonSound();
        RestorePopup.SetActive( false );
    }

    public void ShowRestorePopup( string title, string body)
    {
        RestoreHeader.text = title;
        RestoreBody.text = body;

        RestorePopup.SetActive( true );
    }
}
