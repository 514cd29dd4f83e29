/*
 * Each click advances a nail one stage through its GameObjects and plays a hammer clip, and the
 * controller is told once when the last stage shows.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DimwitHalloweenNail : MonoBehaviour, IPointerClickHandler {
  	public GameObject[] Nails = new GameObject[4];

	public DimwitHalloweenController Controller;

	int _Progress;
	bool _Complete;

	void Start() {
		SetNailActive(0);
	}

	public void OnPointerClick(PointerEventData eventData) {
		if(_Complete) return;
		Controller.Audio.PlayOneShot(Controller.HammerSFX[_Progress]);
		_Progress++;
		SetNailActive(_Progress);
		// With four stages this fires on the third click, after HammerSFX[0] to [2], and _Complete
		// then ignores further clicks.
		if(_Progress == Nails.Length - 1) {
			_Complete = true;
			Controller.NailComplete();
		}
	}

	void SetNailActive(int idx) {
		for(int i = 0; i < Nails.Length; i++) {
			Nails[i].SetActive(false);
		}
		Nails[idx].SetActive(true);
	}
}
