/*
 * Keeps a stack of show/hide states for a full-screen backdrop; the top entry decides whether the
 * GameObject is active and what a click on it does. Calls to PushState and PopState must be
 * paired: each push sets visibility at once, and each pop restores the visibility of the entry
 * beneath it. HandleBackdropClick forwards a click to the top entry's callback and does nothing
 * when that callback is null.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class Backdrop : MonoBehaviour
{
    public delegate void BackdropDelegate();

    public enum StateType
    {
        Show,
        Hide,
    }

    public class State
    {
        public State(StateType stateType, BackdropDelegate onClick)
        {
            this.StateType = stateType;
            this.OnClick = onClick;
        }

        public StateType StateType { get; private set; }
        public BackdropDelegate OnClick { get; private set; }
    }

    /// <summary>
    /// Because of this seed entry, popping every pushed state leaves the backdrop inactive.
    /// </summary>
    private Stack<State> _States = new Stack<State>(new State[] { new State(StateType.Hide, null) }); //Have Hide state on bottom of stack by default

    public void PushState(StateType stateType, BackdropDelegate onClick = null)
    {
        _States.Push(new State(stateType, onClick));
        RefreshState(stateType);
    }

    public void PopState()
    {
        _States.Pop();

        // Popping the seed entry empties the stack, and visibility then stays as it was.
        if (_States.Count > 0)
        {
            RefreshState(_States.Peek().StateType);
        }
    }

    public void HandleBackdropClick()
    {
        if (_States.Count > 0)
        {
            State state = _States.Peek();
            if (state.OnClick != null)
            {
                state.OnClick();
            }
        }
    }

    private void RefreshState(StateType stateType)
    {
        switch (stateType)
        {
            case StateType.Show:
                {
                    gameObject.SetActive(true);
                    break;
                }
            case StateType.Hide:
                {
                    gameObject.SetActive(false);
                    break;
                }
        }
    }
}
