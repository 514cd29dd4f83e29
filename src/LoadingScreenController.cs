/*
 * Drives the loading screen UI. On wake it hides the progress bar and shows a localized tip.
 * Callers can then toggle and fill the bar, switch the status text between a downloading message
 * and empty, and pick a new random tip.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;
using JalraTra.Core.Common;

public class LoadingScreenController : MonoBehaviour
{
    [Header("Basic")]
    public HorizontalBar LoadingBar;
    public TextMeshProUGUI LoadingText;
    public TextMeshProUGUI TipText;
    public SkeletonGraphic LoadingAnimation;

    private void Awake()
    {
        LoadingBar.gameObject.SetActive( false );
        TipText.text = StringLocalization.Instance.GetString( "loadingscreen_tip_text" );
    }

    public void StartDownloadBarFill()
    {
        LoadingText.text = StringLocalization.Instance.GetString( "string_LoadingScreen_Downloading" );
    }
    
    public void StartLoadingBarFill()
    {
        LoadingText.text = string.Empty;
    }

    public void SetRandomAnimation()
    {
    }

    public void RefreshTip()
    {
        // Integer Random.Range excludes its maximum, so the suffix runs from 0 to 19, giving keys
        // such as loadingscreen_tip_text_7.
        string key = "loadingscreen_tip_text_" + Random.Range( 0, 20 );

        TipText.text = StringLocalization.Instance.GetString( key );
    }

    public void SetBarFill( float fillAmount )
    {
        LoadingBar.SetFill( fillAmount );
    }

    public void ToggleBar( bool toggle)
    {
        LoadingBar.gameObject.SetActive( toggle );
    }
}
