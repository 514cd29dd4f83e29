/*
 * Request error resolver whose coroutine ends on its first step without touching the failed
 * request.
 */
using UnityEngine;
using System.Collections;

namespace JalraTra.Core.Common
{
public class BaseRequestErrorResolver : IRequestErrorResolver
{
	public IEnumerator HandleRequestFailure(JalraTra.Core.Common.Request erroredRequest)
	{
		yield break;
	}

}
}
