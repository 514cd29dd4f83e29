/*
 * Flies the nest along an arc from the bean's x position, bouncing it off the screen edges. Past
 * the apex, touching the bean below y -1.56 is a catch that hides the nest and hands it back to
 * the bean. Dropping below y -2.74 ends the round: the bean reacts, the loss buzz starts, the loss
 * flag is set, and the ground animation's completion calls Fail.
 */
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Doofus2Nest : MonoBehaviour {
    public float Gravity = -9.8f;
    public Doofus2Controller Controller;

    public GameObject NestAnim;
    Rigidbody2D _RigidBody;

    /// <summary>
    /// Seconds of flight on the arc; zeroed only on a catch.
    /// </summary>
    float _Time = 0f;
    bool _Throwing = false;
    float _Angle = 0f;
    bool _Falling = false;

    /// <summary>
    /// Origin of the arc: x from Launch, y from the scene position, then 0.88 after a catch.
    /// </summary>
    Vector3 _StartPos = Vector3.zero;
    int _Direction = 1;
    Vector3 _Pos = Vector3.zero;

    public void Launch(float xpos, float angle) {
        _Throwing = true;
        _Falling = false;
        
        //Dispatch audio.
        Controller.Audio.PlayOneShot(Controller.HiveTossSFX);

        // Half the time the angle is mirrored, so an angle of 15 gives 105° (heading left) or 75°
        // (heading right).
        if (Random.value <= 0.5f) {
            angle *= -1f;
        }
        _Angle = 90f + angle;

        _StartPos.x = xpos;
        transform.position = _StartPos;
        _Pos = Vector3.zero;
        GetComponent<SpriteRenderer>().enabled = true;
    }

    void LaunchUpdate(float height = 3f, float timeToHeight = 0.9f) {
        // With the defaults, v0 = 6/0.9 ≈ 6.67 and acceleration = -6/0.81 ≈ -7.41, so y = 6.67t -
        // 3.70t² peaks at 3.0 when t = 0.9.
        float v0 = (2 * height) / timeToHeight;
        float acceleration = (-2 * height) / (timeToHeight * timeToHeight);
        // Horizontal speed is v0 times the cosine, about -1.73 units per second at 105°, before
        // _Direction is applied.
        float vX0 = v0 * Mathf.Cos(_Angle * (Mathf.PI / 180));
        float yPos = 0.5f * acceleration * _Time * _Time;
        float vYt = v0 * _Time;

        float vYt1 = yPos + vYt;

        _Pos.y = vYt1;
        _Pos.x += vX0 * _Direction * Time.deltaTime;

        if (_Time >= timeToHeight) {
            _Falling = true;
        } else {
            _Falling = false;
        }

        _RigidBody.MovePosition(_StartPos + _Pos);
    }

    // Use this for initialization
    void Start () {
        _StartPos = transform.position;
        _RigidBody = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame
    void Update () {
        if (!_Throwing) {
            return;
        }
        LaunchUpdate();

        var x = transform.position.x;
        // Edges sit at 85% of the half-width, a little wider than the bean's 80%.
        var camWidth = Controller.MainCamera.aspect * Controller.MainCamera.orthographicSize * 0.85f;
        // The nest heads the way of the angle's cosine times _Direction; an edge turns it back
        // when it heads out past it, and a catch resets the direction to 1.
        var heading = Mathf.Cos(_Angle * Mathf.Deg2Rad) * _Direction;
        if (x > camWidth && heading > 0) {
            _Direction = -_Direction;
        } else if (x < -camWidth && heading < 0) {
            _Direction = -_Direction;
        }

        _Time += Time.deltaTime;

        // Below -2.74 the nest is dropped: it is clamped to that height and the ground animation
        // takes over.
        if (transform.position.y < -2.74f) {
            // Reset.
            transform.position = new Vector3(transform.position.x, -2.74f, transform.position.z);
            _Throwing = false;
            _Falling = false;
            GetComponent<SpriteRenderer>().enabled = false;
            NestAnim.SetActive(true);
            var nestAnim = NestAnim.GetComponent<SkeletonAnimation>();
            nestAnim.state.Complete += OnNestAnimComplete;

            var bean = FindObjectOfType<Doofus2Bean>();
            bean.React();

            //Dispatch SFX for Dropping.
            Controller.Audio.PlayOneShot(Controller.HiveDropSFX);
            DOTweenExtensions.Wait(.75f, () => {
                //Start the loss buzz.
                Controller.Audio.clip = Controller.LossBuzzSFX;
                Controller.Audio.loop = true;
                Controller.Audio.volume = 0.35f;
                Controller.Audio.Play();
            });

            if (transform.position.x > bean.transform.position.x) { // flip screen. ugh.
                bean.transform.localScale = new Vector3(-1f * bean.transform.localScale.x * _Direction, bean.transform.localScale.y, 1f);
            }
            // Flagged so a timeout during the drop animation does not count as a win.
            Controller.SetLossFlag();
        }
    }

    void OnNestAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        state.Complete -= OnNestAnimComplete;
        Controller.Fail();
    }

    /// <summary>
    /// Checked each physics step while overlapping, so the catch happens once the falling nest
    /// passes below -1.56 while touching.
    /// </summary>
    void OnTriggerStay2D(Collider2D col) {

        if (!_Throwing) {
            return;
        }

        if (!_Falling) {
            // Still going up, no interaction.
            return;
        }

        if (transform.position.y < -1.56f) {
            // Off!
            _Throwing = false;
            // Reset so the next Launch starts a fresh arc from y 0.88, heading in the sign of its
            // angle.
            _Falling = false;
            _Time = 0f;
            _Direction = 1;
            _StartPos.y = 0.88f;
            GetComponent<SpriteRenderer>().enabled = false;

            col.GetComponent<Doofus2Bean>().Catch();
        }
    }
}
