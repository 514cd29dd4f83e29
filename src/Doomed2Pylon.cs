using UnityEngine;
using Spine.Unity;

/// <summary>
/// A cone placed in a lane that moves toward the camera at the controller's pylon speed and plays
/// its crush animation past a fixed depth.
/// </summary>
public class Doomed2Pylon : MonoBehaviour
{
    public Doomed2Controller Controller;
    private bool _Active;
    private bool _Crushed;

    void Start()
    {
        _Active = false;
    }

    void Update()
    {
        if (Controller.Paused || Controller.GameOver)
            return;

        if (!_Active)
            return;

        if (!Controller.PylonsReady)
            return;

        transform.Translate(Vector3.forward * Controller.RealPylonSpeed * Time.deltaTime, Space.World); //Override the ground movespeed

        // Past this depth the crush animation is set once each time the pylon is placed.
        if(transform.position.z >= 17.8f && !_Crushed)
        {
            _Crushed = true;
            GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Pylon_Crush", false);
        }
    }

    public void SetPosition(int lane, int screen)
    {
        // Right-lane pylons are mirrored and left-lane ones (a reused pylon too) are not; the
        // mirrored scale also flips the side of the lane marker that the offset below uses.
        if (lane > 0)
            transform.localScale = new Vector3(-Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);
        else
            transform.localScale = new Vector3(Mathf.Abs(transform.localScale.x), transform.localScale.y, transform.localScale.z);

        gameObject.SetActive(true);
        // Half a unit to the side of the lane marker, with the side set by the sign of the x
        // scale.
        Vector3 position = Controller.LaneMarkers[lane].transform.position - Vector3.right * 0.5f * Mathf.Sign(transform.localScale.x);
        gameObject.transform.position = position;
        _Active = true;
        _Crushed = false;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        _Active = false;
    }
}
