/*
 * Request subtype whose Send returns nothing, so a coroutine cannot yield on it.
 */
namespace JalraTra.Core.Common
{
public abstract class BasicRequest : Request
{
	public abstract void Send();
}
}
