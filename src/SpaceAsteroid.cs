/*
 * Gives the asteroid one random push when it starts: a force of up to FloatForce, applied at a
 * random world point within ForceOffset of the origin, so it also tends to spin.
 */
using JalraTra.Core.Common;
using UnityEngine;

public class SpaceAsteroid : MonoBehaviour
{
    public float FloatForce = 8.0f;
    public float ForceOffset = 3.0f;

    private Rigidbody2D _Rigidbody;

    void Start()
    {
        _Rigidbody = GetComponent<Rigidbody2D>();

        _Rigidbody.AddForceAtPosition(Random.insideUnitCircle * FloatForce, Random.insideUnitCircle * ForceOffset);
    }

// Update is called once per frame
    void Update()
    {
    }
}
