/*
 * Pins this object to an anchor point of an orthographic camera's view and recomputes the position
 * every frame, in edit mode too. The view's half-extents come from orthographicSize and the screen
 * size. Offset is added in world units or as a fraction of the full view, and the result is
 * shifted by the camera's position on each anchored axis.
 */
using UnityEngine;
using UnityEngine.Assertions;

[ExecuteInEditMode]
public class CameraAnchor : MonoBehaviour 
{
	public enum ScreenAnchor
	{
		TopLeft 		= 0x0, 	TopCenter 	= 0x1, 	TopRight 		= 0x2,
		MiddleLeft 		= 0x3, 	MiddleCenter 	= 0x4, 	MiddleRight 	= 0x5,
		BottomLeft 		= 0x6, 	BottomCenter 	= 0x7, 	BottomRight 	= 0x8
	}
	public ScreenAnchor Anchor 		= ScreenAnchor.MiddleCenter;
	public Vector2 Offset;
	public bool RelativeOffset;
	public bool AnchorX 			= true;
	public bool AnchorY 			= true;

	[SerializeField]
	private Camera _CameraToAnchor;
	private Transform _CacheTransform;

	public Camera Camera { get { return _CameraToAnchor; } set { _CameraToAnchor = value; } }

	void Start()
	{
		_CacheTransform = transform;

		if (_CameraToAnchor)
		{
			Camera = _CameraToAnchor;
		}

		SetPosition();
	}

	void Update()
	{
		Camera = _CameraToAnchor;
		SetPosition();
	}

	private void SetPosition()
	{
		if (_CameraToAnchor)
		{
			if (_CameraToAnchor.orthographic == false)
			{
				Debug.LogWarning("CameraAnchor::SetPosition(void): Camera assigned is not Orthographic.");
				return;
			}

			float height 	= Screen.height;
			float width 	= Screen.width;

			// This is world units per pixel, since orthographicSize is half the view height. A
			// 1080-pixel screen with size 5 gives 5 / 540 ≈ 0.00926.
			float unitScale = _CameraToAnchor.orthographicSize / (height * 0.5f);

			float positionX = _CacheTransform.position.x;
			float positionY = _CacheTransform.position.y;

			// These are the half-extents in world units; at 1920x1080 with size 5 they are about
			// 8.89 and 5.
			float widthView = width 	* 0.5f * unitScale;
			float heightView = height 	* 0.5f * unitScale;

			float cameraPositionX = _CameraToAnchor.transform.position.x;
			float cameraPositionY = _CameraToAnchor.transform.position.y;

			// With RelativeOffset set, Offset is a fraction of the full view, so an Offset.x of
			// 0.1 in that view moves about 1.78 units; otherwise Offset is in world units.
			float sizeOffsetX = Offset.x * (RelativeOffset ? (widthView * 2.0f) 	: 1.0f);
			float sizeOffsetY = Offset.y * (RelativeOffset ? (heightView * 2.0f) 	: 1.0f);

			// Each case sets only the enabled axes. A disabled axis keeps its current value, and
			// the camera's position is not added to it below.
			switch (Anchor)
			{
				case ScreenAnchor.TopLeft:

					if (AnchorX) positionX 		= -widthView + sizeOffsetX;
					if (AnchorY) positionY 		= heightView + sizeOffsetY;
					break;

				case ScreenAnchor.MiddleLeft:

					if (AnchorX) positionX 		= -widthView + sizeOffsetX;
					if (AnchorY) positionY 		= sizeOffsetY;
					break;

				case ScreenAnchor.BottomLeft:

					if (AnchorX) positionX 		= -widthView + sizeOffsetX;
					if (AnchorY) positionY 		= -heightView + sizeOffsetY;
					break;

				case ScreenAnchor.TopCenter:

					if (AnchorX) positionX 		= sizeOffsetX;
					if (AnchorY) positionY 		= heightView + sizeOffsetY;
					break;

				case ScreenAnchor.MiddleCenter:

					if (AnchorX) positionX 		= sizeOffsetX;
					if (AnchorY) positionY 		= sizeOffsetY;
					break;

				case ScreenAnchor.BottomCenter:

					if (AnchorX) positionX 		= sizeOffsetX;
					if (AnchorY) positionY 		= -heightView + sizeOffsetY;
					break;

				case ScreenAnchor.TopRight:

					if (AnchorX) positionX 		= widthView + sizeOffsetX;
					if (AnchorY) positionY 		= heightView + sizeOffsetY;
					break;

				case ScreenAnchor.MiddleRight:

					if (AnchorX) positionX 		= widthView + sizeOffsetX;
					if (AnchorY) positionY 		= sizeOffsetY;
					break;

				case ScreenAnchor.BottomRight:

					if (AnchorX) positionX 		= widthView + sizeOffsetX;
					if (AnchorY) positionY 		= -heightView + sizeOffsetY;
					break;	
			}
			if (AnchorX) positionX += cameraPositionX;
			if (AnchorY) positionY += cameraPositionY;

			Vector3 newPosition = new Vector3(positionX, positionY, _CacheTransform.position.z);

			// The position is written only when it changes, so a frame where nothing moved leaves
			// the transform alone.
			if (_CacheTransform.position != newPosition)
			{
				_CacheTransform.position = newPosition;
			}
		}
		else
		{
			Debug.LogWarning("CameraAnchor::SetPosition(void): No camera assigned.");
		}
	}
}
