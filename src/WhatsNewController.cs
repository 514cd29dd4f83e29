/*
 * Closes the what's-new panel and saves whether it should appear again, based on the don't-show
 * toggle. Subclasses extend TakeMeThere to navigate after closing.
 */
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.UI;

public class WhatsNewController : MonoBehaviour {
	public Toggle DontShow;

	public void Close()
	{
		gameObject.SetActive( false );
		// A checked toggle saves ShowWhatsNew as false.
		GameSaveManager.Instance.ShowWhatsNew = !DontShow.isOn;
		GameSaveManager.Instance.Save();
	}

	public virtual void TakeMeThere()
	{
		Close();
	}
}
