/*
 * Request subtype whose Send returns an enumerator that a coroutine can yield on.
 */
using System.Collections;

namespace JalraTra.Core.Common
{
public abstract class WaitRequest : Request
{
	public abstract IEnumerator Send();
}
}
