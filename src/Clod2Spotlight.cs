/*
 * Runs a spotlight chase in which this object is the spotlight, scaled by SizeArray for the
 * difficulty. While the left mouse button is held, it moves toward the pointer at SpeedArray's
 * speed. Start places Clod at a random spot inside the computed bounds, at least 2 units from the
 * spotlight. Staying in a trigger overlap for a total of half a second stops and hides the timer,
 * slides the spotlight onto the other collider and wins.
 */
using System;
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;

public class Clod2Spotlight : MiniGame
{
	public static float[] SizeArray = new float[6] { 2.5f, 2.5f, 2f, 2f, 1.5f, 1.5f };

	public static float[] SpeedArray = new float[6] { 3.6f, 3.6f, 3.6f, 2.7f, 2.7f, 2.58f };

	public Camera MainCamera;

	public GameObject Clod;

	public AudioSource Audio;

	[Header("Audio Clips")]
	public AudioClip PsychoSpottedSFX;

	public AudioClip CageLandingSFX;

	public AudioClip SlashSFX;

	private float _CaughtTimer;

	private Vector3 _TargetPos = Vector3.zero;

	private Bounds _WorldBounds = new Bounds(Vector3.zero, new Vector3(8f, 5f));

	protected override IEnumerator Start()
	{
		transform.localScale = new Vector3(SizeArray[Singleton<GameSequenceController>.Instance.Difficulty], SizeArray[Singleton<GameSequenceController>.Instance.Difficulty], 1f);
		// The bounds stay centred on zero, and their extents become the world position of the
		// screen's top-right corner; the random ranges below stay 0.85 inside them.
		_WorldBounds.extents = MainCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 1f));
		float x = UnityEngine.Random.Range(_WorldBounds.min.x + 0.85f, _WorldBounds.max.x - 0.85f);
		float y = UnityEngine.Random.Range(_WorldBounds.min.y + 0.85f, _WorldBounds.max.y - 0.85f);
		Vector3 newPos = new Vector3(x, y, 0f);
		// Rerolls until Clod is at least 2 units from the spotlight, so a round never starts
		// already caught.
		while (Vector3.Distance(newPos, transform.position) < 2f)
		{
			x = UnityEngine.Random.Range(_WorldBounds.min.x + 0.85f, _WorldBounds.max.x - 0.85f);
			y = UnityEngine.Random.Range(_WorldBounds.min.y + 0.85f, _WorldBounds.max.y - 0.85f);
			newPos = new Vector3(x, y, 0f);
		}
		Clod.transform.position = new Vector3(newPos.x, newPos.y, 1f);
		yield return base.Start();
		Singleton<TimerBarController>.Instance.SetBarColor(Color.white);
	}

	protected override void HandleFailure()
	{
		0.45f.Wait(delegate
		{
			Audio.PlayOneShot(SlashSFX);
		});
		0.05f.Wait(delegate
		{
			CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
		});
		base.HandleFailure();
	}

	protected override void HandleVictory()
	{
		Audio.PlayOneShot(CageLandingSFX);
		CutsceneAnimation.GetComponent<MeshRenderer>().enabled = true;
		base.HandleVictory();
	}

	private void Update()
	{
		if (_GameOver || _Paused || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
		{
			return;
		}
		if (Input.GetMouseButton(0))
		{
			_TargetPos = MainCamera.ScreenToWorldPoint(Input.mousePosition);
			_TargetPos.z = 0f;
			// Movement is at a constant speed along the normalised direction, not in proportion to
			// distance. For example, difficulty 3 moves 2.7 units per second.
			transform.position += (_TargetPos - transform.position).normalized * SpeedArray[Singleton<GameSequenceController>.Instance.Difficulty] * Time.deltaTime;
		}
	}

	private void OnTriggerStay2D(Collider2D collision)
	{
		if (!_GameOver && !_Paused)
		{
			// This timer is only ever added to, so separate short overlaps add up toward the
			// 0.5-second catch.
			_CaughtTimer += Time.deltaTime;
			if (_CaughtTimer >= 0.5f)
			{
				// _GameOver stops later stay events and Update movement during the tween and the
				// wait before Win.
				_GameOver = true;
				Singleton<TimerBarController>.Instance.Stop();
				Singleton<TimerBarController>.Instance.Hide();
				Audio.PlayOneShot(PsychoSpottedSFX);
				transform.DOMove(new Vector3(collision.transform.position.x, collision.transform.position.y, 0f), 0.3f).OnComplete(delegate
				{
					0.75f.Wait(delegate
					{
						Win();
					});
				});
			}
		}
	}
}
