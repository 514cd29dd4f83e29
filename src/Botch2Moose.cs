/*
 * Polls the primary mouse button each frame and asks the controller to jump, skipping input while
 * the game is over or paused, the score screen is visible or FasterShowing is set.
 */
using UnityEngine;

public class Botch2Moose : MonoBehaviour, UnityEngine.EventSystems.IPointerDownHandler
{
    public Botch2Controller Controller;

    public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
    {
    }

    public void Update()
    {
        if (Controller.GameOver || Controller.Paused) {
            return;
        }

        if (JalraTra.Core.Common.Singleton<ScoreScreenController>.Instance.IsVisible) {
            return;
        }

        if (JalraTra.Core.Common.Singleton<GameSequenceController>.Instance.FasterShowing) {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            Controller.Jump();
        }

    }


}
