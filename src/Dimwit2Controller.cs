/*
 * Runs a wire-puzzle minigame. Start activates the container for the current difficulty, finds
 * every Dimwit2Slot, puts a straight or corner Dimwit2Box in each one and gives it a random
 * quarter-turn rotation that is not already connected. Update counts the slots reporting Complete
 * and wins once all of them do. Victory and failure each schedule their own sounds, and failure
 * also shows the fire.
 */
using System.Collections;
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;

public class Dimwit2Controller : MiniGame
{
	public Dimwit2Box StraightBoxPrefab;

	public Dimwit2Box CornerBoxPrefab;

	public GameObject[] DifficultyContainers;

	public GameObject FailureFire;

	public AudioSource Audio;

	[Header("SFX")]
	public AudioClip RotateSFX;

	public AudioClip LightBulbBurstSFX;

	public AudioClip PanelShutSFX;

	public AudioClip HandPatsSFX;

	public AudioClip FireSFX;

	public AudioClip ZapSFX;

	private Dimwit2Slot[] _Slots;

	public override float TimeLimit => 8f;

	protected override IEnumerator Start()
	{
		DifficultyContainers[Singleton<GameSequenceController>.Instance.Difficulty].SetActive(value: true);
		FailureFire.SetActive(value: false);
		// FindObjectsOfType returns only active objects, so activating the difficulty container
		// first is what brings its slots into this search.
		_Slots = Object.FindObjectsOfType<Dimwit2Slot>();
		for (int i = 0; i < _Slots.Length; i++)
		{
			if (_Slots[i].Type == Dimwit2Slot.SlotType.Straight)
			{
				_Slots[i].Box = Object.Instantiate(StraightBoxPrefab);
				_Slots[i].Box.transform.parent = _Slots[i].transform;
				_Slots[i].Box.transform.localPosition = Vector3.zero;
			}
			else
			{
				_Slots[i].Box = Object.Instantiate(CornerBoxPrefab);
				_Slots[i].Box.transform.parent = _Slots[i].transform;
				_Slots[i].Box.transform.localPosition = Vector3.zero;
			}
			_Slots[i].Box.Controller = this;
			int quarterTurns = Random.Range(0, 4);
			_Slots[i].Box.transform.rotation = Quaternion.Euler(0f, 0f, quarterTurns * 90);
			// Rerolls the quarter turn until the box starts disconnected, for example 3 turns
			// gives 270 degrees. The test is a physics overlap check at the new rotation.
			while (_Slots[i].Box.IsConnected())
			{
				quarterTurns = Random.Range(0, 4);
				_Slots[i].Box.transform.rotation = Quaternion.Euler(0f, 0f, quarterTurns * 90);
			}
		}
		yield return base.Start();
	}

	private void Update()
	{
		if (!_GameOver && _Slots != null)
		{
			int completeSlots = 0;
			for (int i = 0; i < _Slots.Length; i++)
			{
				if (_Slots[i].Complete)
				{
					completeSlots++;
				}
			}
			// The >= comparison also holds with zero slots, which wins at once.
			if (completeSlots >= _Slots.Length)
			{
				// Setting _GameOver at once keeps later frames from triggering the win again
				// during the 0.5 delay.
				_GameOver = true;
				0.5f.Wait(delegate
				{
					Win();
				});
			}
		}
	}

	protected override void HandleVictory()
	{
		0.25f.Wait(delegate
		{
			Audio.PlayOneShot(PanelShutSFX);
		});
		0.5f.Wait(delegate
		{
			Audio.PlayOneShot(HandPatsSFX);
		});
		FailureFire.SetActive(value: false);
		base.HandleVictory();
	}

	protected override void HandleFailure()
	{
		Audio.PlayOneShot(ZapSFX);
		0.75f.Wait(delegate
		{
			Audio.PlayOneShot(LightBulbBurstSFX);
			Audio.PlayOneShot(FireSFX);
		});
		0.55f.Wait(delegate
		{
			FailureFire.SetActive(value: true);
		});
		base.HandleFailure();
	}
}
