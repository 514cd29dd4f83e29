/*
 * Drives one draggable egg: pressing it marks it held, hides its mask and plays the pickup sound,
 * and RefreshView, called each frame by the controller, steps it toward the pointer while it is
 * farther than EggDragRestrainingOrder. SetData must run first; it hooks HandleDestroy to
 * OnGameEnd and adds a trigger collider. HandleDestroy fades the egg out and then reports its
 * type, failing the game for a bad egg or winning if CheckForWin holds for a good one.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class LaxEasterEggScript : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public enum EggType
	{
		Good,
		Bad,
		/// <summary>
		/// Length counts the real types and serves as the exclusive upper bound for random picks.
		/// </summary>
		Length
	}

	public EggType Type { get; private set; }

	[SerializeField]
	private SpriteRenderer _Renderer;
	[SerializeField]
	private SpriteRenderer _MaskSprite;
	private LaxEasterController _Controller;
	private bool _PointerDown;
	private bool _IsAlive;
	public bool _IsProcessing;
	private Vector3 _EndPoint;
	private float _EndFadeDuration = 0.5f;

	public bool IsAlive { get { return _IsAlive; } }

	public void SetData(LaxEasterController controller, EggType type, Sprite sprite, float endFadeDuration)
	{
		_Controller = controller;
		Type = type;
		_IsAlive = true;
		_Renderer.sprite = sprite;
		_EndFadeDuration = endFadeDuration;
		// Each call adds another subscription and another collider, so SetData is meant to run
		// once per egg.
		_Controller.OnGameEnd += HandleDestroy;
		var col = gameObject.AddComponent<PolygonCollider2D>();
		col.isTrigger = true;
	}

	public void RefreshView()
	{
		if (_Controller == null)
		{
			return;
		}
		if (_Controller.CanPlay && _IsAlive)
		{
			if (_PointerDown)
			{
				// #2358, 3-6-18
				// Auto lerp is a backup plan, assuming that OnPointerUp is still a thing. But might be changed in the future, so we should outright use this instead
				_EndPoint = _Controller.SceneCamera.ScreenToWorldPoint(Input.mousePosition);
			}
			else
			{
				// With no pointer held the target is the egg's own position, so the distance is
				// zero and it stays put.
				_EndPoint = transform.position;
			}

			var dist = Vector3.Distance(transform.position, _EndPoint);
			if (dist > _Controller.EggDragRestrainingOrder)
			{
				// LerpUnclamped from zero with t = deltaTime is just the speed vector times
				// deltaTime, e.g. speed 50 at 0.02 per frame moves the egg 1 unit.
				var delta = Vector3.LerpUnclamped(Vector3.zero, _Controller.EggDragSpeed * (_EndPoint - transform.position).normalized, Time.deltaTime);
				delta.z = 0;
				transform.position = _Controller.ClampToCameraBounds(transform.position + delta);

			}
		}
	}

	public void HandleDestroy()
	{
		// The alive flag makes this run once, even if OnGameEnd and another path both call it.
		if (_IsAlive)
		{
			Destroy(_MaskSprite.gameObject);
			_Controller.OnGameEnd -= HandleDestroy;
			_IsAlive = false;
			// The game result is reported only after the fade finishes, and the egg object is
			// destroyed last.
			_Renderer.DOFade(0f, _EndFadeDuration).OnComplete(() =>
			{
				switch (Type)
				{
					case EggType.Bad:
						{
							_Controller.Fail();
						}
						break;
					case EggType.Good:
						{
							if (_Controller.CheckForWin())
							{
								_Controller.Win();
							}
						}
						break;
				}
				Destroy(gameObject);
			});
		}
	}
	
	public void OnPointerDown(PointerEventData eventData)
	{
		_PointerDown = true;
		if (_MaskSprite != null)
		{
			_MaskSprite.gameObject.SetActive(false);
		}
		_Controller.OneShotAudio.PlayOneShot(_Controller.EggPickupSFX);
    }
  
	public void OnPointerUp(PointerEventData eventData)
	{
		_PointerDown = false;
		if(_MaskSprite != null)
		{
			_MaskSprite.gameObject.SetActive(true);
		}
	}
}
