/*
 * A clickable bottle that hands itself to its PillSceneController, ignoring clicks while paused,
 * once a pill is chosen, or while the score screen shows.
 */
using Spine.Unity;
using TMPro;
using UnityEngine;
using JalraTra.Core.Common;

public class PillBottle : MonoBehaviour {

    public PillSceneController Controller;
    public bool IsSafe { get; set; }

    public TextMeshPro Text;

    private void OnMouseDown() {
        if (Controller.Paused || Controller.IsPillSelected || ScoreScreenController.Instance.IsVisible) {
            return;
        }
        Controller.PillSelected(this);
    }
}
