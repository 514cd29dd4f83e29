using UnityEngine;
using UnityEngine.EventSystems;
using JalraTra.Core.Common;

// Used in the 'toast' minigame. Controls the fork's movement.
public class ForkBehaviour : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    // Upwards acceleration.
    private float _AccY;

    // Current rotation.
    private float _Rotation;

    // Wobble force - a second rotation vector.
    private float _Wobble;

    // 'Friction' multiplier.
    private float _Friction = 0.9f;

    // Finger/fork has been touched.
    private bool _Touched;

    // Parent scene controller.
    public ToastSceneController Controller;

    // Starting vertical position. Fork cannot go below this.
    private float _StartY;

    // Last drag point.
    private Vector3 _LastDragPoint = Vector3.zero;

    // Single-play for audio.
    private bool _PlayedAudio = false;

    // Where the touch/click originally began.
    private Vector2 _OrigTouchPos;

    void Start()
    {
        // The resting height at start is the floor for the fork; falling below it snaps back here.
        _StartY = transform.position.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
            return;

        if (_Touched)
        {
            // Friction is applied here and again below, so a held fork decays by 0.81 per frame.
            _AccY *= _Friction;
        }
        else
        {
            // If not touched, just fall
            if (transform.position.y > _StartY)
            {
                // Gravity only acts above the start height, so a resting fork does not build
                // downward speed.
                _AccY -= 5.0f * Time.deltaTime;
            }

            // An untouched fork can never move upward.
            if (_AccY > 0.0f)
                _AccY = 0.0f;
        }

        // Update rotation and wobble angles
        _Rotation += _Wobble * Time.deltaTime;

        // Spring back toward zero angle with damping, giving a decaying sway.
        _Wobble -= _Rotation * 0.25f;
        _Wobble *= _Friction;

        // Rotate this object
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, _Rotation * 0.5f);

        // Update Y acceleration
        _AccY *= _Friction;

        transform.Translate(0.0f, _AccY * Time.deltaTime, 0.0f);

        // Clamp to starting position
        if (transform.position.y <= _StartY)
        {
            transform.position = new Vector3(transform.position.x, _StartY, transform.position.z);
            _AccY = 0.0f; // Zero out accelerations
            _Wobble = 0.0f;
            _Rotation = 0.0f;
        }

        // Reaching y 6.25 wins; the check runs every frame, so Win may be called repeatedly.
        if (transform.position.y >= 6.25f)
        {
            // Solved!
            Controller.Win();
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        // Any trigger contact counts as touching the toaster sides and fails the game.
        Controller.Fail();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.GameOver) return;
            if (_Touched)
                return;

        // The press position identifies this gesture so drags from other touches are ignored.
        _OrigTouchPos = eventData.pressPosition;
        _Touched = true;
        _PlayedAudio = false;
        // Seeds the drag delta so the first OnDrag measures from where the gesture began.
        _LastDragPoint = Controller.MainCamera.ScreenToWorldPoint(eventData.position);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A release while paused still lets go of the fork.
        if (Singleton<ScoreScreenController>.Instance.IsVisible || Controller.GameOver) return;
        if (!_Touched)
            return;

        // Make sure the event comes from the first touch
        if (eventData.pressPosition != _OrigTouchPos) return;

        // Releasing hands the fork back to gravity in Update.
        _Touched = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.GameOver) return;

		// Make sure the event comes from the first touch
		if (eventData.pressPosition != _OrigTouchPos) return;

        Vector3 d = Controller.MainCamera.ScreenToWorldPoint(eventData.position) - _LastDragPoint;

        // With the factors below, 1 world unit of finger movement upward sets _AccY to 8 * 4.5 *
        // 1.75 = 63.
        d *= 8.0f; // Scale it; this increases velocity.

        // Start audio on every new swipe.
        if (d.y * 4.5f * 1.75f > _AccY && _AccY < 1.0f)
        {
            AudioSource aud = Controller.GetComponent<AudioSource>();
            if (!aud.isPlaying && !_PlayedAudio)
            {
                aud.Play ();
                _PlayedAudio = true;
            }
        }

        // Directly set up and down to velocity
        _AccY = d.y * 4.5f * 1.75f;

        // Translate left and right directly
        transform.Translate(d.x * Time.deltaTime * 1.0f, 0.0f, 0.0f);

        // Add left-right velocity to the wobble angle
        _Wobble += d.x * d.magnitude * 8.0f;

        // The next delta is measured from here, so speed depends on movement since the last event.
        _LastDragPoint = Controller.MainCamera.ScreenToWorldPoint(eventData.position);
    }
}
