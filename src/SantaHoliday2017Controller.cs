/*
 * Runs a timing minigame. Santa's idle animation loops a random 2 to 4 times, then freezes and
 * opens a short input window while his material flashes. A tap inside the window plays the hit
 * animation and wins when it finishes. A tap outside the window stops the window coroutine and
 * plays the fall animation, failing when that finishes. _Dead lets only the first tap count. The
 * end handlers replace the base ones: they hide the title and timer, show the cutscene, and move
 * to the next game when its animation completes.
 */
using System.Collections;
using JalraTra.Core.Common;

using DG.Tweening;
using Spine.Unity;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SantaHoliday2017Controller : MiniGame, IPointerDownHandler
{
	public SkeletonAnimation Santa;
	public Material SantaMat;
	public Image Background;
	
	[Header("SFX")]
	public AudioSource Audio;
	public AudioClip WinSFX, LoseSFX, ShineSFX, SlideSFX;
	
	/// <summary>
	/// Input window length in seconds for each difficulty index; at difficulty 3 the window lasts
	/// 0.7 seconds.
	/// </summary>
	private static float[] InputWindow = new float[] { 1, 0.9f, 0.8f, 0.7f, 0.6f, 0.5f };
	private static float[] TimeValues = new float[] { 7, 6.5f, 6, 5.5f, 5, 4.5f };
	
	private int _IdleCounter;
	private int _IdleGoal;
	private bool _ButterZone;
	private bool _Dead;
	
	public override float TimeLimit { get { return TimeValues[GameSequenceController.Instance.Difficulty]; } }
	
	/***** MONOBEHAVIOURS *****/
	
	protected override IEnumerator Start()
	{
		Santa.state.SetAnimation(0, "Idle", true);
		// The idle animation stays frozen until the base start finishes, then resumes.
		Santa.state.TimeScale = 0;
		Santa.state.Complete += IdleComplete;
		
		// Random.Range with int bounds excludes the upper bound, so the goal is 2, 3 or 4 loops.
		_IdleGoal = Random.Range(2, 5);
		
		yield return base.Start();
		
		Santa.state.TimeScale = 1;
	}
	
	/***** PRIVATE FUNCTIONS *****/
	
	protected override void HandleFailure()
	{
		if(_GameOver) return;
		// Stopping coroutines and killing all tweens halts any open input window and its flash
		// before the cutscene starts.
		StopAllCoroutines();
		
		DOTween.KillAll(false);
		
		1.1f.Wait(()=> {
			Audio.PlayOneShot(LoseSFX);
		});
		
		if(TitleAnim != null) TitleAnim.gameObject.SetActive(false);
		
		TimerBarController.Instance.Stop();
		TimerBarController.Instance.Hide();
		
		_GameOver = true;
		
		CutsceneAnimation.gameObject.SetActive(true);
		CutsceneAnimation.AnimationName = FailureAnimation;
		
		CutsceneAnimation.state.Complete += (state, index, loop) => GameSequenceController.Instance.NextGame(false);
		
		0.05f.Wait(()=> {
			Background.color = Color.black;
			CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
			GameScene.SetActive(false);
		});
	}

	protected override void HandleVictory()
	{
		if(_GameOver) return;
		Audio.PlayOneShot(WinSFX);
		if(TitleAnim != null) TitleAnim.gameObject.SetActive(false);
		
		TimerBarController.Instance.Stop();
		TimerBarController.Instance.Hide();
		
		_GameOver = true;
		
		CutsceneAnimation.gameObject.SetActive(true);
		CutsceneAnimation.state.SetAnimation(0, VictoryAnimation, false);
		
		CutsceneAnimation.state.Complete += (state, index, loop) => GameSequenceController.Instance.NextGame(true);
		
		0.05f.Wait(()=> {
			CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
			GameScene.SetActive(false);
		});
	}
	
	private void IdleComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if(_Dead) return;
		_IdleCounter++;
		if(_IdleCounter >= _IdleGoal)
		{
			Santa.state.Complete -= IdleComplete;
			// Freezing the time scale holds Santa at the end of his last idle loop while the
			// window is open.
			Santa.state.TimeScale = 0;
			
			StartCoroutine(IdleZone());
		}
	}
	
	private IEnumerator IdleZone()
	{
		var timeGoal = InputWindow[GameSequenceController.Instance.Difficulty];
		
		_ButterZone = true;
		
		Audio.PlayOneShot(ShineSFX);
		
		// The texture fade rises to 1 over half the window and falls back to 0 over the other
		// half; for a 0.8-second window, that is 0.4 seconds each way.
		SantaMat.DOFloat(1, "_TextureFade", timeGoal/2).OnComplete(()=>{
			SantaMat.DOFloat(0, "_TextureFade", timeGoal/2);
		});
		
		yield return new WaitForSeconds(timeGoal);
		
		_ButterZone = false;
	}
	
	/***** PUBLIC FUNCTIONS *****/
	
	public void OnPointerDown(PointerEventData eventData)
	{
		if(_Dead) return;
		
		if(_ButterZone)
		{
			Santa.state.TimeScale = 1;
			
			Santa.state.SetAnimation(0, "Onehit", false);
			Santa.state.Complete += OneHitComplete;
			
			_Dead = true;
		}
		else
		{
			StopAllCoroutines();
			_Dead = true;
			
			Audio.PlayOneShot(SlideSFX);
			
			Santa.state.TimeScale = 1;
			
			Santa.state.SetAnimation(0, "Idle_negative", false);
			Santa.state.Complete += FallComplete;
		}
	}
	
	private void FallComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Santa.state.Complete -= FallComplete;
		Fail();
	}
	
	private void OneHitComplete(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		Santa.state.Complete -= OneHitComplete;
		Win();
	}
}
