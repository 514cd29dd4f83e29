/*
 * Pauses and resumes gameplay from an on-screen button. Show freezes time and audio and flags the
 * game sequence as paused, and Hide undoes this. Quitting fades to black first, then resumes time
 * and ends the sequence.
 */
using UnityEngine;
using JalraTra.Core.Common;
using UnityEngine.UI;
using JalraTra.Core.SceneManagement;
using Spine.Unity;

public class PauseController : Singleton<PauseController>
{
	public bool Visible { get; set; }

	public GameObject PauseContainer;
	public GameObject PauseButton;
	public SkeletonGraphic PauseAnim;
	public Button ContinueButton;
	public Button QuitButton;

	public void ShowPauseButton()
	{
		PauseButton.SetActive( true );
	}

	public void HidePauseButton()
	{
		PauseButton.SetActive( false );
	}

	public void Show()
	{
		Visible = true;
		PauseContainer.SetActive( true );

		GameSequenceController.Instance.Paused = true;
		Time.timeScale = 0;
		ContinueButton.interactable = true;
		QuitButton.interactable = true;

		// Time.timeScale is 0 at this point, so the animation must ignore it in order to play.
		PauseAnim.ignoreGlobalTimeScale = true;
		PauseAnim.AnimationState.SetAnimation( 0, "loading", false );

		SFXController.Instance.PauseAudio( true );
	}

	public void Hide()
	{
		GameSequenceController.Instance.Paused = false;
		PauseContainer.SetActive( false );
		Time.timeScale = 1;
		ContinueButton.interactable = false;
		Visible = false;

		SFXController.Instance.PauseAudio( false );
	}

	public void OnPausePressed()
	{
		Show();
		SFXController.Instance.PlayButtonSound();
	}

	/// <summary>
	/// Disabling the button first blocks repeated fades; Show re-enables it the next time the menu
	/// opens, while Hide does not.
	/// </summary>
	public void OnQuitPressed()
	{
		QuitButton.interactable = false;
		FadeController.Instance.FadeToBlack( () => 
		{
			Hide();
			HidePauseButton();
			GameSequenceController.Instance.StopFaster();
			GameSequenceController.Instance.Quit();
		} );
	}
}
