/*
 * Keeps a stack of open popups so that only the top one shows its backdrop. When a popup opens,
 * the previous top's backdrop gets a Hide state pushed. When a popup closes, the next popup down
 * has that state popped. Popup calls the two Handle methods from its open and close paths.
 */
using System.Collections.Generic;
using JalraTra.Core.Common;
using UnityEngine;

public class PopupManager : Singleton<PopupManager> {

    private Stack<Popup> _OpenPopups = new Stack<Popup>();

    public void ClearPopups() {
        _OpenPopups.Clear();
    }
    
    public void HandlePopupWillOpen(Popup popup) {
        if(_OpenPopups.Count > 0) {
            var currentPopup = _OpenPopups.Peek();
            if(currentPopup.Backdrop && currentPopup.ShowBackdrop) {
                currentPopup.Backdrop.PushState(Backdrop.StateType.Hide, null);
            }
        }
        
        _OpenPopups.Push(popup);
    }

    public void HandlePopupWillClose(Popup popup) {
        // Removes the top entry without checking the argument, so popups are expected to close in
        // the reverse order of opening.
        _OpenPopups.Pop();
        if(_OpenPopups.Count > 0) {
            var currentPopup = _OpenPopups.Peek();
            if(currentPopup.Backdrop && currentPopup.ShowBackdrop) {
                currentPopup.Backdrop.PopState();
            }
        }
    }

    public void CloseAllPopups() {
        var popups = new List<Popup>();
        // The stack is copied first because each ClosePopup pops it through HandlePopupWillClose.
        // The copy runs from top to bottom, matching the order of those pops.
        popups.AddRange(_OpenPopups);

        for(var i = 0; i < popups.Count; i++) {
            popups[i].ClosePopup();
        }
    }
}
