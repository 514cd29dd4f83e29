/*
 * Models one level-crossing gate that starts Down with its lights flashing. While the gate is on
 * screen, a mouse press sends a train through, unless the car is in ForceMove, and the gate
 * becomes Train. After the train animation and then the gate-raise animation complete, it becomes
 * Up. BoneheadCar reads this state to decide between crashing, waiting and passing. The per-frame
 * viewport check also tells the car, once only, that this gate has scrolled past.
 */
using JalraTra.Core.Common;
using Spine.Unity;
using Spine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class BoneheadGate : MonoBehaviour
{
    public enum GateState
    {
        Down,
        Up,
        Train
    };
    private const string IdleAnim = "Train_Gates_Lights_Flashing";
    private const string TrainAnim = "Train_Drive_Through";
    private const string GateUpAnim = "Train_Gates_Gates_Go_Up";
    private const string GateUpIdleAnim = "Train_Gates_Gates_Go_Up_Idle";

    public Camera MainCam;
    public BoneheadCar Player;

    private SkeletonAnimation _Anim;
    private bool _Visible;
    private float _Timer;
    private GateState _State;
    public GateState State => _State;
    private bool _Passed;

    private void Start()
    {
        _Anim = GetComponent<SkeletonAnimation>();
        _Anim.state.SetAnimation(0, IdleAnim, true);
        _State = GateState.Down;
    }

    private void Update()
    {
        // Gates outside the view neither react to presses nor advance the timer.
        if (!IsVisible()) return;

        _Timer += Time.deltaTime;

        if (_State == GateState.Down)
        {
            // Each visible Down gate checks the press on its own, so one press starts a train at
            // every visible lowered gate.
            if (Input.GetMouseButtonDown(0) && Player.State != BoneheadCar.PlayerState.ForceMove)
            {
                Player.Audio.PlayOneShot(Player.TrainSFX);
                _Anim.state.SetAnimation(0, TrainAnim, false);
                _Anim.state.Complete += TrainAnimComplete;
                _State = GateState.Train;
                _Timer = 0f;
            }
        }
    }

    /// <summary>
    /// Each handler unsubscribes itself before queueing the next animation, so the chain runs
    /// train, raise, then raised idle exactly once.
    /// </summary>
    private void TrainAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _Anim.state.Complete -= TrainAnimComplete;
        _Anim.state.SetAnimation(0, GateUpAnim, false);
        _Anim.state.Complete += GateUpComplete;
    }

    private void GateUpComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        _Anim.state.Complete -= GateUpComplete;
        _Anim.state.SetAnimation(0, GateUpIdleAnim, true);
        _State = GateState.Up;
        transform.position = new Vector3(transform.position.x, transform.position.y, 3.0f);
    }

    private void OnBecameVisible()
    {
        _Visible = true;
    }

    private bool IsVisible()
    {
        var viewPos = MainCam.WorldToViewportPoint(transform.position);
        // The gate counts as passed once it is 85% of a view width left of the screen edge.
        // _Passed keeps GatePassed to one call per gate.
        if (viewPos.x < -0.85f && !_Passed)
        {
            Player.GatePassed();
            _Passed = true;
        }
        // The active band reaches 20% past the right edge, so a gate can take presses just before
        // it scrolls into view.
        return viewPos.x > 0.0f && viewPos.x < 1.2f;
    }
}
