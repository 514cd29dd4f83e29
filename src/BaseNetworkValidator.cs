/*
 * Network validator that always reports done and lets callers proceed, checking nothing.
 */
using UnityEngine;

public class BaseNetworkValidator : INetworkValidator
{
	public bool IsDone
	{
		get { return true; }
	}

	public bool Proceed
	{
		get { return true; }
	}

	public void ValidateNetwork(bool isOptional)
	{
	}
}
