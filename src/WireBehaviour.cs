/*
 * Handles the top end of one wire in a wire-connecting mini-game. Dragging from it draws a line to
 * the pointer; reaching its own Bottom connects the pair, while touching another bottom or another
 * top shows sparks and reports a failure 0.75 seconds later. The controller assigns Bottom and
 * Indexes and then calls UpdateActiveSpine to choose the animation for that span; Connect shows
 * that animation tinted in the wire color and counts the connection. Caught marks this end as
 * finished either way, and the controller's InvalidWire flag blocks further drags.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;

public class WireBehaviour : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public WireSceneController Controller;
    public SkeletonAnimation[] WireAnims;
    public GameObject Bottom;
    public GameObject CopperTop;
    public Transform LineAnchor;
    public LineRenderer Line;
    public WireLocation Location;
    /// <summary>
    /// Indexes[0] is this top's slot and Indexes[1] its bottom's slot, each 0 to 3, filled in by
    /// the controller during setup.
    /// </summary>
    public int[] Indexes = new int[2];
    public GameObject[] SelfSparks;

    public bool Caught { get; set; }

    SkeletonAnimation _Anim;
    bool _Grabbed;

    public enum WireLocation { Left, MidLeft, MidRight, Right }

    /// <summary>
    /// For an outer top (slot 0 or 3), the animation index is the slot distance, so top 3 with
    /// bottom 1 uses WireAnims[2]. For a middle top, straight down uses 0, one slot right uses 2,
    /// one slot left uses 3 and two slots away uses 1; for example top 1 with bottom 3 gives
    /// difference -2 and WireAnims[1]. Connect depends on this having run.
    /// </summary>
    public void UpdateActiveSpine()
    {
        int difference = Indexes[0] - Indexes[1];
        SkeletonAnimation setAnim = null;

        if (difference < 0)
        {
            if (Indexes[0] == 0 || Indexes[0] == 3)
            {
                setAnim = WireAnims[Mathf.Abs(difference)];
            }
            else if (difference == 0)
            {
                setAnim = WireAnims[0];
            }
            else if (difference == -1)
            {
                setAnim = WireAnims[2];
            }
            else if (difference == -2)
            {
                setAnim = WireAnims[1];
            }
        }
        else
        {
            if (Indexes[0] == 1 || Indexes[0] == 2)
            {
                if (difference == 0)
                {
                    setAnim = WireAnims[0];
                }
                else if (difference == 1)
                {
                    setAnim = WireAnims[3];
                }
                else if (difference == 2)
                {
                    setAnim = WireAnims[1];
                }
            }
            else
            {
                setAnim = WireAnims[difference];
            }
        }

        _Anim = setAnim;
    }
    public void Connect()
    {
        _Anim.gameObject.SetActive(true);
        CopperTop.SetActive(false);
        Bottom.transform.GetChild(0).gameObject.SetActive(false);
        // Disabling both colliders keeps either end from being dragged or hit again once the pair
        // is joined.
        this.GetComponent<Collider2D>().enabled = false;
        Bottom.GetComponent<Collider2D>().enabled = false;
        // The skeleton takes the color the controller gave this sprite, so the shown span matches
        // the wire's color.
        Color c = this.GetComponent<SpriteRenderer>().color;
        _Anim.skeleton.R = c.r;
        _Anim.skeleton.G = c.g;
        _Anim.skeleton.B = c.b;
        Controller.Connect();
        // Marks the bottom caught so its own drag handlers return early.
        Bottom.GetComponent<WireBottomBehaviour>().Caught = true;
        Bottom.SetActive(false);
        this.GetComponent<SpriteRenderer>().enabled = false;
        // Stops the drag loop sound that OnBeginDrag started.
        Controller.GetComponent<AudioSource>().Stop();
        Controller.Audio.PlayOneShot(Controller.ConnectSFX);
    }

    void Start()
    {
        Line = GetComponent<LineRenderer>();
        Line.SetPosition(0, LineAnchor.position);
        Line.enabled = false;
    }

    void Update()
    {
        if (Controller.Paused || Controller.GameOver)
        {
            return;
        }
        // Refreshes the line start every frame so it follows the anchor.
        Line.SetPosition(0, LineAnchor.position);
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // All three drag handlers share this guard, so a finished wire or an invalid connection
        // anywhere stops all input to this end.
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
            // Fixes the line end at z 1 instead of the depth ScreenToWorldPoint returns.
            pos.z = 1f;
            Line.SetPosition(1, pos);
        }

        // The paired bottom is tested before the general physics query, so reaching the correct
        // bottom always connects even where colliders overlap.
        if (Bottom.GetComponent<Collider2D>().OverlapPoint(Controller.MainCamera.ScreenToWorldPoint(eventData.position)))
        {
            _Grabbed = false;
            this.Caught = true;
            Line.enabled = false;
            Connect();
            return;
        }

        var hit2D = Physics2D.OverlapPoint(Controller.MainCamera.ScreenToWorldPoint(eventData.position));

        if (hit2D != null)
        {
            var bottomBehaviour = hit2D.GetComponent<WireBottomBehaviour>();
            // A different, unfinished bottom lights the spark at that bottom for this wire's
            // Location. InvalidWire is not set on this path, unlike the top-to-top case.
            if (bottomBehaviour != null && bottomBehaviour != this.Bottom && !bottomBehaviour.Caught)
            {
                _Grabbed = false;
                Line.enabled = false;
                Caught = true;
                bottomBehaviour.Sparks[(int)Location].SetActive(true);
                0.75f.Wait(() =>
                    {
                        Controller.Fail();
                    });
            }
            else
            {
                // The top-to-top case is checked only when the hit collider is not a bottom.
                if (bottomBehaviour == null)
                {
                    WireBehaviour topBehaviour = hit2D.GetComponent<WireBehaviour>();

                    if (topBehaviour != null && topBehaviour != this && !topBehaviour.Caught)
                    {
                        _Grabbed = false;
                        Line.enabled = false;
                        Caught = true;
                        Controller.InvalidWire = true;
                        SelfSparks[(int)topBehaviour.Location].SetActive(true);
                        0.75f.Wait(() =>
                        {
                            // If another wrong connection has already ended the game, Fail is not
                            // reported a second time.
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
