/*
 * Shows the final daily-challenge reward. Show sets the amount to 2500, and the money is awarded
 * only when Close is pressed, along with the cash and button sounds.
 */
using UnityEngine;
using TMPro;
using DG.Tweening;
using JalraTra.Core.Common;
using JalraTra.Core.SceneManagement;

public class DailyChallengeWinPopup : MonoBehaviour {
    private const int REWARD_DEFAULT = 2500;

    public TextMeshProUGUI RewardText;

    private int _RewardAmount;

    public void Show() {
        _RewardAmount = REWARD_DEFAULT;

        gameObject.SetActive(true);
    }

    public void Close() {
        StoreController.Instance.Audio.PlayOneShot(StoreController.Instance.CashSound);
        SFXController.Instance.PlayButtonSound();
        GameSaveManager.Instance.AwardMoney((ulong)_RewardAmount);
        gameObject.SetActive(false);
    }
}
