/*
 * Drives one draggable chocolate. Initialize sets its category, sprites and home position, pointer
 * down selects it, and while it is selected Update pulls it toward the pointer within the camera
 * view. When it overlaps a holder closely enough, OnTriggerStay2D asks the controller to judge the
 * match. A mismatch after release starts a reset that glides the chocolate home and makes it
 * selectable again on arrival. A chocolate destroys itself once the controller reports game over.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

public class MishapValentinesChocolate : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [HideInInspector]
    public MishapValentinesController Controller;

    /// <summary>
    /// Home position set by Initialize; the reset glide moves back toward it.
    /// </summary>
    private Vector3 _StartPosition = Vector3.zero;

    private SpriteRenderer _Sprite;
    private SpriteRenderer _Mask;

    private bool _IsSelectable;
    private bool _IsSelected;
    private bool _IsResetting;

    private MishapValentinesTypes.ChocolateCategory _Category;

    // Start is called before the first frame update
    void Start()
    {
        Controller = FindObjectOfType<MishapValentinesController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Controller.GameOver)
        {
            Destroy(gameObject);
            return;
        }

        if (_IsSelected)
        {
            var chocolatePos = gameObject.transform.position;
            var mousePos = Controller.SceneCamera.ScreenToWorldPoint(Input.mousePosition);
            // On the chocolate's plane, so the camera's depth is not counted in the distance.
            mousePos.z = chocolatePos.z;

            // Each frame the chocolate covers ChocolateDrag of the gap; with 0.25, a chocolate at
            // (0,0) and a pointer at (4,0) moves the chocolate to (1,0).
            var newChocoPos = Vector3.Lerp(chocolatePos, mousePos, Controller.ChocolateDrag);
            var distance = Vector3.Distance(chocolatePos, mousePos);
            // Within ChocolateDragRadius of the pointer the chocolate stays put; otherwise the
            // move is clamped to the viewport's world bounds, and the rebuilt Vector3 sets z to 0.
            if (distance >= Controller.ChocolateDragRadius)
            {
                var lowerLeft = Controller.SceneCamera.ViewportToWorldPoint(Vector3.zero);
                var upperRight = Controller.SceneCamera.ViewportToWorldPoint(Vector3.one);
                var xPos = Mathf.Clamp(newChocoPos.x, lowerLeft.x, upperRight.x);
                var yPos = Mathf.Clamp(newChocoPos.y, lowerLeft.y, upperRight.y);
                gameObject.transform.position = new Vector3(xPos, yPos);
            }
        }

        if (IsResetting)
        {
            var diff = _StartPosition - transform.position;
            var dist = Vector3.Magnitude(diff);
            // Arrival inside ChocolateSnapRadius ends the reset and re-enables selection.
            if (dist <= Controller.ChocolateSnapRadius)
            {
                _IsResetting = false;
                _IsSelectable = true;
            }
            else
            {
                diff.Normalize();
                var newPosition = Vector3.Lerp(transform.position, _StartPosition, Controller.ChocolateSnapBack);
                // ClampFromRadius snaps to home once inside the radius: with SnapBack 0.2 and
                // radius 1, starting from (1.2,0) the lerp gives (0.96,0), which snaps to (0,0),
                // and the reset ends on the next frame.
                transform.position = Controller.ClampFromRadius(newPosition, _StartPosition, Controller.ChocolateSnapRadius);
            }
        }
    }

    #region Properties

    public MishapValentinesTypes.ChocolateCategory Category => _Category;

    public bool IsSelectable
    {
        get => _IsSelectable;
        set => _IsSelectable = value;
    }

    public bool IsResetting => _IsResetting;

    public bool IsSelected => _IsSelected;

    public Sprite ChocolateSprite => _Sprite.sprite;
    public Sprite ChocolateMask => _Mask.sprite;
    
    #endregion


    public void Initialize(MishapValentinesTypes.ChocolateCategory category, Sprite sprite, Sprite mask, Vector3 startPos)
    {
        _Category       = category;
        // Looks up the child objects named Sprite and Mask; ChocolateSprite and ChocolateMask read
        // these renderers, so Initialize must run before either is used.
        _Sprite         = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        _Mask           = transform.Find("Mask").GetComponent<SpriteRenderer>();

        _Sprite.sprite  = sprite;
        _Mask.sprite    = mask;

        _StartPosition  = startPos;
        transform.position = startPos;

        _IsSelectable   = true;
    }

    /// <summary>
    /// Clearing the selection stops dragging, and Update then glides the chocolate home;
    /// selectability stays off until it arrives because CheckChocolate returned false.
    /// </summary>
    public void ResetChocolate()
    {
        _IsResetting    = true;
        _IsSelected     = false;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!_IsSelectable || _IsSelected || Controller.Paused || Controller.GameOver)
        {
            return;
        }

        _IsSelected = true;
        Controller.Audio.PlayOneShot(Controller.ChocolateTouchSFX);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!_IsSelected || Controller.Paused || Controller.GameOver)
        {
            return;
        }
        _IsSelected = false;
    }

    /// <summary>
    /// Runs every physics step while overlapping; the test passes only when the chocolate
    /// collider's centre lies inside the other collider and within ChocolateSnapRadius of that
    /// collider's centre.
    /// </summary>
    public void OnTriggerStay2D(Collider2D collision)
    {
        var chocolate = gameObject.GetComponent<MishapValentinesChocolate>();
        var holder = collision.GetComponent<MishapValentinesHolder>();

        var chocolateCol                = GetComponent<Collider2D>();
        var chocolateHoldingCenter      = chocolate.transform.position + new Vector3(chocolateCol.offset.x, chocolateCol.offset.y);
        var holderCenter                = collision.transform.position + new Vector3(collision.offset.x, collision.offset.y);
        var overlapCheckPassed          = collision.OverlapPoint(chocolateHoldingCenter)     &&
                                          Vector3.Distance(holderCenter, chocolateHoldingCenter) <= Controller.ChocolateSnapRadius;
        if (overlapCheckPassed)
        {
            // CheckChocolate's result becomes the chocolate's selectability: false after a match
            // or a released mismatch, true while a wrong match is still being held.
            _IsSelectable = Controller.CheckChocolate(chocolate, holder);
        }
    }
}
