/*
 * Drives one wasp in a swatting mini-game. The wasp flies forward along its own rotation while
 * turning at a fixed rate, a dragging touch over it freezes it for a few frames, and once swatted
 * it falls under gravity. Pressing on it kills it and every other wasp within 0.25 units of the
 * press point. The scene controller supplies pause and game-over state, audio and camera, and
 * reads State and IsDead to decide when the round ends.
 */
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using DG.Tweening;

public class WaspBehaviour : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler
{
    public const int STATE_FLYING = 0;
    public const int STATE_DEAD = 1;
    public const int STATE_STANDING = 2;

    public SkeletonAnimation Animation;
    public SkeletonAnimation SwatEffect;
    public WaspSceneController Controller;

    private float _Heading;
    private float _Turn;
    private int _State;
    private float _DeathAccel;
    private int _StandCount;
    private float _InitialHeading;
    private Vector2 _Position = Vector2.zero;

    public int State
    {
        get
        {
            return _State;
        }
    }

    /// <summary>
    /// Being swatted is not enough: the wasp must also have fallen below y -4.24, so the controller
    /// waits for the fall before winning.
    /// </summary>
    public bool IsDead
    {
        get
        {
            return _State == STATE_DEAD && transform.position.y < -4.24f;
        }
    }

    public void Kill()
    {
        // Repeat kills do nothing, so a wasp caught by several overlapping presses plays its sound
        // and shake only once.
        if (_State != STATE_DEAD)
        {
            _State = STATE_DEAD;
            this.GetComponent<Collider2D>().enabled = false;
            SwatEffect.gameObject.SetActive(true);
            Animation.AnimationName = "wasp_dead";
            Controller.AudioOneShot.PlayOneShot(Controller.SlapFace);
            // Killing existing camera tweens first stops shakes from stacking; the completion
            // callback then restores the camera to (0, 0, -10).
            DOTween.Kill(Controller.MainCamera);
            Controller.MainCamera.DOShakePosition(0.2f, 0.55f, 25, 0).OnComplete(delegate ()
                {
                    Controller.MainCamera.transform.position = new Vector3(0.0f, 0.0f, -10.0f);
                });
        }
    }

    void Start()
    {
        _Turn = 0f;
        // Re-rolls until the magnitude is at least 0.25, so every wasp turns at least 0.0875
        // degrees per frame (0.25 × 0.35).
        while (Mathf.Abs(_Turn) < 0.25f)
        {
            _Turn = Random.Range(-1f, 1.0f);
        }

        // A random angle in radians is converted to degrees, giving a start heading of 0 to 360.
        _InitialHeading = (180 / Mathf.PI) * Random.Range(0f, Mathf.PI * 2f);

        transform.rotation = Quaternion.Euler(0, 0, _InitialHeading);
        // _Position is the working position, and Update writes it back every frame, so position
        // changes made elsewhere are overwritten.
        _Position = transform.position;
    }

    void Update()
    {
        if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        if (_State == STATE_FLYING)
        {
            _Heading += (_Turn * 0.35f);
            // Adding 90 makes rotation 0 point along +y; at 90 degrees, cos(180) = -1 and the wasp
            // moves left at 1 unit per second.
            _Position.x += Mathf.Cos(((transform.rotation.eulerAngles.z + 90f) * Mathf.PI) / 180f) * Time.deltaTime * 1.0f;
            _Position.y += Mathf.Sin(((transform.rotation.eulerAngles.z + 90f) * Mathf.PI) / 180f) * Time.deltaTime * 1.0f;

            // The edge push is 0.75 units per second, less than the flight speed of 1, so a wasp
            // heading straight out still drifts out at 0.25 per second until its turn brings it
            // back.
            if (_Position.x >= WaspSceneController.WorldBounds.max.x)
            {
                _Position.x -= 0.75f * Time.deltaTime;
            }
            else if (_Position.x <= WaspSceneController.WorldBounds.min.x)
            {
                _Position.x += 0.75f * Time.deltaTime;
            }

            if (_Position.y >= WaspSceneController.WorldBounds.max.y)
            {
                _Position.y -= 0.75f * Time.deltaTime;
            }
            else if (_Position.y <= WaspSceneController.WorldBounds.min.y)
            {
                _Position.y += 0.75f * Time.deltaTime;
            }

            // The turn is applied per frame, not scaled by deltaTime, so the turning speed depends
            // on frame rate.
            transform.Rotate(0f, 0f, (_Turn * 0.35f));
        }
        else if (_State == STATE_STANDING)
        {
            // _StandCount counts frames, not seconds.
            if (--_StandCount <= 0)
            {
                _State = STATE_FLYING;
                Animation.timeScale = 1.0f;
            }
        }
        else if (_State == STATE_DEAD)
        {
            // Applies a downward acceleration of 20 units/s² starting from rest; after half a
            // second the fall speed is 10 units/s.
            _DeathAccel -= 20f * Time.deltaTime;
            _Position.y += _DeathAccel * Time.deltaTime;

        }

        transform.position = _Position;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        Kill();

        // Finds every collider within 0.25 world units of the press point, so one press can swat a
        // cluster of wasps.
        var hits = Physics2D.OverlapCircleAll(eventData.pointerPressRaycast.worldPosition, 0.25f);

        for (int i = 0; i < hits.Length; ++i)
        {
            var wasp = hits[i].GetComponent<WaspBehaviour>();

            if (wasp != null && wasp != this)
            {
                wasp.Kill();
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Controller.GameOver)
        {
            return;
        }

        bool anyDrag = false;

        // Only touch input is checked, so hovering a mouse over a wasp never makes it stand.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            if (Input.GetTouch(i).phase == TouchPhase.Moved)
            {
                anyDrag = true;
                break;
            }
        }

        if (_State == STATE_FLYING && anyDrag)
        {
            _State = STATE_STANDING;
            // The integer overload excludes the upper bound, so the wasp stands for 25 to 64
            // frames.
            _StandCount = UnityEngine.Random.Range(25, 65);
            Animation.timeScale = 0;
        }
    }
}
