/*
 * Lets the player drag one bean straight down, using mouse events, from its starting height to its
 * Goal marker. While dragging, the bean moves by the pointer's world-space vertical change and may
 * not rise above its start height. Reaching the goal height locks the bean there and reports to
 * PlatformSceneController.GoalHit. Letting go before that snaps the bean back up. Fail, called by
 * the controller, plays a "negative" animation on any bean still short of its goal and then
 * destroys it.
 */
using DG.Tweening;
using UnityEngine;

public class PlatformBeanBehaviour : MonoBehaviour
{
    public PlatformSceneController Controller;
    public Spine.Unity.SkeletonAnimation Animator;
    public Transform Goal;

    /// <summary>
    /// Starting world height, read in Start; it is both the upper limit of the drag and the
    /// snap-back position.
    /// </summary>
    float _YPosition;
    float _LastMousePosY = 0f;

    bool _TouchDown = false;
    bool _GoalHit = false;
    bool _Fail = false;

    public bool IsGoal { get { return _GoalHit; } }

    /// <summary>
    /// The goal check runs again inside the delayed callback, because the bean may reach its goal
    /// during the delay.
    /// </summary>
    public void Fail(float time)
    {
        if (_GoalHit) return;

        time.Wait(() =>
        {
            if (_GoalHit) return;

            transform.position = new Vector3(transform.position.x, _YPosition, -1f);
            _Fail = true;

            Animator.loop = false;
            Animator.AnimationName = "negative";
            // When the non-looping animation completes, the hit sound plays and the bean is
            // destroyed.
            Animator.state.Complete += (state, index, loop) => {
                Controller.Audio.PlayOneShot(Controller.HitSFX);
                Destroy(gameObject);
            };
            GetComponent<Collider2D>().enabled = false;
        });
    }

    private void Start()
    {
        _YPosition = transform.position.y;
    }

    void Update()
    {
        if (Controller.Paused || ScoreScreenController.Instance.IsVisible) return;

        // Once track 0 of the failing animation is past 1.25 s, the bean moves 5 units along z a
        // single time, because _Fail is then cleared.
        if (_Fail && Animator.state.Tracks.Items[0].Time > 1.25f)
        {
            transform.Translate(new Vector3(0f, 0f, 5f));
            _Fail = false;
        }
    }

    private void OnMouseDown()
    {
        if (Controller.Paused || ScoreScreenController.Instance.IsVisible) return;
        _TouchDown = true;
        _LastMousePosY = Controller.MainCamera.ScreenToWorldPoint(Input.mousePosition).y;
    }

    private void OnMouseDrag()
    {
        if (!_TouchDown || _GoalHit || Controller.Paused || Controller.GameOver || ScoreScreenController.Instance.IsVisible) return;

        var currentMousePosY = Controller.MainCamera.ScreenToWorldPoint(Input.mousePosition).y;
        var deltaY = currentMousePosY - _LastMousePosY;

        // Moves by the pointer's change in world y since the last drag event, so the bean follows
        // the finger rather than jumping to it.
        transform.Translate(new Vector3(0f, deltaY, 0f));

        if (transform.position.y > _YPosition)
            transform.position = new Vector3(transform.position.x, _YPosition, -1f);

        // Going below the goal height clamps the bean to it; ending the touch stops any further
        // drags from moving it.
        if (transform.position.y < Goal.position.y)
        {
            transform.position = new Vector3(transform.position.x, Goal.position.y, -1f);
            _GoalHit = true;
            _TouchDown = false;
            Controller.GoalHit();
            Goal.gameObject.SetActive(false);
            return;
        }

        // Updated only on a normal drag step; after a goal hit the drag guard blocks all later
        // calls anyway.
        _LastMousePosY = currentMousePosY;
    }

    private void OnMouseUp()
    {
        if (Controller.Paused || ScoreScreenController.Instance.IsVisible) return;
        _TouchDown = false;
        if (!_GoalHit)
            transform.position = new Vector3(transform.position.x, _YPosition, -1f);
    }
}
