using UnityEngine;
using DG.Tweening;
using UnityEngine.EventSystems;
using JalraTra.Core.Common;

// Sliding item in the Toast2 mini-game.
[RequireComponent(typeof(Rigidbody2D))]
public class FallingItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    // Index of this item. Selects the speed column to use.
    public int Index;

    // Set in the Inspector.
    public Toast2SceneController Controller;

    // Object's Rigidbody2D.
    private Rigidbody2D _Rigidbody;

    // Speed values, applied along the item's right axis.
    //  One row per difficulty, one column per item index.
    private static float[,] Speeds = {
        { 1.33f,    -1.6f,  0.0f,   0.0f    },
        { 1.33f,    -1.6f,  0.0f,   0.0f    },
        { 1.33f,    -1.6f,  1.77f,  0.0f    },
        { 1.33f,    -1.6f,  -2.0f,  0.0f    },
        { 1.33f,    -1.6f,  1.77f,  -1.33f  },
        { 1.33f,    -1.6f,  1.77f,  -2.0f   },
    };

    // Touched?
    private bool _Touched = false; // True if item has been touched

    // Dead?
    private bool _Dead = false; // True if item is dead

    // Variables for audio.
    private static int _SplashCounter = 0;
    /// <summary>
    /// Reset on each slide gesture's end so the slide sound plays once per drag, not every frame.
    /// </summary>
    private bool _SoundPlayed = false;

    // Called on script initialization.
    void Start()
    {
        // Init items.
        _Rigidbody = GetComponent<Rigidbody2D>();
        _Rigidbody.isKinematic = true;
        _Rigidbody.freezeRotation = true;
        // Shared across all items; each item's Start resets it, so the splash clip sequence
        // restarts per mini-game.
        _SplashCounter = 0;
    }

    // Called every frame.
    void Update()
    {
        // While kinematic, hold still if the game is over, in hold state or this item is stopped.
        if (_Rigidbody.isKinematic)
        {
            // Only a kinematic item is held; once it has gone dynamic, physics keeps moving it
            // even after game over.
            if (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || _Dead)
            {
                _Rigidbody.velocity = Vector2.zero;
                return;
            }
        }

        // Verify there is something below via Raycast2D
        RaycastHit2D hit = Physics2D.Raycast(transform.position, -transform.up, 1.0f);

        Debug.Log(transform.position);

        // Once dynamic, the item never returns to kinematic, so drag and touch handlers ignore it
        // from then on.
        if (hit.collider == null)
        {
            // Nothing below, turn into a dynamic Rigidbody2D
            _Rigidbody.isKinematic = false;
            _Rigidbody.freezeRotation = false;
        }
        else if (_Touched)
        {
            // If touched, zero out velocity
            _Rigidbody.velocity = Vector2.zero;
        }
        else
        {
            // If not touched, update velocity vector
            _Rigidbody.velocity = Speeds[Singleton<GameSequenceController>.Instance.Difficulty, Index] * transform.right;
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Destroy this object and fail on collision with the goal
        if (col.CompareTag("Goal"))
        {
            // Cycles through the splash clips; with three clips the fourth splash reuses the
            // first.
            Controller.Audio.PlayOneShot(Controller.SplashSFX[_SplashCounter % Controller.SplashSFX.Length]);
            _SplashCounter++;
            Destroy(gameObject);
            Controller.Fail();
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Drags are ignored once the item is falling, stopped or the game has ended.
        if (_Rigidbody.isKinematic && !(_Dead || Controller.GameOver))
            _Touched = true;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // First touch.
        if (_Rigidbody.isKinematic && !(_Dead || Controller.GameOver))
        {

            if (!_SoundPlayed)
            {
                Controller.Audio.PlayOneShot(Controller.SlideSFX);
                _SoundPlayed = true;
            }

            Vector3 delta = Controller.MainCamera.ScreenToWorldPoint(eventData.position) - transform.position;
            // Only the component of the drag along the item's right axis moves it, so items slide
            // along their own track.
            Vector3 proj = Vector3.Dot(delta, transform.right) * transform.right;

            Vector3 prevPos = transform.position;
            transform.position += proj;

            // Drag boundaries
            if (transform.position.x < -4.4f || transform.position.x > 4.4f)
            {
                // A step that would leave the range -4.4 to 4.4 in x is undone whole, not clamped.
                transform.position = prevPos;
            }
        }

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_Rigidbody.isKinematic && !_Dead)
        {
            _SoundPlayed = false;
            _Touched = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // A press alone marks the item touched, so holding it still stops its automatic sliding.
        if (_Rigidbody.isKinematic && !_Dead)
            _Touched = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_Rigidbody.isKinematic && !_Dead)
        {
            _SoundPlayed = false;
            _Touched = false;
        }
    }

    public void Stop()
    {
        _Dead = true;
    }
}
