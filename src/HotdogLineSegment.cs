/*
 * Marks this line piece as covered once a collider tagged Goal enters its trigger; the flag is
 * never cleared afterwards.
 */
using UnityEngine;

public class HotdogLineSegment : MonoBehaviour {
	
	public Collider2D Collider;
	
	private bool _Covered;
	
	public bool IsCovered { get { return _Covered; } }
	
	/***** MONOBEHAVIOURS *****/
	
	private void Start()
	{
		Collider = GetComponent<Collider2D>();
	}
	
	private void OnTriggerEnter2D(Collider2D col)
	{
		if(col.CompareTag("Goal")) {
			_Covered = true;
		}
	}
}
