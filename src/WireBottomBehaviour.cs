/*
 * Handles the bottom end of a wire, mirroring the top-end handler. A drag from here draws a line;
 * reaching the paired Top calls Top.Connect, and touching another top or bottom shows sparks and
 * reports a failure after 0.75 seconds. The controller sets Top, the sprite color and
 * HighlightColor during setup, and Caught and InvalidWire gate every drag handler.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using JalraTra.Core.Common;

public class WireBottomBehaviour : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public WireSceneController Controller;
    public WireBehaviour Top;
    public LineRenderer Line;
    public Transform LineAnchor;
    public SpriteRenderer TopHighlight;
    /// <summary>
    /// Sparks is indexed by a top's Location, both when this end touches a wrong top and when a
    /// wrong top touches this bottom. SelfSparks is indexed by another bottom's Location.
    /// </summary>
    public GameObject[] Sparks;
    public GameObject[] SelfSparks;
    public WireBehaviour.WireLocation Location;

    public bool Caught { get; set; }

    /// <summary>
    /// Write-only; it tints the highlight sprite with the pair's lighter color.
    /// </summary>
    public Color HighlightColor
    {
        set
        {
            TopHighlight.color = value;
        }
    }

    bool _Grabbed;

    void Start()
    {
        Line = GetComponent<LineRenderer>();
        Line.SetPosition(0, LineAnchor.position);
        Line.enabled = false;
    }

    void Update()
    {
        // Unlike the top end, this also pauses while the score screen is showing.
        if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }
        Line.SetPosition(0, LineAnchor.position);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (this.Caught || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.InvalidWire)
        {
            return;
        }
        _Grabbed = true;
        Line.enabled = true;
        Controller.GetComponent<AudioSource>().Play();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (this.Caught || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.InvalidWire)
        {
            return;
        }
        _Grabbed = false;
        Line.enabled = false;
        Controller.GetComponent<AudioSource>().Stop();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (this.Caught || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.InvalidWire)
        {
            return;
        }
        if (_Grabbed && !this.Caught)
        {
            var pos = Controller.MainCamera.ScreenToWorldPoint(eventData.position);
            pos.z = 1f;
            Line.SetPosition(1, pos);
        }

        // Connecting from this end goes through Top.Connect, which also marks this bottom caught
        // and hides it.
        if (Top.GetComponent<Collider2D>().OverlapPoint(Controller.MainCamera.ScreenToWorldPoint(eventData.position)))
        {
            _Grabbed = false;
            this.Caught = true;
            Line.enabled = false;
            Top.Connect();
            return;
        }

        var hit2D = Physics2D.OverlapPoint(Controller.MainCamera.ScreenToWorldPoint(eventData.position));

        if (hit2D != null)
        {
            var topBehaviour = hit2D.GetComponent<WireBehaviour>();

            // A wrong top sets InvalidWire, which freezes drags on every wire until the failure.
            if (topBehaviour != null && topBehaviour != this.Top && !topBehaviour.Caught)
            {
                _Grabbed = false;
                Line.enabled = false;
                Caught = true;
                Controller.InvalidWire = true;
                Sparks[(int)topBehaviour.Location].SetActive(true);
                0.75f.Wait(() =>
                    {
                        Controller.Fail();
                    });
            }
            else
            {
                // The bottom-to-bottom case is checked only when the hit collider is not a top.
                if (topBehaviour == null)
                {
                    WireBottomBehaviour bottomBehaviour = hit2D.GetComponent<WireBottomBehaviour>();

                    if (bottomBehaviour != null && bottomBehaviour != this && !bottomBehaviour.Caught)
                    {
                        _Grabbed = false;
                        Line.enabled = false;
                        Caught = true;
                        SelfSparks[(int)bottomBehaviour.Location].SetActive(true);
                        0.75f.Wait(() =>
                            {
                                // Skips reporting if an earlier failure has already ended the
                                // game.
                                if (!Controller.GameOver)
                                {
                                    Controller.Fail();
                                }
                            });
                    }
                }
            }
        }
    }
}
