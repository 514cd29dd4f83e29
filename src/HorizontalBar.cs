/*
 * Passes a fill fraction to an Image, which Unity clamps to the range 0 to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class HorizontalBar : MonoBehaviour {
	public Image _Fill;

	public void SetFill(float fillAmount)
	{
		_Fill.fillAmount = fillAmount;
	}
}
