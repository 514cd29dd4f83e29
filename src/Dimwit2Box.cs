/*
 * Makes one rotatable wire box for Dimwit2Controller. A click turns it 90 degrees clockwise over
 * 0.125 seconds, ignoring clicks until the turn ends. Each frame, a small circle at each of its
 * two junction points looks for a collider tagged "Goal": the matching wire end is hidden when a
 * Goal is found and shown when nothing is found. Connected is true only when both junctions find a
 * Goal, and IsConnected runs the same test on demand without touching the wire ends.
 */
using DG.Tweening;
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.EventSystems;

public class Dimwit2Box : MonoBehaviour, IPointerClickHandler, IEventSystemHandler
{
	public GameObject[] JunctionPoints;

	public GameObject[] WireEnds;

	public Dimwit2Controller Controller;

	private bool _Connected;

	private bool _Rotating;

	public bool Connected => _Connected;

	private void Update()
	{
		if (Singleton<GameSequenceController>.Instance.Paused || Singleton<ScoreScreenController>.Instance.IsVisible)
		{
			return;
		}
		Collider2D firstHit = Physics2D.OverlapCircle(JunctionPoints[0].transform.position, 0.3f);
		Collider2D secondHit = Physics2D.OverlapCircle(JunctionPoints[1].transform.position, 0.3f);
		// A hit on a collider without the Goal tag leaves the wire end as it was.
		if (firstHit != null)
		{
			if (firstHit.CompareTag("Goal"))
			{
				WireEnds[0].SetActive(value: false);
			}
		}
		else
		{
			WireEnds[0].SetActive(value: true);
		}
		if (secondHit != null)
		{
			if (secondHit.CompareTag("Goal"))
			{
				WireEnds[1].SetActive(value: false);
			}
		}
		else
		{
			WireEnds[1].SetActive(value: true);
		}
		if (firstHit != null && secondHit != null)
		{
			if (firstHit.CompareTag("Goal") && secondHit.CompareTag("Goal"))
			{
				_Connected = true;
			}
			else
			{
				_Connected = false;
			}
		}
		else
		{
			_Connected = false;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!_Rotating && !Controller.GameOver)
		{
			_Rotating = true;
			transform.DORotate(transform.rotation.eulerAngles + new Vector3(0f, 0f, -90f), 0.125f).SetEase(Ease.OutCubic).OnComplete(delegate
			{
				_Rotating = false;
			});
			Controller.Audio.PlayOneShot(Controller.RotateSFX);
		}
	}

	public bool IsConnected()
	{
		Collider2D firstHit = Physics2D.OverlapCircle(JunctionPoints[0].transform.position, 0.3f);
		Collider2D secondHit = Physics2D.OverlapCircle(JunctionPoints[1].transform.position, 0.3f);
		if (firstHit != null && secondHit != null && firstHit.CompareTag("Goal") && secondHit.CompareTag("Goal"))
		{
			return true;
		}
		return false;
	}
}
