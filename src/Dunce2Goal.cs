using UnityEngine;

public class Dunce2Goal : MonoBehaviour
{
	public Dunce2Organ.OrganType Type;
	public int Rotation;

	/// <summary>
	/// Checked on every physics step the organ overlaps, so an organ rotated into place while
	/// already resting here still snaps.
	/// </summary>
	private void OnTriggerStay2D(Collider2D collision)
	{
		Dunce2Organ organ = collision.GetComponent<Dunce2Organ>();

		// Organ and trigger must be of the same type.
		if (organ != null && organ.Type == Type)
		{
			// Organ has been placed on the correct side, its angle rounded to whole degrees since a
			// turn may end just short of them.
			if (Mathf.Approximately((int)(organ.Sprite.transform.rotation.eulerAngles.z + 0.5f) % 360, Rotation))
			{
				// All terms satisfied, organ is now locked into place.
				organ.SnapToSolution(transform.position - new Vector3(0, 0, 0.1f));
			}
		}
	}
}
