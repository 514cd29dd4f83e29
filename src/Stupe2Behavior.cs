/*
 * Controls the plane across the controller's lanes. Reset makes it alive again in lane 1. Lane
 * changes either snap (SetLane) or tween over StrafeTime with a leaning animation (StrafeToLane).
 * Entering an Obstacle-tagged trigger marks it dead once, stops and hides the timer bar, and
 * reports the hit. About 0.2 s later it replaces the music with the crash sound. Each lane change
 * also sets the sorting order so nearer lanes draw on top.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Stupe2Behavior : MonoBehaviour
{
    public const float MaxUpAngle = 20.0f;
    public const float MaxDownAngle = -60.0f;

    public Stupe2SceneController Controller;

    public SkeletonAnimation PlaneAnimation;

    public int CurrentLane = 0;

    public float StrafeTime = 0.2f;

    private bool _Dead = false;

    public bool Dead => _Dead;

    /// <summary>
    /// Lane 1 is the middle marker, which the controller keeps in place while moving the outer
    /// lanes.
    /// </summary>
    public void Reset()
    {
        _Dead = false;
        SetLane(1);
    }

    // Use this for initialization
    void Start()
    {
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (Controller.Paused || Controller.GameOver || _Dead ||
            JalraTra.Core.Common.Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }
    }

    private void FixedUpdate()
    {
        if (Controller.Paused || Controller.GameOver || _Dead ||
            JalraTra.Core.Common.Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }

    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Guards so only the first obstacle counts.
        if (_Dead)
        {
            return;
        }
        Debug.Log("Entered Trigger");
        if (col.CompareTag("Obstacle"))
        {
            _Dead = true;
            DOTweenExtensions.Wait(
                .2f,
                () =>
                {
                    Controller.Audio.Stop();
                    Controller.Audio.PlayOneShot(Controller.PlaneCrash);
                }
            );
            JalraTra.Core.Common.Singleton<TimerBarController>.Instance.Stop();
            JalraTra.Core.Common.Singleton<TimerBarController>.Instance.Hide();
            Controller.HitCactus();
        }
    }

    public void StrafeToLane(int laneNumber)
    {
        if (laneNumber == CurrentLane)
        {
            return;
        }

        // Moving to a higher lane index leans right, and moving lower leans left.
        PlaneAnimation.AnimationName = laneNumber > CurrentLane ? "Stupe_Leaning_Right" : "Stupe_Leaning_Left";
        CurrentLane = laneNumber;
        // The flying loop is restored when the tween reaches the marker.
        transform.DOMove(Controller.LaneMarkers[CurrentLane].transform.position, StrafeTime).OnComplete(() =>
        {
            PlaneAnimation.AnimationName = "Stupe_Flying_Loop";
        });
        Controller.Audio.PlayOneShot(Controller.PlaneWoosh);

        var rend = PlaneAnimation.GetComponent<Renderer>();
        if (rend != null)
        {
            // Lane 0 gives -97, lane 1 gives -87 and lane 2 gives -77. The +3 draws the plane
            // above the same lane's shadow (+1) and cactus (+2).
            rend.sortingOrder = -100 + laneNumber * 10 + 3;
        }
    }

    public void SetLane(int laneNumber)
    {
        CurrentLane = laneNumber;
        transform.position = Controller.LaneMarkers[CurrentLane].transform.position;

        var rend = PlaneAnimation.GetComponent<Renderer>();
        if (rend != null)
        {
            rend.sortingOrder = -100 + laneNumber * 10 + 3;
        }
    }
}
