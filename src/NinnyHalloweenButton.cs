/*
 * Makes one potion button fall over when it is tapped while upright and taps remain: a sideways
 * physics force knocks it down, and it reports to the controller once it drops below a fixed
 * height. On landing, a match with the next symbol advances the sequence and plays a potion sound,
 * and a mismatch fails the game. State keeps each button from being counted twice.
 */
using JalraTra.Core.Common;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class NinnyHalloweenButton : MonoBehaviour, IPointerClickHandler
{
    public int FallDirection = 1, Index = -1;

    public NinnyHalloweenController Controller;

    private State _State;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (Controller.Paused || Controller.GameOver || Singleton<GameSequenceController>.Instance.FasterShowing || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        // Taps are counted when made, not when the button lands. The last allowed tap stops the
        // timer, so time cannot run out while buttons are still falling.
        if (Controller.ClickCount >= Controller.SequenceLength)
            return;

        if (_State == State.Up)
        {
            _State = State.Transitioning;

            Controller.ClickCount++;

            if(Controller.ClickCount >= Controller.SequenceLength)
            {
                Singleton<TimerBarController>.Instance.Stop();
            }

            // Turning physics on lets gravity act. The force of 20 * FallDirection is applied at
            // world point (0, 0.75), away from the centre, so it also tips the button.
            GetComponent<Rigidbody2D>().isKinematic = false;
            GetComponent<Rigidbody2D>().AddForceAtPosition(new Vector2(20.0f * FallDirection, 0), new Vector2(0, 0.75f), ForceMode2D.Force);

            Controller.Audio.PlayOneShot(Controller.ButtonPress);
        }
    }

    private void OnFallComplete()
    {
        if(Controller.IsCorrectButton(Index))
        {
            Controller.AdvanceSequence();
            Controller.Audio.PlayOneShot(Controller.PotionSFX[UnityEngine.Random.Range(0, Controller.PotionSFX.Length)]);
        }
        else
        {
            Controller.Fail();
        }
    }

    private void Update()
    {
        if (Controller.Paused || Controller.GameOver || Singleton<GameSequenceController>.Instance.FasterShowing || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        if (_State == State.Transitioning)
        {
            // The button counts as landed once it drops below y = -2.6.
            if (transform.position.y < -2.6f)
            {
                _State = State.Down;
                OnFallComplete();
            }
        }
    }

    private enum State
    {
        Up,
        Transitioning,
        Down
    }
}
