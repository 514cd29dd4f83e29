/*
 * Records whether a collider tagged "Goal" has entered this segment's trigger; once set, the flag
 * is never cleared.
 */
using UnityEngine;

public class PukeCheck : MonoBehaviour
{
    public Collider2D Collider;

    bool _Covered = false;

    public bool IsCovered
    {
        get { return _Covered; }
    }

    void Start()
    {
        // Replaces whatever collider was assigned in the inspector with the collider on this
        // object.
        Collider = GetComponent<Collider2D>();
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Goal"))
            _Covered = true;
    }
}
