/*
 * Holds one BeanPartData and passes on the visibility changes reported by the required
 * UIVisibilityTest component. It raises them as events that carry this container, so listeners can
 * tell which item came into or went out of view.
 */
using UnityEngine;

[RequireComponent(typeof(UIVisibilityTest))]
public class BeanPartDataContainer : MonoBehaviour
{
	public delegate void BeanPartDataContainerDelegate(BeanPartDataContainer baseDataContainer);
	public event BeanPartDataContainerDelegate OnBecameVisible;
	public event BeanPartDataContainerDelegate OnBecameInvisible;

	public BeanPartData Data { get; private set; }
	public bool IsVisible { get { return _CachedVisibilityTest.IsVisible; } }

	private UIVisibilityTest _CachedVisibilityTest;

	void Awake()
	{
		_CachedVisibilityTest 					= GetComponent<UIVisibilityTest>();
		_CachedVisibilityTest.OnBecameVisible 	+= HandleBecameVisible;
		_CachedVisibilityTest.OnBecameInvisible += HandleBecameInvisible;
	}

	/// <summary>
	/// Unhooks the handlers that Awake added, relying on _CachedVisibilityTest having been set
	/// there.
	/// </summary>
	void OnDestroy()
	{
		_CachedVisibilityTest.OnBecameVisible 	-= HandleBecameVisible;
		_CachedVisibilityTest.OnBecameInvisible -= HandleBecameInvisible;
	}

	public void SetData(BeanPartData baseData)
	{
		Data = baseData;
	}

	private void HandleBecameVisible()
	{
		if (OnBecameVisible != null)
		{
			OnBecameVisible(this);
		}
	}

	private void HandleBecameInvisible()
	{
		if (OnBecameInvisible != null)
		{
			OnBecameInvisible(this);
		}
	}
}
