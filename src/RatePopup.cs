using JalraTra.Core.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RatePopup : Singleton<RatePopup> {
    public enum RateValue {
        RateNow = 1,
        NoThanks = 2,
        AskLater = 0
    }

    public Popup Popup;
    
    public bool SuppressAd {
        get;
        set;
    }

    public bool ShouldShowPopup() {
        if(!PlayerPrefs.HasKey("PlayerLaunchCount")) {
            PlayerPrefs.SetInt("PlayerLaunchCount", 1);
            return false;
        }

        var playerLaunchCount = PlayerPrefs.GetInt("PlayerLaunchCount");
        PlayerPrefs.SetInt("PlayerLaunchCount", playerLaunchCount + 1);

        var settings = Resources.Load<JalraTra.Core.Common.CommonSettings>("PRCommonSettings");
        var ratedVersion = -1;
        if(PlayerPrefs.HasKey("RatedVersion")) {
            ratedVersion = PlayerPrefs.GetInt("RatedVersion");
        }

        if(ratedVersion == -1 || ratedVersion < settings.ToDecimal()) {
            PlayerPrefs.DeleteKey("HasRated");
        }

        return PlayerPrefs.GetInt("PlayerLaunchCount") >= 10 && 
            (!PlayerPrefs.HasKey("HasRated") || PlayerPrefs.GetInt("HasRated") == (int)RateValue.AskLater
        );
    }

    public void OpenPopup() {
        SuppressAd = true;
        
        Popup.OnPopupWillClose += OnPopupWillClose;
        Popup.OpenPopup();
    }

    public void HandleRateClick() {
        var settings = Resources.Load<JalraTra.Core.Common.CommonSettings>("PRCommonSettings");
        
        PlayerPrefs.SetInt("HasRated", (int)RateValue.RateNow);
        PlayerPrefs.SetInt("RatedVersion", settings.ToDecimal());
        
        #if UNITY_ANDROID
        		Application.OpenURL("market://details?id=com.jalratra.dumbways");
        #endif
        
        Popup.ClosePopup();
    }

    public void HandleNeverClick() {
        var settings = Resources.Load<JalraTra.Core.Common.CommonSettings>("PRCommonSettings");

        PlayerPrefs.SetInt("HasRated", (int)RateValue.NoThanks);
        PlayerPrefs.SetInt("RatedVersion", settings.ToDecimal());

        Popup.ClosePopup();
    }

    public void HandleAskLaterClick() {
        PlayerPrefs.SetInt("HasRated", (int)RateValue.AskLater);

        Popup.ClosePopup();
    }
    
    private void OnPopupWillClose(Popup popup) {
        popup.OnPopupWillClose -= OnPopupWillClose;
        PlayerPrefs.SetInt("PlayerLaunchCount", 0);
    }
}
