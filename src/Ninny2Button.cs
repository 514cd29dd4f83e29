/*
 * Handles one button in a sequence-pressing minigame. A click while the button is up plays its
 * press animation and sound. Only when that animation completes does it settle into its looping
 * down animation and ask the controller whether its Index is the next expected entry. A correct
 * press advances the sequence; a wrong one fails the game.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Spine.Unity;
using JalraTra.Core.Common;

public class Ninny2Button : MonoBehaviour, IPointerClickHandler {

    public Ninny2Controller Controller;

    private enum State {
        Up,
        Transitioning,
        Down
    }
    /// <summary>
    /// Starts at Up, the enum's default, and is set only to Transitioning on the first click. After
    /// that, each button registers at most one press.
    /// </summary>
    private State _State;
    private SkeletonAnimation _Anim;

    public int Index = -1;

    public string TransitionAnim = string.Empty;
    public string DownAnim = string.Empty;

    public void OnPointerClick(PointerEventData eventData) {
        if (_State == State.Up) {
            _State = State.Transitioning;
            _Anim.state.SetAnimation(0, TransitionAnim, false);
            // The handler unsubscribes itself in OnAnimComplete, so it runs once for this press
            // rather than on every later completion on the track.
            _Anim.state.Complete += OnAnimComplete;
            Controller.Audio.PlayOneShot(Controller.ButtonPressSFX);
        }
    }

    /// <summary>
    /// Fires when the press animation ends; the press is judged only now, against the sequence as
    /// the presses before it have advanced it.
    /// </summary>
    private void OnAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount) {
        _Anim.state.Complete -= OnAnimComplete;
        _Anim.state.SetAnimation(0, DownAnim, true);
        if (Controller.IsCorrectButton(Index)) {
            Controller.AdvanceSequence();
        }
        else {
            Controller.Fail();
        }
    }

    private void Start() {
        _Anim = GetComponent<SkeletonAnimation>();
    }

}
