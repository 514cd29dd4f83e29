/*
 * Marks itself covered, permanently, when a collider tagged Goal enters its trigger; the
 * controller checks IsCovered every frame.
 */
using UnityEngine;

public class HeartLineSegment : MonoBehaviour
{
    public Collider2D Collider;
    private bool _Covered;

    public bool IsCovered => _Covered;

    void Start()
    {
        Collider = GetComponent<Collider2D>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Goal"))
        {
            _Covered = true;
        }
    }
}
