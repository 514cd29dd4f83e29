/*
 * Builds the daily-challenge screen. It loads a JSON manifest of game sets, uses the stored date
 * to decide whether a new day has started, and chooses the day's set: a random one on a new day,
 * or the stored one otherwise. It then applies the result of the last challenge through the static
 * flags, shows the matching popup, and starts each node's initialization with its entry from the
 * set. Progress, date and set are kept in PlayerPrefs, and the nodes read them back through
 * IsUnlocked and IsComplete.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using TMPro;

using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;

public class DailyChallengeController : Singleton<DailyChallengeController> {
    /// <summary>
    /// Static flags that outlive scene loads; Init reads each one and then clears it.
    /// </summary>
    public static bool WonLastChallenge;
    public static bool FailedLastChallenge;

    public TextAsset ChallengeManifest;
    public GameObject PlatformBeanPrefab;
    public DailyChallengeNode[] Nodes;
    public TextMeshProUGUI RefreshText;
    public static bool isFirstLiveDay = true;

    #region Popups
    [Header("Popups")]
    public GameObject FailedPopup;
    public GameObject FailedPopupVideoButton;
    public GameObject ProgressPopup;
    public TextMeshProUGUI ProgressText;
    public GameObject WinPopup;
    public GameObject IntroPopup;
    #endregion

    #region Json Classes
    /// <summary>
    /// Matches the manifest JSON: each set holds one GameEntry per node, in node order.
    /// </summary>
    [Serializable]
    public class DailyChallengeManifest {
        public int DefaultSet;
        public GameSet[] Sets;

    }

    [Serializable]
    public class GameSet {
        public int ID;
        public GameEntry[] Nodes;
    }

    [Serializable]
    public class GameEntry {
        public int Index;
        public int Difficulty;
        public string[] GameScenes;
        public string[] BeanAssets;
    }
    #endregion

    #region Variables
    private GameSet _ChosenSet;
    private DailyChallengeManifest _Manifest;
    #endregion

    #region Button Actions
    public void CloseFailPopup() {
        FailedPopup.SetActive(false);
        SFXController.Instance.PlayButtonSound();
    }
    
    public void CloseFailPopupVideo()
    {
        SDKAdaptController.instance.SDKVideoShow("DayLive");
    }
    
    /// <summary>
    /// The progress value to restore when SDKVideoBackDayLive runs after a failure.
    /// </summary>
    public static int currentDay;
    /// <summary>
    /// Writes currentDay back as the progress and clears isFirstLiveDay, so the video button is not
    /// offered again after a later failure.
    /// </summary>
    public void SDKVideoBackDayLive()
    {
        isFirstLiveDay = false;
        PlayerPrefs.SetInt("DailyChallenge.Progress", currentDay);
        MainController.instance.ShowDailyChallenges();
    }

    public void CloseProgressPopup() {
        ProgressPopup.SetActive(false);
        SFXController.Instance.PlayButtonSound();
    }

    public void CloseIntroPopup() {
        IntroPopup.SetActive(false);
        SFXController.Instance.PlayButtonSound();
    }

    public void BackToMain() {
        SFXController.Instance.PlayButtonSound();
        StoreController.Instance.HideCoinCounter();

        for(int i = 0; i < Nodes.Length; i++) {
            Nodes[i].GetComponent<Button>().enabled = false;
        }

        FadeController.Instance.FadeToBlack(() => {
            SceneLoader.Instance.LoadScene("Main");
        });
    }
    #endregion


    protected override void Init() {
        base.Init();

        LoadManifestJSON();

        string currentDateString = PlayerPrefs.GetString("DailyChallenge.Date", string.Empty);

        StoreController.Instance.ShowCoinCounter();
        
        bool newDay = false;
        bool fail = true;

        // If no date is stored, this is treated as a new day.
        if(string.IsNullOrEmpty(currentDateString)) {
            newDay = true;
        } else {
            DateTime storedDate;
            // If parsing fails, storedDate stays at DateTime.MinValue, so any current date counts
            // as a new day.
            DateTime.TryParse(currentDateString, out storedDate);

            if(DateTime.Now.Date > storedDate.Date) {
                newDay = true;
            }
        }

        int progress = PlayerPrefs.GetInt("DailyChallenge.Progress", 0);

        if(!newDay) {
            if(WonLastChallenge) {
                WonLastChallenge = false;
                // Advances progress by one. For example, winning node 1 stores 2, which unlocks
                // node 2.
                currentDay = progress + 1;

                if (currentDay == 1)
                {
                    isFirstLiveDay = true;
                }

                PlayerPrefs.SetInt("DailyChallenge.Progress", currentDay);
                Nodes[progress].Complete();

                // Index 4 is the fifth and last node, so winning it shows the reward popup instead
                // of the progress popup.
                if(progress >= 4) {
                    WinPopup.GetComponent<DailyChallengeWinPopup>().Show();
                } else {
                    ProgressPopup.GetComponent<DailyChallengeSuccessPopup>().Show(progress);
                }

                // Shows the number of nodes left. For example, winning node 1 (progress 1) shows
                // 3.
                ProgressText.text = "还剩 " + (5 - (progress + 1)) + " 个车站！";

            } else if(FailedLastChallenge) {
                FailedLastChallenge = false;
                // A failure forces the new-day path with fail set to false, so the stored set is
                // reused while progress goes back to 0 and the date is refreshed.
                newDay = true;
                fail = false;
                currentDay = progress;

                Nodes[progress].Fail();
                if (isFirstLiveDay)
                {
                    // The video button is offered only when isFirstLiveDay is true and the network
                    // is reachable.
                    if (Application.internetReachability != NetworkReachability.NotReachable)
                    {
                        FailedPopupVideoButton.SetActive(true);
                    }
                }
                
                FailedPopup.SetActive(true);
            }
        }

        if(newDay) {
            if(fail) {
                // A real new day picks a random set.
                _ChosenSet = _Manifest.Sets[UnityEngine.Random.Range(0, _Manifest.Sets.Length)];
            } else {
                int idx = PlayerPrefs.GetInt("DailyChallenge.Current", _Manifest.DefaultSet);
                _ChosenSet = _Manifest.Sets[idx];
            }

            PlayerPrefs.SetString("DailyChallenge.Date", DateTime.Now.ToString());
            // The stored ID is read back later as an index into Sets, so each set's ID must equal
            // its position in the array.
            PlayerPrefs.SetInt("DailyChallenge.Current", _ChosenSet.ID);
            PlayerPrefs.SetInt("DailyChallenge.Progress", 0);
        } else {
            int idx = PlayerPrefs.GetInt("DailyChallenge.Current", _Manifest.DefaultSet);
            _ChosenSet = _Manifest.Sets[idx];
        }

        if(newDay) {
            IntroPopup.SetActive(true);
        }

        // Each node is given the entry at its own index, so the set must have at least as many
        // entries as there are Nodes.
        for(int i = 0; i < Nodes.Length; i++) {
            StartCoroutine(Nodes[i].Initialize(_ChosenSet.Nodes[i]));
        }
    }

    IEnumerator Start() {
        yield return new WaitForSeconds(0.75f);
        FadeController.Instance.FadeFromBlack(null);
    }

    // Update is called once per frame
    void Update() {
        // Counts down to the next midnight, when a new set becomes available.
        TimeSpan ts = (DateTime.Today.AddDays(1) - DateTime.Now);

        RefreshText.text = ts.Hours + "h " + ts.Minutes + "m " + ts.Seconds + "s";

        if(Input.GetKeyDown(KeyCode.Escape)) {
            BackToMain();
        }
    }

    /// <summary>
    /// With progress 2, nodes 0 to 2 are unlocked and nodes 3 and 4 are locked.
    /// </summary>
    public bool IsUnlocked(int idx) {
        int currentProgress = PlayerPrefs.GetInt("DailyChallenge.Progress", 0);
        return (currentProgress >= idx);
    }

    /// <summary>
    /// With progress 2, only nodes 0 and 1 are complete.
    /// </summary>
    public bool IsComplete(int idx) {
        int currentProgress = PlayerPrefs.GetInt("DailyChallenge.Progress", 0);
        return (currentProgress > idx);
    }

    void LoadManifestJSON() {
        _Manifest = JsonUtility.FromJson<DailyChallengeManifest>(ChallengeManifest.text);
    }
}
