/*
 * Deletes its GameObject at start unless this is a development build.
 */
using UnityEngine;

public class DebugOnly : MonoBehaviour {
	void Start()
	{
		if( !Debug.isDebugBuild )
		{
			Destroy( gameObject );
		}
	}
}
