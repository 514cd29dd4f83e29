/*
 * Runs the chocolate-sorting minigame and acts as the shared hub for its chocolates, holders and
 * round setup. Per-difficulty tables give the time limit and how many chocolates to place.
 * MishapValentinesBehaviour shuffles the category map and spawns through SpawnChocolate.
 * Chocolates report holder overlaps to CheckChocolate, which scores matches and calls Win when the
 * score reaches ChocolateQuantity. Victory and failure each hide the game scene and play a
 * cutscene whose chocolate slots mirror which holders were filled, then chain a snake cutscene
 * whose completion calls NextGame with the result.
 */
using System.Collections;
using JalraTra.Core.Common;
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;

public class MishapValentinesController : MiniGame
{
    /// <summary>
    /// Used as the modulus over _SpawnMap when spawning; it matches the six enum values and the
    /// map's length.
    /// </summary>
    private const int MAX_CHOCOLATE_TYPES = 6;

    public Camera SceneCamera;
    public SkeletonAnimation SnakeCutscene;

    [Header("Asset Data")]
    public Sprite[]             ChocolateSprites;
    public Sprite[]             SpriteMasks;
    public GameObject[]         Holders;
    public GameObject           ChocolatePrefab;
    public GameObject[]         CutsceneCandy;

    [Header("Audio")]
    public AudioSource          Audio;
    public AudioClip            ChocolateTouchSFX;
    public AudioClip            CorrectSFX;
    public AudioClip            LidCloseSFX;
    public AudioClip            SnakeGulpSFX;
    public AudioClip            SnakePatSFX;
    public AudioClip            SnakeBiteSFX;

    [Header("Game")]
    public Transform[] SpawnLoc;

    //Spawn Positions
    private int[]                   _SpawnMap = { 0, 1, 2, 3, 4, 5 };
    /// <summary>
    /// Rows are indexed by difficulty 0–5; difficulty 3, for example, gives a time limit of 6 and 5
    /// chocolates.
    /// </summary>
    private float[]                 _DifficultyTime = {8f, 7f, 7f, 6f, 6f, 5f};
    private int[]                   _ChocolateQuantityMap =      { 1, 2, 3, 5, 6, 6 };
    private int[]                   _HolderMap =                 {   1, 2, 3, 4, 5, 6};
    private List<GameObject>        _MishapChocolates;

    [Header("Misc.")]
    public float                    ChocolateDrag = 0.25f;
    /// <summary>
    /// Pointer distance below which a dragged chocolate does not move.
    /// </summary>
    public float                    ChocolateDragRadius = 0.2f;
    /// <summary>
    /// Per-frame lerp fraction back toward the home position during a reset.
    /// </summary>
    public float                    ChocolateSnapBack = 0.2f;
    /// <summary>
    /// Serves both as the arrival distance for a reset and as the maximum centre distance for a
    /// holder match.
    /// </summary>
    public float                    ChocolateSnapRadius = 1f;
    private bool                    _PointerDown;
    private Vector2                 _CurrentTouchPosition = Vector2.zero;
    private int                     _Score;
    private int                     _CurrentScreen;

    [Header("Animation")]
    public string SnakeVictoryAnimation;
    public string SnakeFailureAnimation;


    #region Properties

    public bool PointerDown => _PointerDown;

    public int MaxChocolateTypes => MAX_CHOCOLATE_TYPES;

    public int Score => _Score;

    /// <summary>
    /// Returns the live array, so callers see the order ShuffleMap produced.
    /// </summary>
    public int[] SpawnMap => _SpawnMap;

    /// <summary>
    /// This count is also the win threshold in CheckChocolate.
    /// </summary>
    public int ChocolateQuantity => _ChocolateQuantityMap[Singleton<GameSequenceController>.Instance.Difficulty];

    public int HolderMap => _HolderMap[Singleton<GameSequenceController>.Instance.Difficulty];

    public override float TimeLimit => _DifficultyTime[Singleton<GameSequenceController>.Instance.Difficulty];

    #endregion

    // Start is called before the first frame update
    protected override IEnumerator Start()
    {
        yield return base.Start();
        // With multi-touch off only one touch is reported, so a single pointer drives dragging.
        Input.multiTouchEnabled = false;

        _MishapChocolates = new List<GameObject>(ChocolateQuantity);
    }

    // Update is called once per frame
    private void Update()
    {
        if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }
    }

    protected override void HandleVictory()
    {
        if (_GameOver)
        {
            return;
        }

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        // Setting _GameOver makes the guard above reject repeat calls.
        _GameOver = true;

        TitleAnim.gameObject.SetActive(false);

        // Three sounds are scheduled through Wait at 0.7125, 1.50 and 2.20 alongside the cutscene.
        DOTweenExtensions.Wait(0.7125f, () =>
        {
            Audio.PlayOneShot(LidCloseSFX);
        });

        DOTweenExtensions.Wait(1.50f, () =>
        {
            Audio.PlayOneShot(SnakeGulpSFX);
        });

        DOTweenExtensions.Wait(2.20f, () =>
        {
            Audio.PlayOneShot(SnakePatSFX);
        });

        // Process victory
        CutsceneAnimation.gameObject.SetActive(true);

        // Process win
        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);

        // Show All Chocolate in Holder

        if (Holders[0].GetComponent<MishapValentinesHolder>().IsActive)
        {
            // Holders[0..5] map to skeleton slots 4, 3, 5, 2, 6 and 1 in that order; a slot's
            // alpha is 1 when its holder received a chocolate and 0 otherwise. HandleFailure
            // repeats the same mapping, so both must change together, and Holders needs at least
            // six entries, each with a MishapValentinesHolder.
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate4").A = 1.0f;
        }
        else
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate4").A = 0.0f;
        }
        if (Holders[1].GetComponent<MishapValentinesHolder>().IsActive)
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate3").A = 1.0f;
        }
        else
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate3").A = 0.0f;
        }
        if (Holders[2].GetComponent<MishapValentinesHolder>().IsActive)
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate5").A = 1.0f;
        }
        else
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate5").A = 0.0f;
        }
        if (Holders[3].GetComponent<MishapValentinesHolder>().IsActive)
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate2").A = 1.0f;
        }
        else
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate2").A = 0.0f;
        }
        if (Holders[4].GetComponent<MishapValentinesHolder>().IsActive)
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate6").A = 1.0f;
        }
        else
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate6").A = 0.0f;
        }
        if (Holders[5].GetComponent<MishapValentinesHolder>().IsActive)
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate1").A = 1.0f;
        }
        else
        {
            CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate1").A = 0.0f;
        }

        GameScene.SetActive(false);
        // Completion of the victory track hands over to OnWinAnimComplete.
        CutsceneAnimation.state.Complete += OnWinAnimComplete;
    }

    private void OnWinAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        // Unsubscribing first stops this handler from running again if the cutscene track
        // completes later.
        CutsceneAnimation.state.Complete -= OnWinAnimComplete;
   
        // Turn off victory cutscene
        CutsceneAnimation.gameObject.SetActive(false);
        
        // Turn on snake chomp cutscene
        SnakeCutscene.gameObject.SetActive(true);
        // The renderer starts off and is switched on through Wait(0.01f) after the snake track is
        // set.
        SnakeCutscene.GetComponent<MeshRenderer>().enabled = false;

        // Process snake win
        SnakeCutscene.state.SetAnimation(0, SnakeVictoryAnimation, false);

        DOTweenExtensions.Wait(0.01f, () =>
        {
            SnakeCutscene.GetComponent<MeshRenderer>().enabled = true;
        });

        // Completion of the snake animation ends the round as a win.
        SnakeCutscene.state.Complete += (s, i, l) =>
        {
            Singleton<GameSequenceController>.Instance.NextGame(true);     // start next round
        };
    }

    /// <summary>
    /// Mirrors HandleVictory, using FailureAnimation and a bite sound in place of the gulp and pat
    /// sounds.
    /// </summary>
    protected override void HandleFailure()
    {
        if (_GameOver)
        {
            return;
        }

        Singleton<TimerBarController>.Instance.Stop();
        Singleton<TimerBarController>.Instance.Hide();
        _GameOver = true;

        TitleAnim.gameObject.SetActive(false);

        // Show cutscene
        CutsceneAnimation.gameObject.SetActive(true);

        // Process failure
        CutsceneAnimation.state.SetAnimation(0, FailureAnimation, false);

        DOTweenExtensions.Wait(0.7125f, () =>
        {
            Audio.PlayOneShot(LidCloseSFX);
        });

        DOTweenExtensions.Wait(1.50f, () =>
        {
            Audio.PlayOneShot(SnakeBiteSFX);
        });

        // Show All Chocolate in Holder

         if (Holders[0].GetComponent<MishapValentinesHolder>().IsActive)
         {
             // Uses the same holder-to-slot mapping as HandleVictory, so the failure cutscene
             // shows whichever chocolates were placed.
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate4").A = 1.0f;
         }
         else
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate4").A = 0.0f;
         }
         if (Holders[1].GetComponent<MishapValentinesHolder>().IsActive)
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate3").A = 1.0f;
         }
         else
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate3").A = 0.0f;
         }
         if (Holders[2].GetComponent<MishapValentinesHolder>().IsActive)
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate5").A = 1.0f;
         }
         else
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate5").A = 0.0f;
         }
         if (Holders[3].GetComponent<MishapValentinesHolder>().IsActive)
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate2").A = 1.0f;
         }
         else
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate2").A = 0.0f;
         }
         if (Holders[4].GetComponent<MishapValentinesHolder>().IsActive)
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate6").A = 1.0f;
         }
         else
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate6").A = 0.0f;
         }
         if (Holders[5].GetComponent<MishapValentinesHolder>().IsActive)
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate1").A = 1.0f;
         }
         else
         {
             CutsceneAnimation.Skeleton.FindSlot("Valentines_Chocolate1").A = 0.0f;
         }

        GameScene.SetActive(false);
        // Completion of the failure track hands over to OnFailAnimComplete.
        CutsceneAnimation.state.Complete += OnFailAnimComplete;
    }

    private void OnFailAnimComplete(Spine.AnimationState state, int trackIndex, int loopCount)
    {
        CutsceneAnimation.state.Complete -= OnFailAnimComplete;

        // Turn off failure cutscene
        CutsceneAnimation.gameObject.SetActive(false);

        // Turn on snake chomp cutscene
        SnakeCutscene.gameObject.SetActive(true);
        SnakeCutscene.GetComponent<MeshRenderer>().enabled = false;

        // Process snake failure
        SnakeCutscene.state.SetAnimation(0, SnakeFailureAnimation, false);

        DOTweenExtensions.Wait(0.01f, () =>
        {
            SnakeCutscene.GetComponent<MeshRenderer>().enabled = true;
        });

        SnakeCutscene.state.Complete += (s, i, l) =>
        {
            // Completion of the snake animation ends the round as a loss.
            Singleton<GameSequenceController>.Instance.NextGame(false);
        };
    }

    /// <summary>
    /// Returns destination once currentPos is within radius (inclusive), otherwise currentPos
    /// unchanged; with radius 1, a distance of 0.96 returns destination and a distance of 1.2
    /// returns currentPos.
    /// </summary>
    public Vector3 ClampFromRadius(Vector3 currentPos, Vector3 destination, float radius)
    {
        var distance = (destination - currentPos).magnitude;
        return distance > radius ? currentPos : destination;
    }

    /// <summary>
    /// Forward Fisher–Yates shuffle in place: Random.Range with int bounds excludes the upper one,
    /// so each position swaps with itself or a later one. Each call reorders the current order, so
    /// repeated rounds keep shuffling the same six values.
    /// </summary>
    public void ShuffleMap()
    {
        for (int i = 0; i < _SpawnMap.Length; ++i)
        {
            var storeLocation = _SpawnMap[i];
            var newOrigin = UnityEngine.Random.Range(i,_SpawnMap.Length);
            _SpawnMap[i] = _SpawnMap[newOrigin];
            _SpawnMap[newOrigin] = storeLocation;
        }
    }

    /// <summary>
    /// Decides one holder overlap. A category match scores, snaps the chocolate and fills the
    /// holder, may trigger Win, destroys the chocolate and returns false. A mismatch on a released
    /// chocolate starts its reset and returns false. A mismatch while the chocolate is still held
    /// returns true, so dragging continues.
    /// </summary>
    public bool CheckChocolate(MishapValentinesChocolate chocolate, MishapValentinesHolder holder)
    {
        var registerChocolate = true;
        if (chocolate.Category == holder.Category)
        {
            chocolate.IsSelectable = false;
            chocolate.transform.position = holder.transform.position;
            ++_Score;
            // The holder copies the chocolate's sprites here, so the look remains after the
            // chocolate is destroyed.
            holder.SetVisible(chocolate);
            Audio.PlayOneShot(CorrectSFX);

            // Win is reached after ChocolateQuantity matches; at difficulty 0 a single match is
            // enough.
            if (_Score >= ChocolateQuantity)
            {
                Win();
            }

            Destroy(chocolate.gameObject);
            registerChocolate = false;
        }
        else if (!chocolate.IsSelected)
        {
            chocolate.ResetChocolate();
            registerChocolate = false;
        }
        return registerChocolate;
    }

    public GameObject SpawnChocolate(MishapValentinesTypes.ChocolateCategory category, Vector3 location)
    {
        var spawnedObject = Instantiate(ChocolatePrefab);
        MishapValentinesChocolate spawnedChoco = spawnedObject.GetComponent<MishapValentinesChocolate>();
        // Sprites are indexed by the category's integer value, so ChocolateSprites and SpriteMasks
        // must follow the enum order.
        spawnedChoco.Initialize(category, ChocolateSprites[(int)category], SpriteMasks[(int)category], location);
        spawnedObject.transform.position = location;
        // Requires a scene object named Chocolates; SetParent keeps the world position just set.
        var chocolateHolder = GameObject.Find("Chocolates");
        spawnedObject.transform.SetParent(chocolateHolder.transform);
        return spawnedObject;
    }
}
