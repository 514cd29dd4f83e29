/*
 * A straight or corner slot, complete once its assigned box is connected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Dimwit2Slot : MonoBehaviour
{
	public enum SlotType
	{
		Straight,
		Corner
	}

	public SlotType Type;
	public Dimwit2Box Box { get; set; }

	public bool Complete
	{
		get
		{
			return Box.Connected;
		}
	}
}
