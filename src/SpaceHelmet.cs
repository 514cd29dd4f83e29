/*
 * Applies the same random push as the asteroid, but only when Initialize is called, which the
 * space scene controller does after setup.
 */
using UnityEngine;

public class SpaceHelmet : MonoBehaviour
{
    public SpaceSceneController Controller;
    public float FloatForce = 8.0f;
    public float ForceOffset = 3.0f;

    private Rigidbody2D _Rigidbody;

    public void Initialize()
    {
        _Rigidbody = GetComponent<Rigidbody2D>();

        _Rigidbody.AddForceAtPosition(Random.insideUnitCircle * FloatForce, Random.insideUnitCircle * ForceOffset);
    }
}
