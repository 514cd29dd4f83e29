/*
 * Runs a stitching minigame in which the player drags from the dot reached last to the next dot in
 * Dots order. OnBeginDrag starts a stitch only when the press lands within radius 1 of dot
 * _NextDot-1, and it takes that dot's LineRenderer. OnDrag stretches the line to the pointer. On
 * reaching dot _NextDot, OnDrag snaps the line to that dot, flips the needle, narrows the wound
 * and advances the index. Update ends the game half a second after the last dot is reached.
 */
using System.Collections;
using JalraTra.Core.Common;

using DG.Tweening;

using UnityEngine;
using UnityEngine.EventSystems;

public class KidneySceneController : MiniGame
{
	public Camera MainCamera;
	public Collider2D[] Dots;
	public GameObject Needle, CutsceneBG;
	public Transform Wound;
	private static float[] TimeMap = new float[] { 8, 7, 6.5f, 6, 5.5f, 5.5f };
	public override float TimeLimit { get { return TimeMap[GameSequenceController.Instance.Difficulty]; } }
	
	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip StitchSFX;
	public AudioClip VictorySFX, FailureSFX;
	
	private LineRenderer _Line;
	private Collider2D _CurCol;
	/// <summary>
	/// Starts at 1 because dot 0 is the first anchor; each step stitches Dots[_NextDot-1] to
	/// Dots[_NextDot].
	/// </summary>
	private int _NextDot = 1;
	private Vector2 _PointerPress = Vector2.zero;
	
	protected override IEnumerator Start()
	{
		yield return base.Start();
	}
	
	private void Update()
	{
		if(GameOver || Paused || ScoreScreenController.Instance.IsVisible) return;
		
		if(_NextDot == Dots.Length)
		{
			_GameOver = true;
			
			0.5f.Wait(()=>{
				Win();
			});
		}
	}
	
	protected override void HandleVictory()
	{
		CutsceneBG.SetActive(true);
		Audio.PlayOneShot(VictorySFX);
		base.HandleVictory();
	}
	
	protected override void HandleFailure()
	{
		CutsceneBG.SetActive(true);
		Audio.PlayOneShot(FailureSFX);
		base.HandleFailure();
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if(Paused || GameOver || ScoreScreenController.Instance.IsVisible || _Line == null) return;
		
		// Only the drag that started the current stitch moves the line, which is checked by
		// matching its press position.
		if(eventData.pressPosition != _PointerPress) return;
		
		var worldPos = MainCamera.ScreenToWorldPoint(eventData.position);
		_Line.SetPosition(1, new Vector3(worldPos.x, worldPos.y, 0.5f));
		
		var col = Physics2D.OverlapPoint(worldPos);
		if(col == Dots[_NextDot].GetComponent<Collider2D>())
		{
			Needle.transform.position = Dots[_NextDot].transform.position - Vector3.forward * 0.2f;
			
			Needle.transform.localScale = new Vector3(-Needle.transform.localScale.x, -Needle.transform.localScale.y, 1);
			
			_Line.SetPosition(1, new Vector3(Dots[_NextDot].transform.position.x, Dots[_NextDot].transform.position.y, 0.5f));
			
			_NextDot++;
			
			// Each stitch narrows the wound's x scale by 5/70 over 0.2 seconds; for example, a
			// scale of 1.0 becomes about 0.929.
			Wound.DOScale(new Vector3(Wound.localScale.x - 5f/70f, 0.5f, 1f), 0.2f);
			
			// Clearing _Line stops further drag updates until a new drag begins at the dot just
			// reached.
			_Line = null;
			
			Audio.PlayOneShot(StitchSFX, 0.35f);
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		if(Paused || GameOver || ScoreScreenController.Instance.IsVisible) return;
		
		var col = Physics2D.OverlapCircle(MainCamera.ScreenToWorldPoint(eventData.position), 1);
		if(col != null && col == Dots[_NextDot-1]) {
			_Line = col.GetComponent<LineRenderer>();
			_Line.enabled = true;
			_Line.SetPosition(0, new Vector3(col.transform.position.x, col.transform.position.y, 0.5f));
			_CurCol = col;
			_PointerPress = eventData.pressPosition;
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		if(Paused || GameOver || ScoreScreenController.Instance.IsVisible) return;
		
		if(eventData.pressPosition != _PointerPress) return;
		
		_CurCol = null;
		if(_Line != null) _Line.enabled = false;
	}
}
