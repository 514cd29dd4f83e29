/*
 * Minigame in which holes appear at random places and the player must cover all of them at once.
 * Start publishes the static Instance that holes and blood drops read, takes the spawn interval
 * from the difficulty and hides the cutscene before running base Start. Update sends newly started
 * touches to the holes under them, spawns a hole each interval until the difficulty's count
 * exists, and wins once that many holes are covered together. The failure and victory paths swap
 * the play background for the cutscene background.
 */
using JalraTra.Core.Common;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MooseSceneController : MiniGame
{
	public static MooseSceneController Instance;

	public Camera MainCamera;
	/// <summary>
	/// Also the divisor holes use to tilt their blood spray by horizontal position.
	/// </summary>
	public static Vector2 Bounds = new Vector2(7, 5);
	/// <summary>
	/// Centered at x -0.25 with size 7 by 5, so holes spawn with x from -3.75 to 3.25 and y from
	/// -2.5 to 2.5.
	/// </summary>
	public static Bounds WorldBounds = new Bounds(new Vector3(-0.25f, 0f, 0f), Bounds);
	public GameObject HolePrefab;
	public GameObject Background;
	public GameObject CutSceneBG;
	public AudioSource Audio;
	[Header("AudioClips")]
	public AudioClip GunSFX;
	public AudioClip WinSFX;
	public AudioClip HoleCoverSFX;
	private static float[] TimeMap = new float[] { 5f, 5f, 5f, 5f, 5f, 5f };
	private static float[] SpawnTimeMap = new float[] { 1f, 0.75f, 0.65f, 0.54f, 0.54f, 0.4f };
	/// <summary>
	/// Holes to spawn and to cover at once per difficulty; the time limit is 5 at every level.
	/// </summary>
	private static int[] Holes = new int[] { 1, 3, 3, 4, 4, 5 };
	private float _SpawnCountdown = 0f;
	private float _SpawnTime = 0f;
	private List<MooseHoleBehaviour> _SpawnedHoles = new List<MooseHoleBehaviour>();

    public override float TimeLimit
	{
		get { return TimeMap[Singleton<GameSequenceController>.Instance.Difficulty]; }
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(WorldBounds.center, WorldBounds.size);
	}

	protected override IEnumerator Start()
	{
		Instance = this;
		_SpawnTime = SpawnTimeMap[Singleton<GameSequenceController>.Instance.Difficulty];
		// The countdown starts full, so the first hole appears after one interval.
		_SpawnCountdown = _SpawnTime;
		CutsceneAnimation.gameObject.SetActive(false);
		yield return base.Start();
	}

	private void Update()
	{
		if(_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			return;
		}
		// Touches are handled only in the frame they begin; a hole then stays covered until its
		// own pointer up or exit handler clears it.
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			if (touch.phase == TouchPhase.Began)
			{
				// Construct a ray from the current touch coordinates
				Collider2D[] hit = Physics2D.OverlapPointAll(MainCamera.ScreenToWorldPoint(touch.position));
				for (int j = 0; j < hit.Length; ++j)
				{
					MooseHoleBehaviour hole = hit[j].GetComponent<MooseHoleBehaviour>();
					if (hole != null && hole != this)
					{
						hole.OnCovered();
					}
				}
			}
		}
		if(_SpawnCountdown <= 0f && _SpawnedHoles.Count < Holes[Singleton<GameSequenceController>.Instance.Difficulty])
		{
			Vector3 pos = new Vector3(Random.Range(WorldBounds.min.x, WorldBounds.max.x), Random.Range(WorldBounds.min.y, WorldBounds.max.y), 0f);
			// Depth is derived from height so holes at different vertical positions sit at
			// different depths.
			pos.z = -pos.y;
			Collider2D collider = Physics2D.OverlapCircle(pos, 1.25f);
			int i = 0;
			// Retries up to 25 more random spots for one with no collider within 1.25; after that
			// the hole goes at the last spot even if it overlaps.
			while(collider != null && i < 25)
			{
				pos = new Vector3(Random.Range(WorldBounds.min.x, WorldBounds.max.x), Random.Range(WorldBounds.min.y, WorldBounds.max.y), 0f);
				pos.z = -pos.y;
				collider = Physics2D.OverlapCircle(pos, 1.25f);
				i++;
			}
			GameObject holeObject = Instantiate(HolePrefab, pos, Quaternion.identity, GameScene.transform);
			// The interval restarts only when a hole is spawned; at the hole limit the countdown
			// keeps falling below zero.
			_SpawnCountdown = _SpawnTime;
			_SpawnedHoles.Add(holeObject.GetComponent<MooseHoleBehaviour>());
			Audio.PlayOneShot(GunSFX);
		}
		int count = 0;
		for(int i = 0; i < _SpawnedHoles.Count; ++i)
		{
			if(_SpawnedHoles[i].Covered)
			{
				count++;
			}
		}
		// Counts holes covered right now, so at difficulty 3 all 4 holes must be held together;
		// the early return skips the countdown after a win.
		if(count >= Holes[Singleton<GameSequenceController>.Instance.Difficulty])
		{
			Win();
			return;
		}
		_SpawnCountdown -= Time.deltaTime;
	}

	protected override void HandleFailure()
	{
		Audio.Stop();
		// The failure animation name is set before the base handler activates the cutscene.
		CutsceneAnimation.AnimationName = FailureAnimation;
        base.HandleFailure();
        Background.SetActive(false);
        CutSceneBG.SetActive(true);
    }

    protected override void HandleVictory()
    {
        StartCoroutine(VictoryCoroutine());
    }

    /// <summary>
    /// Sets GameOver itself, so Update and the base time-out handler stop acting on this game.
    /// </summary>
    IEnumerator VictoryCoroutine()
    {
        CutsceneAnimation.AnimationName = VictoryAnimation;
        Audio.PlayOneShot(WinSFX);
        TitleAnim.gameObject.SetActive(false);
        TimerBarController.Instance.Stop();
        TimerBarController.Instance.Hide();
        _GameOver = true;
        CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
        CutsceneAnimation.gameObject.SetActive(true);
        // #3145 Go animate...
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = false;
        CutSceneBG.SetActive(true);
        Background.SetActive(false);
        GameScene.SetActive(false);
        // The cutscene renderer stays hidden for one frame after the animation is set and is then
        // switched back on.
        yield return null;
        // #3153
        CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
        CutsceneAnimation.state.Complete += delegate (Spine.AnimationState state, int index, int loop)
        {
            Singleton<GameSequenceController>.Instance.NextGame(true);
        };
    }
}
