/*
 * Runs the credits screen as a chain of tweens. Show swaps the options menu for the credits panel
 * and fades the panel in. It then scrolls the credits image upward, fades in a splash image, and
 * plays a single Spine animation that turns itself off when it completes. Hide kills the scroll
 * and splash tweens and restores the options menu, and IsShowing reports which of the two calls
 * was made last.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class CreditsScroller : MonoBehaviour 
{
	public GameObject	Credits;
	public GameObject	Options;
	public GameObject	BackButton;
	public GameObject	MenuBackButton;

	public Image		CreditsSplash;
	public SkeletonGraphic Psycho;

	public float		Speed = 2f;

	private bool		_IsShowing;

	public bool IsShowing
	{
		get { return _IsShowing; }
	}

	public void Show()
	{
		MenuBackButton.SetActive( false );
		Options.SetActive( false );
		BackButton.SetActive( true );
		Credits.SetActive( true );

		CreditsSplash.color = new Color( 1f, 1f, 1f, 0 );
		Credits.GetComponent<CanvasGroup>().alpha = 0f;
		
		// The alpha was set to 0 just above, so each Show fades in from fully transparent over
		// 0.75 seconds.
		Credits.GetComponent<CanvasGroup>().DOFade( 1f, 0.75f );
		// Any running tweens are killed before the positions are reset, so a second Show restarts
		// the scroll instead of stacking a new tween on top of the old one.
		Credits.GetComponent<RectTransform>().DOKill();
		Credits.transform.Find( "Image - Credits" ).GetComponent<RectTransform>().DOKill();
		Credits.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0f, 0f );
		// The child is found by the name "Image - Credits", so renaming it in the hierarchy breaks
		// Show and Hide.
		Credits.transform.Find( "Image - Credits" ).GetComponent<RectTransform>().anchoredPosition = new Vector2( -162, 2603f);
		// Scrolls linearly from y 2603 to y 5270 over 15 seconds, which is 2667 units at about 178
		// units per second. The splash fade only starts when this tween finishes.
		Credits.transform.Find( "Image - Credits" ).GetComponent<RectTransform>().DOAnchorPosY( 5270f, 15f, false )
			.SetEase( Ease.Linear ).OnComplete( () =>
			{
				CreditsSplash.DOFade( 1f, 1f ).OnComplete( () =>
				{
					Psycho.gameObject.SetActive( true );
					var trackEntry = Psycho.AnimationState.SetAnimation( 0, Psycho.startingAnimation, false );
					// Rewinding to time 0 and forcing an update and a world transform poses the
					// skeleton on its first frame before it is rendered.
					trackEntry.Time = 0f;
					Psycho.Update( 0.01f );
					Psycho.Skeleton.UpdateWorldTransform();
					// The Complete handler is attached only after the animation has started. With
					// looping off it fires once, at the end of the single play.
					Psycho.AnimationState.Complete += PsychoAnimComplete;
				} );
			} );

		_IsShowing = true;
	}

	private void PsychoAnimComplete( Spine.AnimationState state, int trackIndex, int loopCount )
	{
		// Unsubscribing here means each Show leaves at most one handler attached for its own run.
		Psycho.AnimationState.Complete -= PsychoAnimComplete;
		Psycho.gameObject.SetActive( false );
	}

	public void BackButtonPressed()
	{
		Singleton<SFXController>.Instance.PlayButtonSound();
		Hide();
	}

	public void Hide()
	{
		// Killing both tweens stops their OnComplete callbacks, so the splash and the animation
		// never start after the credits are hidden.
		Credits.transform.Find( "Image - Credits" ).GetComponent<RectTransform>().DOKill();
		CreditsSplash.DOKill();
		Credits.SetActive( false );
		Options.SetActive( true );
		BackButton.SetActive( false );

		MenuBackButton.SetActive( true );

		_IsShowing = false;
	}
}
