/*
 * Tilts each candy by up to 33 degrees at random. A candy that falls below the floor line uncaught
 * flags a miss on the controller. One that hits the Goal trigger marks itself caught, plays the
 * bucket sound and hides after 0.05 s.
 */
using DG.Tweening;
using UnityEngine;

public class HaplessHalloweenCandy : MonoBehaviour {

	public float FallSpeed = 1.0f;
	public HaplessHalloweenController Controller;

	bool _Caught;

	private void Start() {
		transform.rotation = Quaternion.Euler(0, 0, Random.Range(-33.0f, 33.0f));
	}

	void Update () {
		if(Controller.GameOver) return;
		if(transform.position.y < -3.77f) {
			Destroy(gameObject);
			if(!_Caught) Controller.CandyMissed = true;
		}
	}

	private void OnTriggerEnter2D(Collider2D collision) {
		if(Controller.GameOver) return;
		if (collision.CompareTag("Goal")) {
			transform.position += Vector3.forward * 0.5f;
			_Caught = true;
			0.05f.Wait(() => {
				gameObject.SetActive(false);
			});
			Controller.Audio.PlayOneShot(Controller.CandyBucketSFX);
		}
	}
}
