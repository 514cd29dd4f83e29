/*
 * Spawns a pooled blood drop at its own position and rotation, parented to itself, every
 * SpawnTimer while the moose scene runs; the countdown starts at zero, so the first drop comes on
 * the first active frame.
 */
using JalraTra.Core.Common;
using UnityEngine;

public class MooseBloodSpawner : MonoBehaviour
{
	public GameObject Prefab;
	private float _SpawnCountdown = 0f;
    public float SpawnTimer = 0.125f;

	private void Update()
	{
		if (MooseSceneController.Instance.Paused || MooseSceneController.Instance.GameOver)
		{
			return;
		}
		if (_SpawnCountdown <= 0f)
		{
			_SpawnCountdown = SpawnTimer;
			Singleton<ObjectPool>.Instance.Spawn(Prefab, transform.position, transform.rotation, transform);
		}
		_SpawnCountdown -= Time.deltaTime;
	}
}
