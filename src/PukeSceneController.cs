/*
 * Runs a painting mini-game in which the player drags across the screen to drop paint blobs that
 * cover a puddle of vomit. Start holds the puker's animation until the base start finishes, then
 * plays the retch and vomit and reveals the puddle. Update counts covered PukeCheck segments and
 * wins at 95 percent. Drag events do two things: the first tracked pointer's horizontal direction
 * picks a looping sound, and blobs are spawned at timed intervals at the pointer position.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;

public class PukeSceneController : MiniGame, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    static float[] TimeLimits = new float[] { 6f, 5f, 4.5f, 4f, 3.5f, 3f };
    public SkeletonAnimation PukeGuy;
    public GameObject PaintBlobPrefab;
    public Transform PaintHolder;
    public GameObject Puke;
    public AudioSource PukeSource;
    public AudioClip[] PukeSounds;
    public Camera MainCamera;
    public float PaintInterval = 0.5f;
    public PukeCheck[] PukeSegments;
    private const float GOAL_THRESHOLD = 0.95f;

    public AudioSource Audio;
    
    [Header("Audio Clips")]
    public AudioClip RetchSFX;
    public AudioClip VomitSFX;
    public AudioClip FallOverSFX;
    public AudioClip HitGroundSFX;
    public AudioClip HitFaceSFX;

    float _PaintTimer = 0f;
    Vector2 _LastMousePos = Vector2.zero;
    /// <summary>
    /// Id of the pointer that drives the sound; -1 means no pointer is being tracked.
    /// </summary>
    int _FirstPointerID = -1;

    float _PrevXPos;

    public override float TimeLimit
    {
        get { return TimeLimits[GameSequenceController.Instance.Difficulty]; }
    }

    protected override IEnumerator Start()
    {
        // A time scale of 0 freezes the animation until the base start has finished.
        PukeGuy.timeScale = 0f;

        yield return base.Start();

        PukeGuy.timeScale = 1f;
        PukeGuy.state.Complete += AnimComplete;
        Audio.PlayOneShot(RetchSFX);
        0.4f.Wait(() => {
            Audio.PlayOneShot(VomitSFX);
        });
    }

    /// <summary>
    /// Runs on the first animation completion: it shows the puddle, switches to "puke2" and
    /// unsubscribes itself so this happens once.
    /// </summary>
    void AnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        Puke.SetActive(true);
        PukeGuy.AnimationName = "puke2";
        PukeGuy.state.Complete -= AnimComplete;
    }

    protected override void HandleFailure()
    {
        base.HandleFailure();

        0.700f.Wait(() => {
            Audio.PlayOneShot(FallOverSFX);
        });
        0.950f.Wait(() => {
            Audio.PlayOneShot(HitGroundSFX);
        });
        1.375f.Wait(() => {
            Audio.PlayOneShot(HitFaceSFX);
        });
    }

    void Update()
    {
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) return;
        float counter = 0;
        // Each covered segment adds 1/N; with 10 segments, 9 give 0.9, so all 10 must be covered
        // to reach 0.95.
        for (int i = 0; i < PukeSegments.Length; i++)
        {
            if (PukeSegments[i].IsCovered)
                counter += 1f / PukeSegments.Length;
        }
        if (counter >= GOAL_THRESHOLD)
            HandleVictory();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) return;
        _PaintTimer = 0f;
        // Only a pointer that arrives while none is tracked is adopted, so a second finger does
        // not take over the sound.
        if (_FirstPointerID == -1)
            _FirstPointerID = eventData.pointerId;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) return;
        _PaintTimer = 0f;
        if (_FirstPointerID == eventData.pointerId)
            _FirstPointerID = -1;
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) return;
        _PaintTimer += Time.deltaTime;

        if (_FirstPointerID == -1)
        {
            _FirstPointerID = eventData.pointerId;
            _PrevXPos = eventData.position.x;
        }

        if (_FirstPointerID == eventData.pointerId)
        {
            // Movement of more than 25 pixels right since the last drag event selects clip 0 and
            // more than 25 left selects clip 1; the clip restarts only when it changes, and
            // smaller moves leave it alone.
            if (eventData.position.x > _PrevXPos + 25f)
            {
                if (PukeSource.clip != PukeSounds[0])
                {
                    PukeSource.clip = PukeSounds[0];
                    PukeSource.Play();
                }
            }
            else if (eventData.position.x < _PrevXPos - 25f)
            {
                if (PukeSource.clip != PukeSounds[1])
                {
                    PukeSource.clip = PukeSounds[1];
                    PukeSource.Play();
                }
            }
            _PrevXPos = eventData.position.x;
        }

        _PaintTimer += Time.deltaTime;
        if (_PaintTimer >= PaintInterval)
        {
            // The offset is normalized, so its squared length is either 1 or 0; the check
            // therefore only rejects a blob at exactly the last blob's position.
            var deltaMousePos = (eventData.position - _LastMousePos).normalized;

            if (deltaMousePos.sqrMagnitude > 0.1f)
            {
                var go = Instantiate(PaintBlobPrefab);
                go.transform.SetParent(PaintHolder);
                go.transform.position = MainCamera.ScreenToWorldPoint(eventData.position);
                // Flattens z to 0 after the screen-to-world conversion, which takes its depth from
                // the camera.
                go.transform.position = new Vector3(go.transform.position.x, go.transform.position.y, 0f);
                _PaintTimer = 0f;
                _LastMousePos = eventData.position;
            }
        }
    }
}
