/*
 * Runs a timed mini-game in which balls drop at set moments and the player drags a character
 * sideways to bounce them back up. Update advances a gameplay timer and spawns a ball each time
 * the timer crosses the next time in the current difficulty's row of VOLLEY_INFO. While a pointer
 * is held, Update also passes the pointer's x to doomedController; the pointer handlers convert
 * that x into GameScene local space. Each ball reports back through five events that are
 * subscribed on spawn and removed when the ball is destroyed. A volley counts toward a win, a
 * grounded ball stops further spawns and blocks a timeout win, and a grounded-out ball calls Fail.
 */
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using AnimationState = Spine.AnimationState;

public class DoomedAustralianSummer2018Controller : MiniGame, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	private const int INITIAL_BALL_POOL_SIZE = 3;
	/// <summary>
	/// Indexed by the current difficulty and returned through TimeLimit as the round length in
	/// seconds.
	/// </summary>
	private static readonly float[] GAMEPLAY_TIMER_LENGTHS = new float[] {
		4.5f,
		4.5f,
		5,
		5f,
		6,
		6
	};
	/// <summary>
	/// The speed for the current difficulty is passed to every ball spawned at that difficulty.
	/// </summary>
	private static readonly float[] BALL_SPEED = new float[] {
		2,
		1.75f,
		1.75f,
		1.5f,
		1.5f,
		1.25f
	};
	/// <summary>
	/// Each row lists the gameplay times in seconds at which balls spawn. The row's length is also
	/// the number of volleys needed to win. For example, row 4 spawns balls at 0.75, 2.5 and 4.25
	/// s, and three volleys win.
	/// </summary>
	private static readonly float[][] VOLLEY_INFO = new float[][]
	{
		new float[] {
			2
		},
		new float[] {
			1.75f
		},
		new float[] {
			1.5f,
			2.75f
		},
		new float[] {
			1.5f,
			3.25f
		},
		new float[] {
			0.75f,
			2.5f,
			4.25f
		},
		new float[] {
			0.5f ,
			2.5f,
			4.5f
		}
	};
	[SerializeField] 
	private SkeletonAnimation failAnimation;
	[SerializeField]
	private GameObject backgroundUI;
	[SerializeField][Header("----- Doomed Aussie Summer 2018 -----")]
	private DoomedAustralianSummer2018Behaviour doomedController;
	[SerializeField]
	private DoomedAustralianSummer2018BallController ballPrefab;
	[SerializeField]
	private BoxCollider2D groundCollider;
	[SerializeField]
	private float minX;
	[SerializeField]
	private float maxX;
	[SerializeField]
	private Transform leftExtent;
	[SerializeField]
	private Transform rightExtent;
	[SerializeField]
	private Transform successHitBallTarget;
	[SerializeField]
	private Transform failedHitBallTarget;
	private bool touchDown;
	private Vector2 lastFrameTouchPosition = Vector2.zero;
	/// <summary>
	/// Holds the previous frame's touch state so Update can detect the frame on which the pointer
	/// was released.
	/// </summary>
	private bool lastFrameTouchState;
	/// <summary>
	/// Index of the next spawn time in the current VOLLEY_INFO row.
	/// </summary>
	private int ballDropIndex;
	private int volleyIndex;
	private float gameplayTimer;	
    /// <summary>
    /// Set once any ball touches the ground. From then on no more balls spawn and a timeout no
    /// longer wins.
    /// </summary>
    private bool ballMissed;

    [SerializeField][Header("----- Audio -----")]
    private AudioSource Audio;
    [SerializeField]
    private AudioClip[] ballHitPlayerSounds;
    [SerializeField]
    private AudioClip[] successSounds;
    [SerializeField]
    private AudioClip failureStartSound;
    [SerializeField]
    private AudioClip carHitSound;

    public override float TimeLimit
	{
		get
		{
			return GAMEPLAY_TIMER_LENGTHS[Singleton<GameSequenceController>.Instance.Difficulty];
		}
	}

	protected override IEnumerator Start()
	{
		yield return StartCoroutine(base.Start());
		
		// Turning off multi-touch lets a single pointer drive the character's position.
		Input.multiTouchEnabled = false;
		
		gameplayTimer = 0;
		
		// In GameScene's local space, as the touch positions are.
		doomedController.Initialize(GameScene.transform.InverseTransformPoint(leftExtent.position).x, GameScene.transform.InverseTransformPoint(rightExtent.position).x);

        ballMissed = false;
        Audio.Stop ();


        yield return new WaitForEndOfFrame();
	}

	private void Update()
	{
		if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			return;
		}
		
		var lastFrameTimer = gameplayTimer;
		gameplayTimer += Time.deltaTime;
		
		var currentInfo = VOLLEY_INFO[Singleton<GameSequenceController>.Instance.Difficulty];
		// A ball spawns only on the frame whose timer step crosses the threshold, so at most one
		// ball spawns per frame. At difficulty 2, a step from 1.49 to 1.51 crosses 1.5 and spawns
		// a ball; the index then moves on to 2.75.
		if (!ballMissed && ballDropIndex < currentInfo.Length && lastFrameTimer < currentInfo[ballDropIndex] && gameplayTimer >= currentInfo[ballDropIndex])
		{
			SpawnNewBall();
			ballDropIndex++;
		}
		
		if (touchDown)
		{
			doomedController.HandlePlayerTouchInput(lastFrameTouchPosition.x);
		}
		else
		{
			// Calls HandleTouchInputComplete once, on the first frame after release.
			if (!touchDown && lastFrameTouchState)
			{
				doomedController.HandleTouchInputComplete();
			}
		}
		
		lastFrameTouchState = touchDown;
	}
	
	private void SpawnNewBall()
	{	
		// Picks a random x between minX and maxX at height 0, in GameScene local space.
		var spawnPosition = new Vector3(UnityEngine.Random.Range(minX, maxX), 0, 0);
		var newBall = Instantiate<DoomedAustralianSummer2018BallController>(ballPrefab, GameScene.transform);
		newBall.transform.localPosition = spawnPosition;
		
		newBall.Initialize(groundCollider.transform, BALL_SPEED[Singleton<GameSequenceController>.Instance.Difficulty], successHitBallTarget.transform.position, failedHitBallTarget.transform.position);
		// HandleBallDestroyed removes these same five subscriptions.
		newBall.OnBallDestroy += HandleBallDestroyed;
		newBall.OnBallGrounded += HandleBallHitGround;
		newBall.OnBallGroundedOut += HandleBallFailure;
		newBall.OnPlayerBallCollision += HandleBallHitDoomed;
		newBall.OnBallVolley += HandleBallVolley;
	}
	
	private void HandleBallDestroyed(DoomedAustralianSummer2018BallController destroyedBall)
	{
		destroyedBall.OnBallDestroy -= HandleBallDestroyed;
		destroyedBall.OnBallGrounded -= HandleBallHitGround;
		destroyedBall.OnBallGroundedOut -= HandleBallFailure;
		destroyedBall.OnPlayerBallCollision -= HandleBallHitDoomed;
		destroyedBall.OnBallVolley -= HandleBallVolley;
	}

	private void HandleBallFailure()
	{
		Fail();
	}
		
	private void HandleBallHitGround()
	{
		ballMissed = true;
    }

	private void HandleBallHitDoomed()
	{
        doomedController.Jump();
        // The int overload of Random.Range excludes its upper bound, so any clip in the array can
        // be picked.
        Audio.PlayOneShot(ballHitPlayerSounds[UnityEngine.Random.Range(0, ballHitPlayerSounds.Length)]);
    }
	
	private void HandleBallVolley()
	{
		volleyIndex++;
		var currentInfo = VOLLEY_INFO[Singleton<GameSequenceController>.Instance.Difficulty];
		var maxVolleys = currentInfo.Length;
		// volleyIndex counts volleys across all balls. At difficulty 5 the third volley reaches 3
		// and wins.
		if (volleyIndex >= maxVolleys)
		{
			Win();
		}
	}

	protected override void HandleTimeOut()
	{
		if (_GameOver || ballMissed)
		{
			return;
		}
		
    	Win();
	}
	
	protected override void HandleVictory()
	{
		base.HandleVictory();

        backgroundUI.SetActive(false);

        Audio.PlayOneShot(successSounds[UnityEngine.Random.Range(0, successSounds.Length)]);
        // The clip is stopped when the cutscene's animation finishes.
        CutsceneAnimation.state.Complete += delegate (AnimationState state, int index, int loop)
        {
            Audio.Stop();
        };
        
    }
	
	protected override void HandleFailure()
	{
		// Does not call the base handler. It hides the timer, sets _GameOver itself, then plays
		// the failure clip at 1.5 s and the car sound 0.2 s after that. When the fail animation
		// ends, it moves to the next game as a loss.
		Singleton<TimerBarController>.Instance.Stop();
		Singleton<TimerBarController>.Instance.Hide();
		_GameOver = true;

        failAnimation.gameObject.SetActive(true);

        failAnimation.state.SetAnimation(0, FailureAnimation, false);

        DOTweenExtensions.Wait(1.5f, () => {
            Audio.PlayOneShot(failureStartSound);
            DOTweenExtensions.Wait(0.2f, () => { Audio.PlayOneShot(carHitSound); });
            });
        
		failAnimation.state.Complete += delegate(AnimationState state, int index, int loop)
		{
            Audio.Stop();
            Singleton<GameSequenceController>.Instance.NextGame(false);
		};
		GameScene.SetActive(false);
        backgroundUI.SetActive(false);
    }

    public void OnPointerUp(PointerEventData eventData)
	{
		touchDown = false;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		touchDown = true;
		// Setting this here means a press and release inside one frame still produce a release
		// edge in Update.
		lastFrameTouchState = true;
		lastFrameTouchPosition = GameScene.transform.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition);
	}

	public void OnDrag(PointerEventData eventData)
	{
		lastFrameTouchPosition = GameScene.transform.InverseTransformPoint(eventData.pointerCurrentRaycast.worldPosition);
	}
}
