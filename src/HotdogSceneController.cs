/*
 * Runs a drag-to-paint minigame that is won once every line segment reports it is covered.
 * Dragging plays a looping squirt sound and drops paint blobs along the pointer path, each turned
 * to face the drag direction. Update polls the segments each frame. Both end handlers stop the
 * squirt loop and schedule delayed one-shot sounds before passing on to the base MiniGame.
 * Releasing the pointer stops the loop and resets the paint timer.
 */
using System.Collections;

using JalraTra.Core.Common;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class HotdogSceneController : MiniGame, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
	public Camera MainCamera;
	
	[Header("Hotdog-Specific")]
	public GameObject PaintBlobPrefab;
	public Transform PaintHolder;
	public AudioSource SquirtSource, OneShotSource;
	public HotdogLineSegment[] LineSegments;
	
	[Header("AudioClips")]
	public AudioClip SnakeBiteSFX;
	public AudioClip SnakeMunchSFX, SnakePatSFX;
	
	public float PaintInterval = 0.5f;
	
	private static float[] TimeLimits = new float[] { 7, 6, 5.5f, 5, 4.5f, 4 };
	private float _PaintTimer;
	private Vector2 _LastMousePos = Vector2.zero;
	
	/// <summary>
	/// The difficulty index picks the limit, so it must lie between 0 and 5; for example,
	/// difficulty 2 gives 5.5 seconds.
	/// </summary>
	public override float TimeLimit { get { return TimeLimits[GameSequenceController.Instance.Difficulty]; } }
	
	/***** MONOBEHAVIOURS *****/
	
	protected override IEnumerator Start()
	{
		yield return base.Start();
	}
	
	private void Update()
	{
		if(_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) return;
		
		bool isDone = true;
		// An empty LineSegments array leaves isDone true, so the round is won on the first frame
		// the game is running.
		for(int i=0; i < LineSegments.Length; i++)
		{
			if(!LineSegments[i].IsCovered) { isDone = false; break; }
		}
		
		if(isDone) HandleVictory();
	}
	
	/***** PROTECTED FUNCTIONS *****/
	
	protected override void HandleVictory()
	{
		SquirtSource.Stop();
		0.267f.Wait(()=> OneShotSource.PlayOneShot(SnakeMunchSFX));
		0.833f.Wait(()=> OneShotSource.PlayOneShot(SnakePatSFX));
		base.HandleVictory();
	}
	
	protected override void HandleFailure()
	{
		SquirtSource.Stop();
		0.33f.Wait(()=> OneShotSource.PlayOneShot(SnakeBiteSFX));
		base.HandleFailure();
	}
	
	/***** PUBLIC FUNCTIONS *****/
	
	public void OnPointerDown(PointerEventData eventData)
	{
		
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		SquirtSource.Stop();
		_PaintTimer = 0;
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if(_GameOver || _Paused || ScoreScreenController.Instance.IsVisible) return;
		
		if(!SquirtSource.isPlaying)
			SquirtSource.Play();
		
		// Time.deltaTime is added once per drag event rather than once per frame, so blob spacing
		// depends on how often drag events arrive.
		_PaintTimer += Time.deltaTime;
		if(_PaintTimer >= PaintInterval)
		{
			var normalized = (eventData.position-_LastMousePos).normalized;
			
			// The normalized vector has length 1 whenever the pointer has moved since the last
			// blob and 0 otherwise, so this test skips only drags with no movement, while the
			// timer keeps running.
			if(normalized.sqrMagnitude > 0.1f)
			{
				var blob = Instantiate(PaintBlobPrefab);
				blob.transform.parent = PaintHolder;
				// The blob is placed at the world point of the current UI raycast at a fixed z of
				// -0.5, and its right axis points along the drag.
				blob.transform.position = new Vector3(eventData.pointerCurrentRaycast.worldPosition.x, eventData.pointerCurrentRaycast.worldPosition.y, -0.5f);
				blob.transform.right = normalized;
				_PaintTimer = 0;
				_LastMousePos = eventData.position;
			}
		}
	}
}
