/*
 * Builds a list of BeanPartData in two layers. Each item that passes the type filter gets a light
 * container, and a heavier display element is attached only while that container is visible.
 * RefreshWithFilter reuses existing containers, showing or hiding each one by the filter, and
 * spawns containers for new items with owned items first. When a container becomes visible, it
 * gets an element taken from a pool or newly instantiated. When it becomes invisible, that element
 * is unloaded, deactivated and put back in the pool.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

using JalraTra.Core.Common;

public class BeanPartDataElementSpawner : MonoBehaviour 
{
	public enum FilterResult
	{
		None, Success, Failure
	}

	public delegate void BaseDataContainerDelegate(BeanPartDataContainer baseDataContainer);
	public delegate void BaseDataElementDelegate(BeanPartDataElement baseDataElement);

	public event BaseDataContainerDelegate OnContainerCreated;
	public event BaseDataElementDelegate OnElementSpawned;
	public event BaseDataElementDelegate OnElementRefreshed;

	[Tooltip("A template for the BaseDataContainers that are spawned.")]
	public BeanPartDataContainer ContainerTemplate;
	[Tooltip("A template that is spawned for each BaseData.")]
	public BeanPartDataElement Template;
	[Tooltip("The location where the templates are spawned")]
	public RectTransform ContentParent;

	/// <summary>
	/// Every container spawned so far, in spawn order; only DestroySpawnedElements destroys them.
	/// </summary>
	protected List<BeanPartDataContainer> _SpawnedContainers = new List<BeanPartDataContainer>();

	private List<BeanPartDataElement> _SpawnedElements = new List<BeanPartDataElement>();
	public List<BeanPartDataElement> SpawnedElements { get { return _SpawnedElements; } }

	/// <summary>
	/// _ActiveElements maps each visible container to its attached element, and _AvailableElements
	/// holds deactivated elements that are waiting to be reused.
	/// </summary>
	private Dictionary<BeanPartDataContainer, BeanPartDataElement> _ActiveElements = new Dictionary<BeanPartDataContainer, BeanPartDataElement>();
	private List<BeanPartDataElement> _AvailableElements = new List<BeanPartDataElement>();

	public virtual List<BeanPartDataContainer> RefreshWithFilter(List<BeanPartData> allItems, BeanPartData.Type[] types = null, bool forceRefresh = false)
	{
		List<BeanPartDataContainer> output = new List<BeanPartDataContainer>();

		List<BeanPartData> ownedItems = new List<BeanPartData>();
		List<BeanPartData> unownedItems = new List<BeanPartData>();

		// A PlayerPrefs integer stored under an item's ID replaces that item's price before
		// filtering.
		for (int index = 0; index < allItems.Count; ++index)
		{
			if (PlayerPrefs.HasKey(allItems[index].ID))
			{
				allItems[index]._PriceAmount = PlayerPrefs.GetInt(allItems[index].ID);
			}
		}

		for (int index = 0; index < allItems.Count; ++index)
		{
			BeanPartData currentItem = allItems[index];
			BeanPartDataContainer displayContainer = null;

			// Containers are matched to items by reference, so an equal but distinct BeanPartData
			// instance gets a new container.
			for (int index2 = 0; index2 < _SpawnedContainers.Count; ++index2)
			{
				BeanPartDataContainer container = _SpawnedContainers[index2];

				if (container.Data == currentItem)
				{
					displayContainer = container;
					break;
				}
			}

			// Only FilterResult.Failure hides an item; None and Success both keep it.
			if (DoesMeetFilter(currentItem, types) != FilterResult.Failure)
			{
				if (displayContainer == null)
				{
					// New items are split by ownership so owned ones spawn first. For example,
					// items A, B and C with only B owned spawn in the order B, A, C.
					if (Singleton<GameSaveManager>.Instance.Inventory.ContainsItem(currentItem.ID))
					{
						ownedItems.Add(currentItem);
					}
					else
					{
						unownedItems.Add(currentItem);
					}
				}
				else
				{
					displayContainer.gameObject.SetActive(true);
					// Reused containers enter the output before any newly spawned container.
					output.Add(displayContainer);
				}
			}
			else if (displayContainer)
			{
				displayContainer.gameObject.SetActive(false);
			}
		}

		if (unownedItems.Count > 0 || ownedItems.Count > 0)
		{
			ownedItems.AddRange(unownedItems);

			for (int index = 0; index < ownedItems.Count; ++index)
			{
				//Spawn a template
				GameObject spawn = GameObject.Instantiate(ContainerTemplate.gameObject);
				spawn.SetActive(true);
				spawn.transform.SetParent(ContentParent, false);

				//Get the BaseDataContainer component on the spawned
				BeanPartDataContainer container	= spawn.GetComponent<BeanPartDataContainer>();

				//Assign the data
				container.SetData(ownedItems[index]);

				//Register our events
				container.OnBecameVisible 	+= HandleContainerBecameVisible;
				container.OnBecameInvisible += HandleContainerBecameInvisible;

				//Save off the data
				_SpawnedContainers.Add(container);

				//Tell the world about the data
				if (OnContainerCreated != null)
				{
					OnContainerCreated(container);
				}

				forceRefresh = true;

				container.gameObject.SetActive(true);

				output.Add(container);
			}
		}

		return output;
	}

	public void RefreshAllElements()
	{
		for (int index = 0; index < SpawnedElements.Count; ++index)
		{
			SpawnedElements[index].RefreshData();
		}
	}

	public void DestroySpawnedElements()
	{
		// Elements are unloaded before they are destroyed, so their icons are released. Afterwards
		// the map and the pool are cleared so that no destroyed element is handed out again.
		for (int index = _SpawnedElements.Count - 1; index >= 0; --index)
		{
			_SpawnedElements[index].Unload();

			Destroy(_SpawnedElements[index].gameObject);
		}

		_SpawnedElements.Clear();

		for (int index = 0; index < _SpawnedContainers.Count; ++index)
		{
			Destroy(_SpawnedContainers[index].gameObject);
		}

		_SpawnedContainers.Clear();

		_ActiveElements.Clear();
		_AvailableElements.Clear();
	}

	protected virtual bool CanUse(BeanPartData baseData)
	{
		return true;
	}

	protected virtual int FindUsageCount(List<BeanPartData> baseData)
	{
		return 0;
	}

	protected virtual FilterResult DoesMeetFilter(BeanPartData baseData, BeanPartData.Type[] types)
	{
		if (MeetsTypes(baseData, types))
		{
			return FilterResult.Success;
		}

		return FilterResult.Failure;
	}

	/// <summary>
	/// Returns true when PartType equals any entry in types other than None. A null or empty array,
	/// or one that holds only None, matches nothing, so every item is then hidden.
	/// </summary>
	protected bool MeetsTypes(BeanPartData baseData, BeanPartData.Type[] types)
	{
		if (types != null)
		{
			for (int index = 0; index < types.Length; ++index)
			{
				BeanPartData.Type filter = types[index];

				if (filter != BeanPartData.Type.None && baseData.PartType == filter)
				{
					return true;
				}
			}
		}

		return false;
	}

	protected virtual void HandleContainerBecameVisible(BeanPartDataContainer baseDataContainer)
	{
		//Find an existing element that was once tied to this container
		BeanPartDataElement element = FindDataElement(baseDataContainer);

		//If we didn't find one, create one
		if (element == null)
		{
			bool isNew = false;

			//See if we have an element available
			if (_AvailableElements.Count > 0)
			{
				element = _AvailableElements[0];

				_AvailableElements.RemoveAt(0);
			}
			//If not, create one
			else
			{
				GameObject spawn = GameObject.Instantiate(Template.gameObject);

				element = spawn.GetComponentInChildren<BeanPartDataElement>();

				SpawnedElements.Add(element);

				isNew = true;
			}

			//Save off this element in a dictionary so we can retrieve it later
			_ActiveElements.Add(baseDataContainer, element);

			element.gameObject.SetActive(true);

			//Parent the element to the container
			element.transform.SetParent(baseDataContainer.transform, false);
			element.transform.localScale = Vector3.one;

			//Assign the data
			element.SetData(baseDataContainer.Data);

			// OnElementSpawned fires only for a newly instantiated element, while
			// OnElementRefreshed fires on every binding, including reuse from the pool.
			if (isNew)
			{
				if (OnElementSpawned != null)
				{
					OnElementSpawned(element);
				}
			}

			if (OnElementRefreshed != null)
			{
				OnElementRefreshed(element);
			}
		}
	}

	protected virtual void HandleContainerBecameInvisible(BeanPartDataContainer baseDataContainer)
	{
		BeanPartDataElement dataElement = FindDataElement(baseDataContainer);

		if (dataElement)
		{
			// The element is unloaded before it goes into the pool, so its icon is released before
			// the next SetData.
			dataElement.Unload();
			dataElement.gameObject.SetActive(false);

			_ActiveElements.Remove(baseDataContainer);
			_AvailableElements.Add(dataElement);
		}
	}

	protected BeanPartDataElement FindDataElement(BeanPartDataContainer baseDataContainer)
	{
		if (_ActiveElements.ContainsKey(baseDataContainer))
		{
			return _ActiveElements[baseDataContainer];
		}

		return null;
	}
}
