/*
 * Groups sub-pages with the buttons that open them, plus an optional ExtraSet, and works as a tab
 * group in which opening one sub-page closes the others. Awake drops incomplete pairs, subscribes
 * to each button's click and each page's manual close, and starts everything closed. OpenPage
 * activates the page and opens the first sub-page.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CharacterPage : MonoBehaviour 
{
	public enum PageType
	{
		None, Face, Clothing, Tattoo, Skills
	}

	public PageType Type;

	public ExtraSet ExtraSet;

	[Serializable]
	public struct CharacterSubPagePair
	{
		public SubPage Page;
		public CharacterSubPageButton Button;
	}

	public List<CharacterSubPagePair> CharacterSubPages = new List<CharacterSubPagePair>();

	private void Awake()
	{
		if(ExtraSet != null)
		{
			ExtraSet.ClosePage();
		}

		for(int i = 0; i < CharacterSubPages.Count; ++i)
		{
			CharacterSubPagePair pagePair = CharacterSubPages[i];

			// An invalid pair is removed inside the loop, and the index steps back so the pair
			// that shifts into its slot is not skipped.
			if(pagePair.Page == null || pagePair.Button == null)
			{
				Debug.LogError("CharacterPage::Start(void): CharacterSubPagePair is missing a CharacterSubPage or CharacterSubPageButton.");

				CharacterSubPages.RemoveAt(i);
				--i;

				continue;
			}

			pagePair.Button.OnButtonClick 	+= HandleSubPageButtonClick;
			pagePair.Page.OnManualClose 	+= HandleSubPageManualClose;

			pagePair.Page.ClosePage();
		}
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		for (int i = 0; i < CharacterSubPages.Count; ++i)
		{
			CharacterSubPages[i].Button.OnButtonClick -= HandleSubPageButtonClick;
		}
	}

	public void OpenPage()
	{
		gameObject.SetActive(true);

		if(CharacterSubPages.Count > 0)
		{
			// The first sub-page opens through the click handler, which also closes every other
			// pair.
			HandleSubPageButtonClick(CharacterSubPages[0].Button);
		}

		if(ExtraSet != null)
		{
			ExtraSet.OpenPage();
		}
	}

	public void ClosePage()
	{
		gameObject.SetActive(false);

		for(int i = 0; i < CharacterSubPages.Count; ++i)
		{
			CharacterSubPages[i].Page.ClosePage();
			CharacterSubPages[i].Button.ClosePage();
		}

		if(ExtraSet != null)
		{
			ExtraSet.ClosePage();
		}
	}

	public void ClearSubpages()
	{
		for (int i = 0; i < CharacterSubPages.Count; ++i)
		{
			CharacterSubPages[i].Page.ClearButtons();
		}
	}

	public void ApplyFilter(string filter)
	{
		for (int i = 0; i < CharacterSubPages.Count; ++i)
		{
			// Only sub-pages whose own object is active receive the filter.
			if (CharacterSubPages[i].Page.gameObject.activeSelf)
			{
				CharacterSubPages[i].Page.ApplyFilter(filter);
			}
		}
	}

	private void HandleSubPageButtonClick(CharacterSubPageButton characterSubPageButton)
	{
		for(int i = 0; i < CharacterSubPages.Count; ++i)
		{
			CharacterPage.CharacterSubPagePair pagePair = CharacterSubPages[i];

			if (pagePair.Button == characterSubPageButton)
			{
				pagePair.Button.OpenPage();
				pagePair.Page.OpenPage();
			}
			else
			{
				pagePair.Button.ClosePage();
				pagePair.Page.ClosePage();
			}
		}
	}

	/// <summary>
	/// When the user closes a sub-page, the ExtraSet is shown again.
	/// </summary>
	private void HandleSubPageManualClose(SubPage characterSubPage)
	{
		if(ExtraSet != null)
		{
			ExtraSet.OpenPage();
		}
	}
}
