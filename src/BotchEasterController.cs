/*
 * Runs a clearing game. Start fills a difficulty-specific map of covering objects that slide in
 * from beyond the screen edges over a figure. The timer begins only after every object plus one
 * more caller report ready through GameStart. Update counts objects whose colliders still touch
 * the figure and wins the moment none do; if time runs out first, HandleTimeOut applies the same
 * test and raises OnGameEnd. Both endings swap backgrounds, stop the timer and play a cutscene
 * whose completion advances the sequence. Difficulty indexes both tables and the map children, so
 * it must lie in 0–5.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BotchEasterController : MiniGame
{
    public delegate void OnBotchDelegate();
    public event OnBotchDelegate OnGameStart;
    public event OnBotchDelegate OnGameEnd;

    private float[] _DifficultyTime = new float[] { 7, 7, 7, 6, 6, 6 };
    /// <summary>
    /// Per-level counts exposed through TotalObscurites; the number actually placed equals the
    /// chosen map's child count.
    /// </summary>
    private int[] _SpawnQuantity = new int[] { 4, 6, 8, 10, 12, 12 };

    #region Public Fields
    [Header("Game")]
    public Camera SceneCamera = null;
    public BotchEasterBunnyScript Bunny = null;
    public GameObject NormalBG = null;
    public GameObject EndOfGameBG = null;
    public bool BunnyRandomizeStartPosition = true;
    public bool BunnyRandomizeStartRotation = true;
    public float ObscuritySpawnPadding = 0f;
    public Ease ObscurityStartDragTween = Ease.Unset;

    [Header("Obscurity Objects")]
    [Range(0.0f, 1.0f)]
    public float ObscurityDragSpeed = 50f;
    public float ObscuritySpawnTweenDelay = 1f;
    public float ObscurityDragRestrainingOrder = 5f;
    #endregion

    #region Serialized Fields
    [SerializeField]
    private GameObject _MapReference = null;
    #endregion

    #region Private Fields
    /// <summary>
    /// Children of _MapReference in hierarchy order; the child at position Difficulty is the layout
    /// used.
    /// </summary>
    private List<GameObject> _DifficultyMaps = new List<GameObject>();
    private List<BotchEasterObscurityScript> _Obscurities = new List<BotchEasterObscurityScript>();
    private bool _GameStarted = false;
    private int _ReadyCounter = 0;
    #endregion

    #region Asset Data
    [Header("Asset Data")]
    public Sprite[] _ObscuritySprites = null;
    public GameObject _ObscurityPrefab = null;
    #endregion


    #region Audio Objects
    [Header("Audio Objects")]
    public AudioSource OtherAudio;
    public AudioSource OneShotAudio;

    public AudioClip BoulderSFX;
    public AudioClip HatSwitchSFX;
    public AudioClip LeafFlowerPineconeSFX;
    public AudioClip LogSFX;
    public AudioClip StickSFX;
    public AudioClip StoneAcornSFX;
    public AudioClip GunSFX;
    public AudioClip WinkSFX;
    public AudioClip WinSFX;
    public AudioClip LoseSFX;
    #endregion

    #region Public Properties
    public int TotalObscurites
    {
        get
        {
            return _SpawnQuantity[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    public override float TimeLimit
    {
        get
        {
            return _DifficultyTime[Singleton<GameSequenceController>.Instance.Difficulty];
        }
    }

    public int Difficulty
    {
        get
        {
            return Singleton<GameSequenceController>.Instance.Difficulty;
        }
    }

    /// <summary>
    /// True only after play starts and before it ends, and never while paused.
    /// </summary>
    public bool CanPlay
    {
        get
        {
            return _GameStarted == true && GameOver == false && Paused == false;
        }
    }
    #endregion

    private bool endFlag = false;

    protected override IEnumerator Start()
    {
        if (TitleAnim != null)
        {
            TitleAnim[TitleAnim.clip.name].speed = 0.5f;
            TitleAnim.Play();
        }

        if (_MapReference != null)
        {
            foreach (Transform map in _MapReference.transform)
            {
                _DifficultyMaps.Add(map.gameObject);
            }

            InitializeObscurities();
            Bunny.gameObject.SetActive(true);
            // This subscription lets HandleTimeOut hide the figure through OnGameEnd.
            OnGameEnd += Bunny.HandleGameEnd;

            // Waits while the score screen, faster notice or pause menu is up before registering
            // as the active game.
            while (Singleton<ScoreScreenController>.Instance.IsVisible
                || Singleton<GameSequenceController>.Instance.FasterShowing
                || Singleton<PauseController>.Instance.Visible)
            {
                yield return null;
            }

            Singleton<GameSequenceController>.Instance.SetActiveGame(this);
            Singleton<PauseController>.Instance.ShowPauseButton();
            // Multi-touch stays off until play begins in GameStart.
            Input.multiTouchEnabled = false;

            if (OnGameStart != null)
            {
                OnGameStart.Invoke();
            }
        } else
        {
            Debug.Log("Missing obscurity map reference in scene.");
            // Without a map nothing can be placed, so the game fails at once.
            HandleFailure();
        }
    }

    public void GameStart()
    {
        // Calls after play begins are ignored.
        if (_GameStarted == true)
        {
            return;
        }

        _ReadyCounter++;

        // Play starts on the call that brings the count to one more than the object total. For
        // example, with 4 objects the fifth call shows the timer, subscribes HandleTimeOut and
        // unpauses.
        if (_ReadyCounter == _Obscurities.Count + 1)
        {
            Input.multiTouchEnabled = true;
            Singleton<TimerBarController>.Instance.Show();
            Singleton<TimerBarController>.Instance.Begin(TimeLimit);
            Singleton<TimerBarController>.Instance.OnTimeOut += HandleTimeOut;

            _Paused = false;
            _GameStarted = true;
        }
    }

    private void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible) {
            return;
        }

        if (_GameStarted)
        {
            int touchingCount = 0;

            foreach (BotchEasterObscurityScript obs in _Obscurities)
            {
                // Relies on physics contact state, so an object counts only while its collider
                // actually touches the figure's.
                if (Bunny.TouchingObscurity(obs.GetComponent<Collider2D>()) == true)
                {
                    touchingCount++;
                }
            }

            // endFlag stops this check from calling Win a second time.
            if (!endFlag && touchingCount <= 0)
            {
                endFlag = true;
                Win();
            }
        }
    }

    protected override void HandleTimeOut()
    {
        if (Bunny != null)
        {
            bool win = false;
            // Here win records whether any object still touches the figure, stopping at the first
            // one that does. No contact means victory and any contact means failure.
            foreach (BotchEasterObscurityScript obs in _Obscurities)
            {
                win = Bunny.TouchingObscurity(obs.GetComponent<Collider2D>());
                if (win == true)
                {
                    break;
                }
            }

            if (win == false)
            {
                Win();
            } else
            {
                Fail();
            }
        }
        else
        {
            Debug.Log("Bunny reference not set in scene.");
            Fail();
        }

        // Raised on every timeout outcome, including a missing figure.
        if (OnGameEnd != null)
        {
            OnGameEnd.Invoke();
        }
    }

    protected override void HandleVictory()
    {
        // _GameOver is set at once so Update and HandleFailure stop acting, while the visible
        // changeover waits 0.5 s.
        if (_GameOver) {
            return;
        }
        _GameOver = true;

        // The renderer stays hidden until 0.05 s after the cutscene starts, as in the failure
        // path.
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;

        DOTweenExtensions.Wait(0.5f, () => {
            DOTweenExtensions.Wait(0.05f, () => {
                CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
            });

            // The background swap, list clearing and timer stop all happen inside the delayed
            // callback; the cleared list leaves Update nothing to test.
            NormalBG.SetActive(false);
            EndOfGameBG.SetActive(true);

            // Let's terminate the game...
            _Obscurities.Clear();
            Singleton<TimerBarController>.Instance.Stop();
            Singleton<TimerBarController>.Instance.Hide();

            DOTweenExtensions.Wait(1.0f, () => {
                // Counting the outer delay, the hat sound plays 1.5 s and the wink 2.25 s after
                // the win.
                OneShotAudio.PlayOneShot(HatSwitchSFX);
            });

            DOTweenExtensions.Wait(1.75f, () => {
                OtherAudio.PlayOneShot(WinkSFX);
            });

            TitleAnim.gameObject.SetActive(false);
            CutsceneAnimation.gameObject.SetActive(true);
            CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);

            GameScene.SetActive(false);
            CutsceneAnimation.state.Complete += OnWinAnimComplete;
        });
    }

    protected override void HandleFailure()
    {
        // A failure after a win, or a second failure, changes nothing.
        if (_GameOver) {
            return;
        }

        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;
        DOTweenExtensions.Wait(0.05f, () => {
            CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        });

        NormalBG.SetActive(false);
        EndOfGameBG.SetActive(true);

        // Let's terminate the game...
        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        TitleAnim.gameObject.SetActive(false);
        DOTweenExtensions.Wait(0.5f, () => {
            OneShotAudio.PlayOneShot(HatSwitchSFX);
        });

        DOTweenExtensions.Wait(1.5f, () => {
            OneShotAudio.PlayOneShot(GunSFX);
        });

        CutsceneAnimation.gameObject.SetActive(true);
        CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);

        GameScene.SetActive(false);
        // Each completion handler removes itself before advancing, so the sequence advances once.
        CutsceneAnimation.state.Complete += OnFailAnimComplete;
    }

    // When the win animation is complete: go to awards page.
    void OnWinAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        CutsceneAnimation.state.Complete -= OnWinAnimComplete;
        Singleton<GameSequenceController>.Instance.NextGame(true);
    }

    // Regardless of how this one turns out, go to the next level.
    void OnFailAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        CutsceneAnimation.state.Complete -= OnFailAnimComplete;
        Singleton<GameSequenceController>.Instance.NextGame(false);
    }

    #region Utility
    /// <summary>
    /// All-or-nothing: returns the destination when it is within radius, otherwise the current
    /// position. For example, from the origin to (3, 4, 0) the distance is 5, so a radius of 4
    /// keeps the origin.
    /// </summary>
    public Vector3 ClampFromRadius(Vector3 currentPos, Vector3 destination, float radius)
    {
        float distance = (destination - currentPos).magnitude;
        if (distance > radius)
        {
            return currentPos;
        }

        return destination;
    }

    /// <summary>
    /// Converts to viewport space, clamps x and y to 0–1 and converts back, so an off-screen point
    /// lands on the nearest screen edge. Viewport z is depth and passes through unchanged. With no
    /// camera the method returns Vector3.zero.
    /// </summary>
    public Vector3 ClampToCameraBounds(Vector3 worldPos, Camera cam = null)
    {
        // If the camera reference was passed as a param...use it.
        // Otherwise, use the set camera reference.
        Camera cameraRef = (cam != null) ? cam : SceneCamera;
        if (cameraRef == null)
        {
            Debug.Log("Camera reference was not set!");
            return Vector3.zero;
        }

        Vector3 relativePos = cameraRef.WorldToViewportPoint(worldPos);
        relativePos.x = Mathf.Clamp01(relativePos.x);
        relativePos.y = Mathf.Clamp01(relativePos.y);

        return cameraRef.ViewportToWorldPoint(relativePos);
    }
    #endregion

    public void InitializeObscurities()
    {
        GameObject currentMap = _DifficultyMaps[this.Difficulty];
        // The whole layout spins by a random angle around the view axis before any child positions
        // are read, so the targets come from the rotated layout.
        currentMap.transform.Rotate(Vector3.forward, Random.Range(0f, 360f));
        currentMap.SetActive(true);

        foreach (Transform obs in currentMap.transform)
        {
            int idx = (_ObscuritySprites.Length > 0) ? UnityEngine.Random.Range(0, _ObscuritySprites.Length) : -1;
            Vector3 originalPos = obs.position;

            int randomDirection = UnityEngine.Random.Range(0, 2);

            Vector3 camMin = SceneCamera.ViewportToWorldPoint(Vector3.zero);
            Vector3 camMax = SceneCamera.ViewportToWorldPoint(Vector3.one);
            Vector3 newPos = Vector3.zero;

            // Start y is the vertical middle of the view; for example, a view from −5 to 5 gives
            // 0.
            newPos.y = camMax.y - ((camMax.y - camMin.y) / 2);
            // Range(0, 2) yields 0 or 1, so each object starts beyond the left edge (1) or right
            // edge (0), offset by ObscuritySpawnPadding, at the controller's depth.
            if (randomDirection > 0)
            {
                newPos.x = camMin.x - ObscuritySpawnPadding;
                newPos.z = transform.position.z;
            }
            else
            {
                newPos.x = camMax.x + ObscuritySpawnPadding;
                newPos.z = transform.position.z;
            }

            obs.position = newPos;
            BotchEasterObscurityScript script = obs.GetComponent<BotchEasterObscurityScript>();
            if (script != null)
            {
                // The target is the original map position clamped onto the screen. Rewind returns
                // the tween to its start and pauses it, so the object waits off screen until the
                // tween is played.
                Tweener dragTween = obs.transform.DOMove(ClampToCameraBounds(originalPos), ObscuritySpawnTweenDelay).SetEase(ObscurityStartDragTween);
                dragTween.Rewind();
                script.SetData(this, _ObscuritySprites[idx], dragTween);
                // Only children carrying the object script are tracked; others are moved off
                // screen but never tested for contact.
                _Obscurities.Add(script);
            }
        }
    }
}
