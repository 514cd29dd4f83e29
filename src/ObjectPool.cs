/*
 * Reuses GameObjects per prefab instead of creating and destroying them. Each prefab gets a Pool,
 * created on first Spawn or Preload, that keeps a stack of inactive instances. Instances the pool
 * creates carry a PoolMember component pointing back to it, which is how Despawn knows where to
 * return them.
 */
using System.Collections.Generic;
using UnityEngine;

using JalraTra.Core.Common;

public class ObjectPool : Singleton<ObjectPool>
{
    private const int DEFAULT_SIZE = 5;

    private Dictionary<GameObject, Pool> _Pools;


    #region Inits

    protected override void Init()
    {
        if (_Pools == null)
        {
            _Pools = new Dictionary<GameObject, Pool>();
        }

        base.Init();
    }

    #endregion


    /// <summary>
    /// qty only sets the initial stack capacity, and only on the first call for a prefab; later
    /// calls for the same prefab do nothing.
    /// </summary>
    public void CreatePool(GameObject prefab, int qty = DEFAULT_SIZE)
    {
        if (prefab != null && !_Pools.ContainsKey(prefab))
        {
            _Pools[prefab] = new Pool(prefab, qty);
        }
    }

    /// <summary>
    /// Spawns qty instances and then despawns them all, so they start out inactive and ready in the
    /// pool.
    /// </summary>
    public void Preload(GameObject prefab, int qty = 1)
    {
        CreatePool(prefab, qty);

        GameObject[] obs = new GameObject[qty];
        for (int i = 0; i < qty; i++)
        {
            obs[i] = Spawn(prefab, Vector3.zero, Quaternion.identity);
        }
        for (int i = 0; i < qty; i++)
        {
            Despawn(obs[i]);
        }
    }

    public GameObject Spawn( GameObject prefab, Vector3 pos, Quaternion rot, Transform parent = null)
    {
        CreatePool(prefab, DEFAULT_SIZE);
        
        return _Pools[prefab].Spawn(pos, rot, parent);
    }

    // NOTE: For best results, call this in Update()
    public void Despawn(GameObject obj)
    {
        PoolMember pm = obj.GetComponent<PoolMember>();
        if (pm == null)
        {
            Destroy(obj); // We don't manage this guy
        }
        else
        {
            pm.Pool.Despawn(obj);
        }
    }

    public class Pool
    {
        private Stack<GameObject> _Inactive;
        private GameObject _Prefab;
        private int _NextID = 1;

        public Pool(GameObject prefab, int size)
        {
            _Prefab = prefab;
            _Inactive = new Stack<GameObject>(size);
        }

        public GameObject Spawn(Vector3 pos, Quaternion rot, Transform parent = null)
        {
            GameObject obj = null;

            // When the stack is empty, a new copy is instantiated and named with a running number,
            // such as Coin (1), then Coin (2).
            if (_Inactive.Count == 0)
            {
                obj = Object.Instantiate(_Prefab, pos, rot);
                obj.name = _Prefab.name + " (" + _NextID++ + ")";
                obj.AddComponent<PoolMember>().Pool = this;
            }
            else
            {
                // A destroyed GameObject compares equal to null in Unity, so stale entries are
                // popped and skipped until a live one is found or the stack runs empty.
                obj = _Inactive.Pop();
                if (obj == null)
                {
                    // We lost a reference to a GO somehow?
                    // Default: Make a new one.
                    return Spawn(pos, rot, parent);
                }
            }

            obj.transform.position = pos;
            obj.transform.rotation = rot;
            obj.SetActive(true);
            // Parented last with the default SetParent, which keeps world position, so pos and rot
            // act as world-space values.
            obj.transform.SetParent(parent);

            return obj;
        }

        public void Despawn(GameObject go)
        {
            go.SetActive(false);
            _Inactive.Push(go);
        }
    }


    public class PoolMember : MonoBehaviour
    {
        public Pool Pool;
    }
}
