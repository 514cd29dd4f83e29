/*
 * Shows progress markers: Show(index) turns on markers 0 through index inclusive, so Show(2)
 * lights three. Hide turns all of them off and closes the popup.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using JalraTra.Core.Common;
using DG.Tweening;
using JalraTra.Core.SceneManagement;

public class DailyChallengeSuccessPopup : MonoBehaviour {
    public GameObject[] Nodes;

    public void Show(int index) {
        gameObject.SetActive(true);

        for(int i = 0; i <= index; i++) {
            Nodes[i].SetActive(true);
        }
    }

    public void Hide() {
        for(int i = 0; i < Nodes.Length; i++) {
            Nodes[i].SetActive(false);
        }

        SFXController.Instance.PlayButtonSound();
        gameObject.SetActive(false);
    }
}
