/*
 * Runs a timed pick-the-food minigame. A hand sweeps back and forth over a row of food slots
 * chosen by difficulty, and a tap picks the item under the hand. Start fills each slot with a
 * random food sprite, then marks the required number of items rotten before the base start runs.
 * Picking a good item sets a matching victory animation and wins; picking a rotten one sets a
 * failure animation and fails. On timeout, the first rotten item names the failure animation.
 */
using System.Collections;
using System.Collections.Generic;
using JalraTra.Core.Common;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Lax2SceneController : MiniGame, IPointerDownHandler
{
	public Transform Hand;
	public Sprite[] FoodImages;
	public Sprite[] RottenImages;
	
	[Header("SFX")]
	public AudioClip GoodSFX;
	public AudioClip BadSFX, FoodKicksSFX, LaxGulpSFX, BarfFallSFX;
	
	private int _Index;
	
	/// <summary>
	/// Rotten items required for each difficulty index from 0 to 5; FoodSlots also needs an entry
	/// for every index used.
	/// </summary>
	public static int[] RottenCount = new int[] { 1, 2, 2, 3, 3, 4 };
	public List<FoodSlot> FoodSlots = new List<FoodSlot>();
	private FoodSlot _ActiveSlots;
	
	private Vector3 _HandPos = Vector3.zero;
	private float _Direction = 1;
	
	private AudioSource _Audio;
	
	public override float TimeLimit { get { return 6; } }
	
	/***** MONOBEHAVIOURS *****/
	
	protected override IEnumerator Start()
	{
		_ActiveSlots = FoodSlots[GameSequenceController.Instance.Difficulty];
		
		_HandPos = Hand.position;
		// The hand starts over the first slot and keeps its original y and z.
		_HandPos.x = _ActiveSlots.Slots[0].position.x;
		
		_Audio = GetComponent<AudioSource>();
		
		int rottenCount = 0;
		int rottable = 0;
		for(int j = 0; j < _ActiveSlots.Slots.Count; j++)
		{
			_ActiveSlots.Slots[j].gameObject.SetActive(true);
			Lax2FoodItem item = _ActiveSlots.Slots[j].gameObject.AddComponent<Lax2FoodItem>();
			item.SR = _ActiveSlots.Slots[j].gameObject.AddComponent<SpriteRenderer>();
			
			// The range is 0 to 5 inclusive. Sprite 5 has no rotten variant, so it can never be
			// made rotten; it is drawn only while the slots left can still hold the rotten count.
			int foodIndex = Random.Range(0, _ActiveSlots.Slots.Count - j > RottenCount[GameSequenceController.Instance.Difficulty] - rottable ? 6 : 5);
			// For example, with 5 slots and 4 rotten needed, slot 0 may draw sprite 5; if it does,
			// rottable stays 0, the test 4 > 4 fails at slot 1, and every later slot draws from 0
			// to 4.
			if(foodIndex < 5)
				rottable++;
			
			item.FoodSprite = FoodImages[foodIndex];
			item.SR.sprite = item.FoodSprite;
			
			if(foodIndex < 5)
				item.RottenSprite = RottenImages[foodIndex];
			else
				item.RottenSprite = null;
		}
		
		// The loop keeps sweeping with a 50% chance per eligible item until the required count is
		// met; an item already rotten is passed over on a later sweep.
		while(rottenCount < RottenCount[GameSequenceController.Instance.Difficulty])
		{
			for(int j = 0; j < _ActiveSlots.Slots.Count; j++)
			{
				if(rottenCount >= RottenCount[GameSequenceController.Instance.Difficulty])
					break;
			
				Lax2FoodItem item = _ActiveSlots.Slots[j].GetComponent<Lax2FoodItem>();
				
				if(item.FoodSprite == FoodImages[5] || item.Rotten)
					continue;
				
				float rnd = Random.value;
				if(rnd < 0.5f)
				{
					item.SetRotten();
					rottenCount++;
				}
				
			}
		}
		
		Hand.position = _HandPos;
		
		_Index = 1;
		
		yield return base.Start();
	}
	
	private void Update()
	{
		if(_GameOver || _Paused || ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing) return;
		
		// The hand moves 5 world units per second and reverses once it reaches or passes the x of
		// the first or last slot.
		_HandPos.x += Time.deltaTime * _Direction * 5;
		if(_HandPos.x >= _ActiveSlots.Slots[_ActiveSlots.Slots.Count-1].position.x)
			_Direction = -1;
		if(_HandPos.x <= _ActiveSlots.Slots[0].position.x)
			_Direction = 1;
		
		Hand.position = _HandPos;
	}
	
	/***** PUBLIC FUNCTIONS *****/
	
	public void OnPointerDown(PointerEventData eventData)
	{
		if(_GameOver || _Paused || ScoreScreenController.Instance.IsVisible || GameSequenceController.Instance.FasterShowing) return;
		
		float handX = Hand.position.x;
		
		Lax2FoodItem food = null;
		for(int i = 0; i < _ActiveSlots.Slots.Count; i++)
		{
			var item = _ActiveSlots.Slots[i].GetComponent<Lax2FoodItem>();
			// A tap hits an item when the hand's x lies within that sprite's horizontal bounds;
			// the first match in slot order is taken, and a tap that falls between items does
			// nothing.
			if(handX >= item.transform.position.x - item.SR.bounds.extents.x)
			{
				if(handX <= item.transform.position.x + item.SR.bounds.extents.x)
				{
					food = item;
					break;
				}
			}
		}

		if(food == null) return;
		
		if(food.Rotten)
		{
			_Audio.PlayOneShot(BadSFX);
			// The animation suffix is the text after the last underscore in the sprite name.
			FailureAnimation = "Negative_" + food.RottenSprite.name.Substring(food.RottenSprite.name.LastIndexOf('_') + 1);
			Fail();
		}
		else
		{
			_Audio.PlayOneShot(GoodSFX);
			VictoryAnimation = "Positive_" + food.FoodSprite.name.Substring(food.FoodSprite.name.LastIndexOf('_') + 1);
			Win();
		}
	}
	
	protected override void HandleVictory()
	{
		0.65f.Wait(()=>{
			_Audio.PlayOneShot(FoodKicksSFX);
		});
		
		1.7f.Wait(()=>{
			_Audio.PlayOneShot(LaxGulpSFX);
		});
		
		base.HandleVictory();
	}
	
	protected override void HandleFailure()
	{
		1f.Wait(()=>{
			_Audio.PlayOneShot(LaxGulpSFX);
		});
		
		1.75f.Wait(()=>{
			_Audio.PlayOneShot(BarfFallSFX);
		});

		base.HandleFailure();
	}
	
	protected override void HandleTimeOut()
	{
		Lax2FoodItem item = null;
		
		// Every entry in RottenCount is at least 1, so Start has marked at least one item rotten
		// and item is set by this loop.
		for(int j = 0; j < _ActiveSlots.Slots.Count; j++)
		{
			Lax2FoodItem food = _ActiveSlots.Slots[j].GetComponent<Lax2FoodItem>();
			if(!food.Rotten) continue;
			item = food;
			break;
		}
		
		FailureAnimation = "Negative_" + item.RottenSprite.name.Substring(item.RottenSprite.name.LastIndexOf('_') + 1);
		
		base.HandleTimeOut();
	}
	
	/***** SERIALIZABLE CLASSES *****/
	
	[System.Serializable]
	public class FoodSlot
	{
		public List<Transform> Slots;
	}
}
