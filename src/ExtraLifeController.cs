/*
 * Shows a one-time extra-life offer, closes it, and records whether a rewarded video earned the
 * life. Show works only while AdAvailable is set, and it clears that flag, so each ad gives one
 * offer. Watching asks the ad SDK for a video, and SDKVideoBackLive marks the reward and hides the
 * panel.
 */
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;
using DG.Tweening;

public class ExtraLifeController : Singleton<ExtraLifeController> {
	public GameObject		Container;

	public Button			WatchButton;
	public Button			NoThanksButton;

	public Animation		BubbleAnim;

	public GameObject		WatchVideoButton = null;

	public bool Visible { get; set; }
	public bool EarnedExtraLife { get; set; }

	public bool AdAvailable { get; set; }

	public void Show()
	{
		// When no ad is available the panel stays hidden and EarnedExtraLife keeps its previous
		// value.
		if( !AdAvailable )
			return;

		EarnedExtraLife = false;
		WatchButton.interactable = true;
		NoThanksButton.interactable = true;
		float adTimeBefore = UnityEngine.Random.value;
		AdAvailable = false;
		Container.SetActive(true);

		Visible = true;

		BubbleAnim.Play("SpeechBubbleIntro");
	}

	public void Hide()
	{
		// The buttons are disabled at once, so no click lands during the half-second outro before
		// the container is deactivated.
		WatchButton.interactable = false;
		NoThanksButton.interactable = false;

		BubbleAnim.Play("SpeechBubbleOutro");

		DOTweenExtensions.Wait( 0.5f, () =>
		{
			Container.SetActive( false );
			Visible = false;
		} );
	}

	public void OnWatchAd()
	{
		WatchVideoButton.GetComponent<Button>().enabled = false;
		// The reward does not arrive here. It comes later through SDKVideoBackLive.
		SDKAdaptController.instance.SDKVideoShow( "CommonLive" );
	}

	public void SDKVideoBackLive()
	{
		Instance_OnReceivedReward();
	}

	void Instance_OnReceivedReward() {
		EarnedExtraLife = true;
		Hide();
	}

	void Instance_OnAdAvailable()
	{
		WatchButton.interactable = true;
	}
	
	
}
