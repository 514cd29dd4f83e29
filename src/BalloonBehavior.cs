/*
 * Drives one balloon in a drag-to-catch minigame owned by BalloonSceneController. A free balloon
 * drifts by Drift each frame, rolls toward its horizontal drift and is held under the scene's
 * right and top bounds. Dragging it shows a string from LineAnchor to the pointer and slowly pulls
 * the balloon left and up. When the pointer enters the controller's hand collider, the balloon
 * becomes Caught: its string is pinned to the hand anchor, the controller is told, and from then
 * on the balloon floats left on its own. The string sound plays on the controller's shared audio
 * sources, so ending a drag stops it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using JalraTra.Core.Common;

public class BalloonBehavior : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    public BalloonSceneController Controller;

    public Transform LineAnchor;

    /// <summary>
    /// Nothing here sets it back to false. Once true, it blocks dragging and switches Update to the
    /// caught motion.
    /// </summary>
    public bool Caught { get; set; }

    private LineRenderer _Line;

    private bool _Grabbed = false;

    public Vector2 Drift { get; set; }

    /// <summary>
    /// Write-only grey tint: 0 gives black and 1 leaves the sprite white, e.g. 0.5 sets all three
    /// channels to mid grey.
    /// </summary>
    public float Brightness
    {
        set
        {
            GetComponent<SpriteRenderer>().color = new Color(value, value, value);
        }
    }

    private void Start()
	{
        _Line = GetComponent<LineRenderer>();
        // The string's start is placed 0.125 further in z than the balloon. The line stays hidden
        // until a drag begins.
        _Line.SetPosition(0, new Vector3(LineAnchor.position.x, LineAnchor.position.y, transform.position.z + 0.125f));
		_Line.enabled = false;
	}

    private void Update()
	{
		if (Controller.Paused || Controller.GameOver || 
		    Singleton<ScoreScreenController>.Instance.IsVisible)
		{
            // Releases any drag while the round is halted. OnEndDrag does not read its event data,
            // and it keeps a caught balloon's string as it is.
            OnEndDrag(null);
			return;
		}

        if (!_Grabbed && !Caught)
        {
            var position = transform.position;

            // Drift is in world units per second. Only the right and top bounds are clamped, so a
            // balloon can leave through the left or the bottom.
            position += new Vector3(Drift.x, Drift.y, 0) * Time.deltaTime;

            var cRoll = transform.localRotation.eulerAngles.z;

            if (position.x >= BalloonSceneController.WorldBounds.max.x)
            {
                position.x = BalloonSceneController.WorldBounds.max.x;
            }

            if (position.y > BalloonSceneController.WorldBounds.max.y)
            {
                position.y = BalloonSceneController.WorldBounds.max.y;
            }

            transform.position = position;

            // Eases the roll toward 60 degrees per unit of horizontal drift, e.g. a Drift.x of 0.5
            // aims at 30 degrees. Each frame it covers a deltaTime fraction of the gap.
            transform.localRotation = Quaternion.Euler(0f, 0f, Mathf.Lerp(cRoll, Drift.x * 60, Time.deltaTime));

            // Flips the balloon horizontally while it drifts freely.
            transform.localScale = new Vector3(-1, 1, 1);
        }
        else if(Caught)
        {
            var position = transform.position;

            var cRoll = transform.localRotation.eulerAngles.z;

            // A caught balloon is carried left at 0.55 and up at 0.125 units per second, clamped
            // at the left and top bounds, while its roll decays toward zero.
            position.x -= .55f * Time.deltaTime;
            position.y += .125f * Time.deltaTime;

            if (position.x < BalloonSceneController.WorldBounds.min.x)
            {
                position.x = BalloonSceneController.WorldBounds.min.x;
            }

            if (position.y > BalloonSceneController.WorldBounds.max.y)
            {
                position.y = BalloonSceneController.WorldBounds.max.y;
            }

            cRoll = Mathf.Lerp(cRoll, cRoll * .9f, Time.deltaTime);

            transform.position = position;

            transform.localRotation = Quaternion.Euler(0f, 0f, cRoll);
        }

        // Keeps the string's start on the anchor in every state, including after the catch.
        _Line.SetPosition(0, LineAnchor.position);
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (Caught || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        _Grabbed = true;
        _Line.enabled = true;

        // Plays the first connect clip once, then loops the string sound at half volume until the
        // drag ends or the balloon is caught.
        Controller.AudioOneShot.PlayOneShot(Controller.ConnectString[0]);
        Controller.Audio.clip = Controller.StringLoop;
        Controller.Audio.loop = true;
        Controller.Audio.volume = 0.5f;
        Controller.Audio.Play();
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        // A caught balloon keeps its line visible and its state unchanged.
        if (Caught) { return; }
        _Grabbed = false;
        _Line.enabled = false;
        Controller.Audio.Stop();
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (Caught || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

        if (_Grabbed && !Caught)
        {
            // The pointer position in world space. The string's far end uses the same z offset as
            // at Start.
            var point = Controller.MainCamera.ScreenToWorldPoint(eventData.position);
            point.z = transform.position.z + .125f;

            _Line.SetPosition(1, point);

            var position = transform.position;

            var cRoll = transform.localRotation.eulerAngles.z;

            // Half the caught speed, applied only on frames that deliver a drag event, so the
            // balloon creeps only while the pointer moves.
            position.x -= .275f * Time.deltaTime;
            position.y += .0625f * Time.deltaTime;

            if (position.x < BalloonSceneController.WorldBounds.min.x)
            {
                position.x = BalloonSceneController.WorldBounds.min.x;
            }

            if (position.y > BalloonSceneController.WorldBounds.max.y)
            {
                position.y = BalloonSceneController.WorldBounds.max.y;
            }

            cRoll = Mathf.Lerp(cRoll, cRoll * .9f, Time.deltaTime);

            transform.position = position;

            transform.localRotation = Quaternion.Euler(0f, 0f, cRoll);
        }

        // The catch depends on the pointer itself, not the balloon, being over the hand collider.
        if (Controller.HandCollider.OverlapPoint(Controller.MainCamera.ScreenToWorldPoint(eventData.position)))
        {
            Caught = true;
            _Grabbed = false;

            _Line.SetPosition(1, Controller.HandAnchor.position);

            Controller.CatchBalloon();

            Controller.Audio.Stop();

            // Disabling the collider stops further pointer events from reaching this balloon.
            GetComponent<Collider2D>().enabled = false;
        }
    }
}
