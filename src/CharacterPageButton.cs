/*
 * A tab button that raises OnButtonClick with itself. An open page makes it non-interactive and
 * shows the on image, and a closed page makes it interactive and shows the off image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CharacterPageButton : MonoBehaviour 
{
	public delegate void CharacterPageButtonDelegate(CharacterPageButton characterPageButton);
	public event CharacterPageButtonDelegate OnButtonClick;

	private Button _CachedButton;
	
	[SerializeField]
	private GameObject _OnImage;
	[SerializeField]
	private GameObject _OffImage;

	void Start() 
	{
		AssignComponents();
	}

	public void OpenPage()
	{
		AssignComponents();

		_CachedButton.interactable = false;

		_OnImage.SetActive(true);
		_OffImage.SetActive(false);
	}

	public void ClosePage()
	{
		AssignComponents();

		_CachedButton.interactable = true;

		_OnImage.SetActive(false);
		_OffImage.SetActive(true);
	}

	public void HandleButtonClick() 
	{
		if (OnButtonClick != null)
		{
			OnButtonClick(this);
		}
	}

	/// <summary>
	/// Caches the Button on first use, so OpenPage and ClosePage work even before Start has run.
	/// </summary>
	private void AssignComponents() 
	{
		if (_CachedButton == null)
		{
			_CachedButton = GetComponent<Button>();
		}
	}
}
