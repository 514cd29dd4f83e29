/*
 * Each frame, unless the moose scene is over or paused, turns a blood drop's up axis toward world
 * up at TurnRate, moves it along its local down at Speed, and returns it to the pool once its
 * screen y is off screen.
 */
using JalraTra.Core.Common;
using UnityEngine;

public class MooseBloodBehaviour : MonoBehaviour
{
	public float TurnRate = 2f;
	public float Speed = 15f;

	private void Update()
	{
		if (MooseSceneController.Instance.GameOver || MooseSceneController.Instance.Paused)
		{
			return;
		}
		transform.up = Vector3.Lerp(transform.up, Vector3.up, TurnRate * Time.deltaTime).normalized;
		transform.Translate(-Vector3.up * Speed * Time.deltaTime);
		Vector2 p = MooseSceneController.Instance.MainCamera.WorldToScreenPoint(transform.position);
		if (p.y > Screen.height || p.y < 0)
		{
			Singleton<ObjectPool>.Instance.Despawn(gameObject);
		}
	}
}
