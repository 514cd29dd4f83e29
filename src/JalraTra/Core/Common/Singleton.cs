using UnityEngine;

namespace JalraTra.Core.Common
{
/// <summary>
/// Lazily finds or creates the single component of T; T must be the deriving class itself.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour
		where T : Singleton<T>
{

	private static T _Instance = null;
	private static bool _Quitting = false;
	private static bool _Initialized = false;

	public static T Instance
	{
		get
		{
			if (_Instance == null)
			{
				// Don't allow creation of another instance if the game is quitting 
				// as we won't be able to prevent it from being destroyed.
				if (_Quitting)
				{
					Debug.LogWarning("[Singleton] Instance '" + typeof(T) +
					                 "' already destroyed on application quit." +
					                 " Won't create again - returning null.");
					return null;
				}
				
				// NOTE: This line may take a while. :)
				_Instance = FindObjectOfType(typeof(T)) as T;
				if (_Instance == null)
				{
					GameObject go = new GameObject();
					go.name = typeof(T).ToString() + " (Singleton)";
					_Instance = go.AddComponent<T>();
					
					Debug.Log("[Singleton] An instance of " + typeof(T) +
					          " is needed in the scene, so '" + go +
					          "' was created.");
				}
			}
			
			// Init runs on every access until it sets _Initialized; during quit Init never sets
			// it, so it is called again each time.
			if ( !_Initialized )
			{
				_Instance.Init();
			}

			return _Instance;
		}
	}

	public static bool Initialized
	{
		get { return _Initialized; }
	}

	/// <summary>
	/// Call to hook/initialize Singleton immediately (instead of lazily from Instance)
	/// </summary>
	protected virtual void Awake()
	{
		// The first instance to wake claims the slot; any later duplicate destroys its whole
		// GameObject.
		if (_Instance == null)
		{
			_Instance = this as T;
		}
		else if (_Instance != this)
		{
			Destroy(gameObject);
			return;
		}

		if ( !_Initialized )
		{
			_Instance.Init();
		}
	}

	protected virtual void OnDestroy()
	{
		// Only the live instance clears the flag, so a destroyed duplicate does not force a
		// re-init.
		if ( _Instance == this )
		{
			_Initialized = false;
		}
	}

	/// <summary>
	/// After quit starts, Instance returns null instead of creating an object Unity would not clean
	/// up.
	/// </summary>
	protected virtual void OnApplicationQuit()
	{
		_Quitting = true;
		_Initialized = false;
	}

	protected virtual void Init()
	{
		if ( !_Quitting ) // if we're quitting, don't try and reinit the _Instance after deinit it
		{
			_Initialized = true;
		}
	}
}
}
