/*
 * A countdown bar. Begin starts timing toward a target, Update drains the fill while the game is
 * not paused, and OnTimeOut is raised once when the target is reached.
 */
using System;
using JalraTra.Core.Common;
using UnityEngine;
using UnityEngine.UI;

public class TimerBarController : Singleton<TimerBarController> {
	private float _CurrentTime;
	private bool _Timing;

	private float _TargetTime = 5f;

	public event Action OnTimeOut;

	public Image TimerFill;

	public float CurrentTime
	{
		get { return _CurrentTime; }
	}

	protected override void Init()
	{
		base.Init();
	}

	public void Begin( float target )
	{
		_TargetTime = target;
		_CurrentTime = 0;
		_Timing = true;
		// Each Begin resets the bar to a translucent black. SetBarColor can override this
		// afterwards.
		TimerFill.color = new Color( 0, 0, 0, 0.18f );
	}

	public void SetBarColor( Color col )
	{
		TimerFill.color = col;
	}

	public void Stop()
	{
		// Stop freezes the count without resetting it. Only Begin starts it again, and Begin
		// resets it to zero.
		_Timing = false;
	}

	public void Show()
	{
		gameObject.SetActive( true );
	}

	public void Hide()
	{
		gameObject.SetActive( false );
	}

	void Update()
	{
		// While paused, both the fill and the elapsed time are frozen.
		if( GameSequenceController.Instance.Paused )
			return;

		if( _Timing )
		{
			// The fill is computed before adding this frame's time. With a target of 5 and 2.5
			// seconds elapsed, it shows 0.5.
			TimerFill.fillAmount = 1f - ( _CurrentTime / _TargetTime );

			_CurrentTime += Time.deltaTime;

			// _Timing is cleared before the event is raised, so OnTimeOut fires once per Begin.
			if( _CurrentTime >= _TargetTime )
			{
				_Timing = false;

				if( OnTimeOut != null )
					OnTimeOut();
			}
		}
	}
}
