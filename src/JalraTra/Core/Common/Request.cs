/*
 * Base for requests tracked by a State. Activate moves a request into Active unless it is already
 * there. Coroutines call WaitForCompletion to wait until it leaves Active. Status, ReasonCode and
 * ErrorMessage can be set only by subclasses.
 */
using UnityEngine;
using System.Collections;

namespace JalraTra.Core.Common
{
public abstract class Request
{
	public enum State
	{
		Idle,
		Active,
		Success,
		Failed,
		Error
	}

	public State CurrentState { get; set; }
	public bool IsOptional { get; set; }
	public int Status { get; protected set; }
	public int ReasonCode { get; protected set; }
	public bool ResolveErrors { get; set; }

	public Request()
	{
		ResolveErrors = true;
	}

	public IEnumerator WaitForCompletion()
	{
		// Failed counts as unfinished here, so the wait continues frame by frame until the state
		// becomes Idle, Success or Error.
		while ( CurrentState == State.Active || CurrentState == State.Failed )
		{
			yield return null;
		}
	}

	public bool IsError
	{
		get { return CurrentState == State.Error || CurrentState == State.Failed; }
	}

	public string ErrorMessage { get; protected set; }

	/// <summary>
	/// Returns false only when already Active. Any other state, including Success or Failed, is
	/// switched to Active so the request can be sent again.
	/// </summary>
	protected bool Activate()
	{
		if (CurrentState == State.Active)
		{
			return false;
		}
		else
		{
			CurrentState = State.Active;
			return true;
		}
	}

}
}
