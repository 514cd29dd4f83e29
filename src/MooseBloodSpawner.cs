using JalraTra.Core.Common;
using UnityEngine;

public class MooseBloodSpawner : MonoBehaviour
{
	public GameObject Prefab;
	private float _Phi = 0f;
    public float SpawnTimer = 0.125f;

	private void Update()
	{
		if (MooseSceneController.Instance.Paused || MooseSceneController.Instance.GameOver)
		{
			return;
		}
		// One drop every SpawnTimer seconds; the timer stops while the game is paused or over.
		if (_Phi <= 0f)
		{
			_Phi = SpawnTimer;
			Singleton<ObjectPool>.Instance.Spawn(Prefab, transform.position, transform.rotation, transform);
		}
		_Phi -= Time.deltaTime;
	}
}
