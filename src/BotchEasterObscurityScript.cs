/*
 * Makes one draggable sprite that belongs to a BotchEasterController. SetData assigns the sprite,
 * adds a trigger PolygonCollider2D, subscribes to the controller's start and end events and
 * rewinds the supplied intro tween. When the game starts, the tween plays and its completion calls
 * the controller's GameStart; when the game ends, the object destroys itself. Pointer drags move
 * the object with the cursor, and a press plays a sound chosen from the sprite's name.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.EventSystems;

public class BotchEasterObscurityScript : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IEventSystemHandler
{
	private BotchEasterController _Controller;
	private SpriteRenderer _Renderer;
	private Tween _StartTween;
	private bool _PointerDown;
	private Vector3 _EndPoint;
	private Vector3 _GrabOffset;

	public void SetData(BotchEasterController controller, Sprite sprite, Tween startTween)
	{
		_Controller = controller;
		// The sprite is set before the collider is added, so the PolygonCollider2D can take its
		// outline from that sprite; a collider is needed for pointer raycasts to hit this object.
		_Renderer = GetComponent<SpriteRenderer>();
		_Renderer.sprite = sprite;
		_Controller.OnGameStart += HandleGameStart;
		_Controller.OnGameEnd += HandleGameEnd;
		Collider2D collider2D = gameObject.AddComponent<PolygonCollider2D>();
		collider2D.isTrigger = true;
		_StartTween = startTween;
		// Rewind(true) sends the tween back to its start, so the object stays in its pre-intro
		// pose until HandleGameStart plays it.
		_StartTween.Rewind(true);
	}

	public void RefreshView()
	{
		if (_Controller.CanPlay)
		{
		}
	}

	public void HandleGameStart()
	{
		// Unsubscribing first makes this handler run at most once, even if the event fires again.
		_Controller.OnGameStart -= HandleGameStart;
		if (_StartTween != null)
		{
			_StartTween.Play().OnComplete(_Controller.GameStart);
		}
	}

	public void HandleGameEnd()
	{
		_Controller.OnGameEnd -= HandleGameEnd;
		Object.Destroy(gameObject);
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		_PointerDown = true;
		// Keeps the point where the pointer grabbed the object, with z zeroed so depth never
		// changes. OnDrag subtracts this offset, so the object does not jump to centre itself on
		// the cursor.
		_GrabOffset = _Controller.SceneCamera.ScreenToWorldPoint(eventData.position) - transform.position;
		_GrabOffset.z = 0f;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		// Checks run on the lowercased name, in order, and the first match wins. "rock1" needs an
		// exact match while the others are substring tests, and a name matching none of them plays
		// nothing.
		string spriteName = _Renderer.sprite.name.ToLower();
		if (spriteName == "rock1")
		{
			_Controller.OneShotAudio.PlayOneShot(_Controller.BoulderSFX);
		}
		else if (spriteName.Contains("botch_rock") || spriteName.Contains("rock2") || spriteName.Contains("acorn"))
		{
			_Controller.OneShotAudio.PlayOneShot(_Controller.StoneAcornSFX);
		}
		else if (spriteName.Contains("leaf") || spriteName.Contains("flower") || spriteName.Contains("pinecone"))
		{
			_Controller.OneShotAudio.PlayOneShot(_Controller.LeafFlowerPineconeSFX);
		}
		else if (spriteName.Contains("log"))
		{
			_Controller.OneShotAudio.PlayOneShot(_Controller.LogSFX);
		}
		else if (spriteName.Contains("stick"))
		{
			_Controller.OneShotAudio.PlayOneShot(_Controller.StickSFX);
		}
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		_PointerDown = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		if (_PointerDown)
		{
			Vector3 pointerPos = _Controller.SceneCamera.ScreenToWorldPoint(eventData.position);
			// Keeps the object's own depth, so dragging moves it only in x and y.
			pointerPos.z = transform.position.z;
			transform.position = pointerPos - _GrabOffset;
		}
	}
}
