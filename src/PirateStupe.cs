/*
 * Calls the controller's TriggerWin when this object's trigger meets a collider tagged Goal.
 */
using UnityEngine;

public class PirateStupe : MonoBehaviour {

	public PirateStupeSceneController Controller;

	void OnTriggerEnter2D( Collider2D col ) {
		if (col.CompareTag("Goal")) {
			Controller.TriggerWin();
		}
	}
}
