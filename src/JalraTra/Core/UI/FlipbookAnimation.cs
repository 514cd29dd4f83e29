using UnityEngine;
using UnityEngine.UI;

namespace JalraTra.Core.UI
{
	/// <summary>
	/// A basic flipbook animation.
	/// </summary>
	public class FlipbookAnimation : MonoBehaviour
	{
		/// <summary>
		/// Definition for a basic flipbook animation without any parameters.
		/// </summary>
		public delegate void FlipbookAnimationDelegate();

		/// <summary>
		/// Sent when the flipbook animation is complete.
		/// </summary>
		public event FlipbookAnimationDelegate OnComplete;

		/// <summary>
		/// The number of frames per second that the animation runs at.
		/// This can be any positive integer. For standard 30 frames per second, set to 30.
		/// </summary>
		public int FramesPerSecond = 30;

		/// <summary>
		/// All the sprites used in playing the animation.
		/// </summary>
		public Sprite[] Sprites = new Sprite[] { };

		/// <summary>
		/// Starts at zero so the first Update always finds a difference and computes _SecondsPerFrame.
		/// </summary>
		int _FramesPerSecond = 0;
		int _CurrentFrame = 0;
		float _SecondsPerFrame = 0;
		float _CurrentTime = 0;
		SpriteRenderer _SpriteRenderer;
		Image _Image;

		/// <summary>
		/// Monobehaviour.
		/// </summary>
		void Start()
		{
			_SpriteRenderer = GetComponent<SpriteRenderer>();
			_Image = GetComponent<Image>();

			// Set the first frame...
			SetFrame(0);
		}

		/// <summary>
		/// Timer!
		/// </summary>
		void Update()
		{
			// Changing FramesPerSecond in the inspector takes effect the next frame. Zero gives an
			// infinite interval, so frames stop advancing.
			if (FramesPerSecond != _FramesPerSecond)
			{
				SetFrameRate(FramesPerSecond);
			}

			// Increment our current time.
			_CurrentTime += Time.deltaTime;

			// Move to the next sprite...
			if (_CurrentTime >= _SecondsPerFrame)
			{
				// Subtract the current time, so we keep an accurate frame rate.
				_CurrentTime -= _SecondsPerFrame;

				// Increment current frame...
				_CurrentFrame++;

				// Reset...
				if (_CurrentFrame >= Sprites.Length)
				{
					_CurrentFrame = 0;

					// Send an event that we're done...
					if (OnComplete != null) { OnComplete(); }
				}

				// Set our frame...
				SetFrame(_CurrentFrame);
			}
		}

		/// <summary>
		/// Sets the frame to a new sprite value.
		/// </summary>
		/// <param name="frameNumber"></param>
		void SetFrame(int frameNumber)
		{
			// Don't allow the frame number to be outside of the bounds.
			if (frameNumber < Sprites.Length)
			{
				// Set the sprite!
				Sprite newSprite = Sprites[frameNumber];
				SetSpriteRenderer(newSprite);
				SetImage(newSprite);
			}
		}

		/// <summary>
		/// Sets the sprite of the renderer, if we have one...
		/// </summary>
		/// <param name="newSprite"></param>
		void SetSpriteRenderer(Sprite newSprite)
		{
			if (_SpriteRenderer == null)
			{
				return;
			}

			_SpriteRenderer.sprite = newSprite;
		}

		/// <summary>
		/// Set the sprite of the image, if we have one...
		/// </summary>
		/// <param name="newSprite"></param>
		void SetImage(Sprite newSprite)
		{
			if (_Image == null)
			{
				return;
			}

			_Image.sprite = newSprite;
		}

		/// <summary>
		/// Sets the frame rate using frames per second. 
		/// </summary>
		/// <param name="newFramesPerSecond"></param>
		void SetFrameRate(int newFramesPerSecond)
		{
			_FramesPerSecond = newFramesPerSecond;
			// Example: 30 frames per second gives about 0.0333 seconds per frame.
			_SecondsPerFrame = 1f / _FramesPerSecond;
		}
	}
}
