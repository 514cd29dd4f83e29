/*
 * Shows a help overlay made of a root Image and its first child's Image, and hides it on any
 * click.
 */
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.UI;

public class HowToUse : Singleton<HowToUse>, UnityEngine.EventSystems.IPointerClickHandler
{
	private Sprite _Sprite;

	public bool IsShowing
	{
		get
		{
			// Visibility is the root Image's enabled flag, not whether the GameObject is active.
			return GetComponent<Image>().enabled;
		}
	}

	public void Show()
	{
		GetComponent<Image>().enabled = true;
		transform.GetChild( 0 ).GetComponent<Image>().enabled = true;

		// The sprite is loaded from Resources on the first Show only, then cached in _Sprite.
		if( _Sprite == null )
		{
			_Sprite = Resources.Load<Sprite>( "Sprites/HowToAndroid" );
			transform.GetChild( 0 ).GetComponent<Image>().sprite = _Sprite;
		}
	}

	public void Hide()
	{
		GetComponent<Image>().enabled = false;
		transform.GetChild( 0 ).GetComponent<Image>().enabled = false;
	}

	public void OnPointerClick (UnityEngine.EventSystems.PointerEventData data)
	{
		Hide();
	}
}
