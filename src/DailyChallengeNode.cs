/*
 * Shows one daily-challenge station. Initialize loads the entry's sprites from Resources one at a
 * time and adds a bean for each one to PlatformGrid. It keeps the entry's scenes and difficulty,
 * then locks, unlocks or completes itself from the controller's stored progress. StartChallenge
 * uses those scenes and that difficulty to start the game sequence after a fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using DG.Tweening;

using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;

public class DailyChallengeNode : MonoBehaviour {
    public int Index;

    #region Cached References
    public GameObject LockedGroup;
    public GameObject UnlockedGroup;

    public GameObject Completed;
    public GameObject Failed;

    public Transform PlatformGrid;
    #endregion

    #region Variables
    private List<Sprite> _Sprites;
    private string[] _GameScenes;
    private int _Difficulty;

    private bool _Tapped;
    /// <summary>
    /// Starts locked, so taps are ignored until Initialize unlocks the node.
    /// </summary>
    private bool _Locked = true;
    #endregion

    #region Public functions
    public void Complete() {
        Completed.SetActive(true);
        GetComponent<Button>().enabled = false;
    }

    public void Fail() {
        Failed.SetActive(true);
    }

    public void Unlock() {
        LockedGroup.SetActive(false);
        UnlockedGroup.SetActive(true);
        _Locked = false;
    }

    public void Lock() {
        LockedGroup.SetActive(true);
        UnlockedGroup.SetActive(false);
        _Locked = true;
    }

    public void StartChallenge() {
        // _Tapped stops a second tap from starting the sequence again during the fade.
        if(_Tapped || _Locked) {
            return;
        }
        _Tapped = true;
        SFXController.Instance.PlayButtonSound();

        FadeController.Instance.FadeToBlack(() => {
            GameSequenceController.Instance.Initialize(GameSequenceController.GameType.DailyChallenge, _GameScenes, _Difficulty);
        });
    }
    #endregion

    public IEnumerator Initialize(DailyChallengeController.GameEntry entry) {
        _Sprites = new List<Sprite>();

        foreach(string s in entry.BeanAssets) {
            // Each load finishes before the next one starts, so the beans appear in the same order
            // as BeanAssets.
            ResourceRequest rr = Resources.LoadAsync<Sprite>("DailyChallenge/" + s);
            yield return rr;

            // A name that loads nothing is skipped, so it adds no bean and no sprite.
            if (rr.asset != null)
            {
                _Sprites.Add(rr.asset as Sprite);

                GameObject go = Instantiate(DailyChallengeController.Instance.PlatformBeanPrefab);
                go.transform.SetParent(PlatformGrid);
                go.transform.GetChild(0).GetComponent<Image>().sprite = rr.asset as Sprite;
                go.transform.localScale = Vector3.one;
                go.transform.GetChild(0).GetComponent<Image>().SetNativeSize();
            }
        }

        // Scenes and difficulty are set only after every sprite has loaded, so a tap before then
        // passes empty values.
        _Difficulty = entry.Difficulty;
        _GameScenes = entry.GameScenes;

        if(DailyChallengeController.Instance.IsUnlocked(Index)) {
            Unlock();
            // A completed node is unlocked first and then has its button disabled by Complete.
            if(DailyChallengeController.Instance.IsComplete(Index)) {
                Complete();
            }
        } else {
            Lock();
        }
    }

    void Start() {
        _Tapped = false;
    }
}
