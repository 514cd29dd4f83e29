using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;

// Mover (car) for the 'Drive her home' mini-game.
public class BoneheadValentinePlayer : MonoBehaviour
{
    // Forward speed.
    public float                        Speed = 3.0f;

    // Brake deceleration.
    public float                        BrakeDecel = 2.0f;

    // Camera's offset from the object, so they do not co-exist.
    public Vector3                      CameraOffset = Vector3.zero;

    // Forward velocity.
    float                               _CurSpeed;

    // Keep track of the camera, so we can pan it.
    private Vector3                     _CameraPos = Vector3.zero;

    // Main camera.
    public Camera                       MainCamera;

    // Rigidbody of this object.
    private Rigidbody2D                 _RB;

    // True once the object (car) is past the stop sign.
    private bool                        _PastStopSign;

    // Has this object been started?
    bool                                _Started;

    // Animation.
    private SkeletonAnimation           _Animation;

    // This sprite is render above everything, including the stop signs. It is
    //  the clouds around the car.
    public Transform                    BoneheadClouds;

    // Parent scene controller.
    public BoneheadValentineController  Controller;

    /// <summary>
    /// The brake only works for a press that began after passing the sign; a held press from before
    /// is ignored.
    /// </summary>
    private bool                        _MouseDown;

    // Function to activate this object.
    public void Go()
    {
        // Only x is set; any y velocity from physics is kept.
        Vector3 v = _RB.velocity;
        v.x = Speed;
        _RB.velocity = v;

        _Started = true;

        // The animation is fetched here, so Go must run before Update uses it.
        _Animation = GetComponent<SkeletonAnimation>();

        _Animation.state.SetAnimation(0, "Bonhead_Drive_Anim", true);

        _MouseDown = false;
    }

    // Use this for initialization
    void Start()
    {
        _RB = GetComponent<Rigidbody2D>();
        _PastStopSign = false;
        _Started = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (Controller.GameOver || Controller.Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
        {
            return;
        }

        // Track the player.
        _CameraPos = transform.position;
        _CameraPos.z = -10.0f;
        // The camera follows the car even before it starts.
        MainCamera.transform.position = _CameraPos + CameraOffset;
        if (!_Started) {
            return;
        }

        // A near-zero speed means the car has fully braked, which is the win.
        if (_RB.velocity.magnitude > 0.01f)
        {
            // Move the clouds along with the car.
            BoneheadClouds.Translate(_RB.velocity * 0.5f * Time.deltaTime);

            if (_PastStopSign)
            {
                if (!_MouseDown) {
                    if (Input.GetMouseButtonDown(0)) {
                        _MouseDown = true;
                    }
                } else {
                    if (Input.GetMouseButton(0))
                    {
                        if (!Controller.OneShotAudio.isPlaying)
                        {
                            Controller.OneShotAudio.clip = Controller.BrakeSFX;
                            Controller.OneShotAudio.Play();
                        }

                        // Start slowing down!!!
                        Vector3 v = _RB.velocity;
                        v.x -= BrakeDecel * Time.deltaTime;
                        // Engine pitch falls while braking and is reset to 1 when the brake is
                        // released.
                        Controller.LoopAudio.pitch -= Time.deltaTime;

                        if (v.x < 0.0f)
                            v.x = 0.0f;

                        _RB.velocity = v;
                    }
                    else
                    {
                        // Stop the brake audio.
                        Controller.OneShotAudio.Stop ();

                        // Back to full speed.
                        Vector3 v = _RB.velocity;
                        // Releasing the press restores full speed at once, so braking must be held
                        // until stop.
                        v.x = Speed;

                        Controller.LoopAudio.pitch = 1;
                        _RB.velocity = v;
                    }
                    if (Input.GetMouseButtonUp(0)) {
                        _MouseDown = false;
                    }
                }
            }
            else
            {
                // Keep full speed.
                Vector3 v = _RB.velocity;
                // Before the sign the car is held at full speed, so early presses have no effect.
                v.x = Speed;

                Controller.LoopAudio.pitch = 1;
                _RB.velocity = v;
            }
        }
        else
        {
            // Stop!
            Controller.LoopAudio.pitch = 1;
            _RB.velocity = Vector3.zero;
            Controller.LoopAudio.Stop();

            // Win!
            Controller.Win();
        }
    }

    // Check collision states.
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (Controller.GameOver) return;

        // Passed the stop sign
        if (collision.CompareTag("Obstacle"))
        {
            // The Obstacle trigger only enables braking, it does not end the game.
            _PastStopSign = true;

            Debug.Log("DEAD");
        }
        else if (collision.CompareTag("Goal"))
        {
            Controller.LoopAudio.pitch = 1;
            // Reaching the Goal trigger while still moving fails the game.
            Controller.Fail();
        }
    }
}
