/*
 * Base popup that tracks its own open state, registers with PopupManager so that only the topmost
 * popup shows its backdrop, and raises will/did open and close events. OpenPopup and ClosePopup
 * are guarded by _IsOpen, so repeated calls do nothing. Opening runs the will-open chain, which
 * activates the object and raises the events, and then pushes a backdrop state. Closing pops that
 * state first and then runs the will-close chain, which deactivates the object. Subclasses
 * override the Handle methods to change timing, for example to animate.
 */
using UnityEngine;

public class Popup : MonoBehaviour {
    public delegate void PopupDelegate(Popup popup);

    public Backdrop Backdrop;
    public bool ShowBackdrop = true;
    public bool CloseBackdropOnClick = true;
    public bool BeginOpen = false;

    /// <summary>
    /// Each event starts with an empty handler, so Invoke needs no null check.
    /// </summary>
    public event PopupDelegate OnPopupWillOpen = (popup) => { };
    public event PopupDelegate OnPopupWillClose = (popup) => { };
    public event PopupDelegate OnPopupDidOpen = (popup) => { };
    public event PopupDelegate OnPopupDidClose = (popup) => { };

    private bool _IsOpen = false;

    public bool IsOpen {
        get {
            return _IsOpen;
        }
    }

    private void Start() {
        // A popup that is not set to begin open hides itself on start, unless OpenPopup was
        // already called before Start.
        if (!_IsOpen) {
            if (BeginOpen) {
                OpenPopup();
            }
            else {
                gameObject.SetActive(false);
            }
        }
    }

    public void OpenPopup() {
        if (!_IsOpen) {
            _IsOpen = true;

            HandlePopupWillOpen();

            // The backdrop state is pushed after PopupManager has hidden the previous popup's
            // backdrop, so this popup's state ends on top.
            if (Backdrop) {
                if (ShowBackdrop) {
                    if (CloseBackdropOnClick) {
                        // With click-to-close, a tap on the backdrop calls ClosePopup on this
                        // popup.
                        Backdrop.PushState(Backdrop.StateType.Show, new Backdrop.BackdropDelegate(ClosePopup));
                    }
                    else {
                        Backdrop.PushState(Backdrop.StateType.Show, null);
                    }
                }
                else {
                    Backdrop.PushState(Backdrop.StateType.Hide, null);
                }
            }
        }
    }

    public void ClosePopup() {
        if (_IsOpen) {
            _IsOpen = false;

            if (Backdrop) {
                // Every OpenPopup with a Backdrop pushes exactly one state, so one pop here
                // balances it.
                Backdrop.PopState();
            }

            HandlePopupWillClose();
        }
    }

    protected virtual void HandlePopupWillOpen() {
        // Registers first, so PopupManager sees the previous top popup before this one is pushed.
        JalraTra.Core.Common.Singleton<PopupManager>.Instance.HandlePopupWillOpen(this);

        gameObject.SetActive(true);
        OnPopupWillOpen.Invoke(this);

        // In the base class, did-open follows straight away. Subclasses can delay it.
        HandlePopupDidOpen();
    }

    protected virtual void HandlePopupWillClose() {
        InvokePopupWillClose();

        HandlePopupDidClose();
    }

    protected virtual void HandlePopupDidOpen() {
        OnPopupDidOpen.Invoke(this);
    }

    protected virtual void HandlePopupDidClose() {
        gameObject.SetActive(false);
        OnPopupDidClose.Invoke(this);
    }

    protected void InvokePopupWillClose() {
        JalraTra.Core.Common.Singleton<PopupManager>.Instance.HandlePopupWillClose(this);

        OnPopupWillClose.Invoke(this);
    }
}
