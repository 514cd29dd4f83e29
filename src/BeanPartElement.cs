/*
 * Stores a BeanPartData through SetData, then calls RefreshData, an empty virtual hook that
 * subclasses override to redraw.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraTra.Core.AssetManagement;

public class BeanPartElement : MonoBehaviour
{
	public Image AttireImage;

	public BeanPartData Data { get; private set; }

	public virtual void SetData(BeanPartData partData)
	{
		Data = partData;

		RefreshData();
	}

	public virtual void RefreshData()
	{
	}
}
