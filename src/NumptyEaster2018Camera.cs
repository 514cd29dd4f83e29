/*
 * Moves the camera forward at Speed units per second and bobs it up and down around its starting
 * height, stopping whenever the game is paused or over or an overlay shows.
 */
using UnityEngine;
using JalraTra.Core.Common;

public class NumptyEaster2018Camera : MonoBehaviour
{
	public NumptyEaster2018Controller Controller;

	public float Speed = 1;
	public float BobRate = 2;
	public float BobAmplitude = 0.2f;
	
	private Vector3 _LastPosition;
	private float _BobAlpha;
	private float _InitialY;

	private void Start()
	{
		_InitialY = transform.position.y;
		_LastPosition = transform.position;
	}
	
	private void Update()
	{
		if (Controller.Paused || Controller.GameOver || Singleton<ScoreScreenController>.Instance.IsVisible || Singleton<GameSequenceController>.Instance.FasterShowing)
		{
			return;
		}

		if (Input.GetKeyDown(KeyCode.Space))
		{
			Controller.Win();
		}

		Vector3 pos = transform.position + (Vector3.forward * Speed * Time.deltaTime);
		// Y is set outright rather than added to, so the bob cannot drift; with amplitude 0.2 it
		// stays within 0.2 of the start.
		pos.y = _InitialY + BobAmplitude * Mathf.Sin(_BobAlpha);

		transform.position = pos;

		_BobAlpha += BobRate * Time.deltaTime;
	}
}
