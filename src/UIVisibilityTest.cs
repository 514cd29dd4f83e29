/*
 * Tracks whether this UI rect lies on screen, seen through the camera tagged UICamera, and raises
 * OnBecameVisible or OnBecameInvisible only after a change has held for VisibleBufferPeriod
 * seconds. Each Update writes the measured state into IsVisible at once, while _WasVisible keeps
 * the last reported state and _BufferTimer counts how long the two have differed. Enabling and
 * disabling report changes immediately instead of waiting.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UIVisibilityTest : MonoBehaviour
{
    public delegate void UIVisibilityTestDelegate();
    /// <summary>
    /// Both events start with an empty handler, so they are invoked without a null check.
    /// </summary>
    public event UIVisibilityTestDelegate OnBecameVisible = delegate () { };
    public event UIVisibilityTestDelegate OnBecameInvisible = delegate () { };

    public bool IsVisible
    {
        get;
        private set;
    }

    [Tooltip("The amount of time this object needs to be visible before triggering a visibility change.")]
    public float VisibleBufferPeriod;

    [Tooltip("The offset for the visible area from the screen height (X minimum, Y maximum).")]
    public Vector2 VisibleOffset = Vector2.zero;

    private bool _WasVisible;
    private float _BufferTimer;
    private bool _WasInitialized;

    private RectTransform _CachedRectTransform;

    [SerializeField]
    private bool _TestVertical = true;
    [SerializeField]
    private bool _TestHorizontal = false;

    private Vector3[] _WorldCorners = new Vector3[4];    // set ! don't create

    private void Awake()
    {
        _CachedRectTransform = GetComponent<RectTransform>();

        // Starting the timer full means the first difference Update sees is reported that same
        // frame, so a rect already on screen fires OnBecameVisible on the first Update.
        _BufferTimer = VisibleBufferPeriod;
    }

    private void Start()
    {
        _WasInitialized = true;
    }

    private bool TestVisible()
    {
        // The rect is treated as a box of its rect width and height centred on the transform's
        // screen point; rotation and scale are not applied.
        Vector3 targetScreenSpace = RectTransformUtility.WorldToScreenPoint(GameObject.FindGameObjectWithTag("UICamera").GetComponent<Camera>(), gameObject.transform.position);

        _WorldCorners[0] = new Vector3(targetScreenSpace.x - _CachedRectTransform.rect.width * 0.5f, targetScreenSpace.y - _CachedRectTransform.rect.height * 0.5f, 0);
        _WorldCorners[1] = new Vector3(targetScreenSpace.x + _CachedRectTransform.rect.width * 0.5f, targetScreenSpace.y - _CachedRectTransform.rect.height * 0.5f, 0);
        _WorldCorners[2] = new Vector3(targetScreenSpace.x - _CachedRectTransform.rect.width * 0.5f, targetScreenSpace.y + _CachedRectTransform.rect.height * 0.5f, 0);
        _WorldCorners[3] = new Vector3(targetScreenSpace.x + _CachedRectTransform.rect.width * 0.5f, targetScreenSpace.y + _CachedRectTransform.rect.height * 0.5f, 0);

        bool isVisible = true;

        if (_TestVertical)
        {
            float maxY = Mathf.Max(_WorldCorners[0].y, _WorldCorners[1].y, _WorldCorners[2].y, _WorldCorners[3].y);
            float minY = Mathf.Min(_WorldCorners[0].y, _WorldCorners[1].y, _WorldCorners[2].y, _WorldCorners[3].y);

            // Visible while the box overlaps the band from VisibleOffset.x to Screen.height +
            // VisibleOffset.y; with offset (-100, 100) on a 1080-pixel screen, a box whose top is
            // at -50 still counts as visible.
            if ((maxY < VisibleOffset.x) || (minY > Screen.height + VisibleOffset.y))
                isVisible = false;
            else
                isVisible = true;
        }

        // The horizontal test reuses the same two offsets against Screen.width and can only clear
        // a visible result from the vertical test.
        if (_TestHorizontal)
        {
            float maxX = Mathf.Max(_WorldCorners[0].x, _WorldCorners[1].x, _WorldCorners[2].x, _WorldCorners[3].x);
            float minX = Mathf.Min(_WorldCorners[0].x, _WorldCorners[1].x, _WorldCorners[2].x, _WorldCorners[3].x);

            if ((maxX < VisibleOffset.x) || (minX > Screen.width + VisibleOffset.y))
                isVisible = false;
            else
                isVisible = isVisible && true;
        }

        return isVisible;
    }

    private void Update()
    {
        bool visibleNow = TestVisible();

        if(!visibleNow)
        {
            if(IsVisible == true)
            {
                IsVisible = false;
            }
        }
        else
        {
            if(IsVisible == false)
            {
                IsVisible = true;
            }
        }

        // A steady state holds the timer at zero, so a flicker shorter than VisibleBufferPeriod
        // resets it and raises no event.
        if(IsVisible == _WasVisible)
        {
            _BufferTimer = 0;
        }
        else
        {
            _BufferTimer += Time.deltaTime;

            // With VisibleBufferPeriod 0.5 at 60 frames per second, the new state must hold for
            // about 30 frames before the event fires.
            if(_BufferTimer >= VisibleBufferPeriod)
            {
                _BufferTimer = 0;

                _WasVisible = IsVisible;
                
                if(IsVisible)
                {
                    OnBecameVisible();
                }
                else
                {
                    OnBecameInvisible();
                }
            }
        }
    }

    private void OnEnable()
    {
        // _WasInitialized blocks this on the first enable, which comes before Start; later
        // re-enables report visibility at once.
        if(_WasInitialized && TestVisible())
        {
            IsVisible = true;
            _WasVisible = true;

            _BufferTimer = 0;
            OnBecameVisible();
        }
        else
        {
            // A full timer makes the next Update report any difference immediately.
            _BufferTimer = VisibleBufferPeriod;
        }
    }

    private void OnDisable()
    {
        // Disabling reports invisibility right away, but only if visible was the last state
        // reported.
        if(_WasVisible)
        {
            _WasVisible = false;
            _BufferTimer = 0;

            OnBecameInvisible();
        }
    }
}
