/*
 * Download error resolver that reports done at once and resolves nothing.
 */
using UnityEngine;

public class BaseDownloadErrorResolver : IDownloadErrorResolver
{
	public bool IsDone
	{
		get { return true; }
	}

	public void Resolve()
	{
	}
}
