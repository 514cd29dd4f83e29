/*
 * Implements a clickable letter tile. A click asks the controller whether this tile's Index is the
 * next letter. If it is, the tile plays a snap sound, pops the letter, disables its collider and
 * slides onto the matching block, then reparents to the canvas and checks for a win. A wrong click
 * shows IncorrectSprite and restores the normal sprite after 0.667 through Wait.
 */
using JalraTra.Core.Common;
using System;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BoomgatesLetterButton : MonoBehaviour
{
    public TextMeshProUGUI TextElement;
    public BoomgatesSceneController Controller;
    public int Index;
    public Sprite IncorrectSprite;

    private Sprite _NormalSprite;

    public string Text
    {
        set
        {
            TextElement.text = value;
        }
    }

    private void Start()
    {
        // The starting sprite is cached so a wrong click can be undone.
        _NormalSprite = GetComponent<Image>().sprite;
    }

    private void OnMouseDown()
    {
        if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible) return;
        if (Controller.IsNextLetter(Index))
        {
            Controller.OtherAudio.PlayOneShot(Controller.LetterSnapSFX);
            Controller.PopLetter();
            // Disabling the collider stops a placed tile from taking another click during or after
            // the slide.
            GetComponent<Collider2D>().enabled = false;
            transform.DOMove(Controller.GetBlockFromIndex(Index).position, 0.1667f).OnComplete(() =>
            {
                // Reparenting and the win check wait until the 0.1667 s move has finished.
                transform.SetParent(Controller.Canvas);
                Controller.CheckWin();
            });
        }
        else
        {
            Controller.OtherAudio.PlayOneShot(Controller.IncorrectSFX);
            GetComponent<Image>().sprite = IncorrectSprite;
            0.667f.Wait(() =>
            {
                GetComponent<Image>().sprite = _NormalSprite;
            });
        }
    }
}
