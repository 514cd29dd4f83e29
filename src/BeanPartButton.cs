/*
 * A selectable part entry that raises OnButtonClick with itself when HandleButtonClick runs, and
 * shows a glow image while selected.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeanPartButton : BeanPartElement 
{
	public delegate void AttireButtonDelegate(BeanPartButton attireButton);
	public event AttireButtonDelegate OnButtonClick;

	[SerializeField]
	private Image _Glow;

	public void HandleButtonClick() 
	{
		if (OnButtonClick != null)
		{
			OnButtonClick(this);
		}
	}

	public void SetSelected(bool selected)
	{
		_Glow.gameObject.SetActive(selected);
	}
}
