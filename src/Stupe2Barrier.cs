/*
 * Moves a repeating barrier segment along local x. It counts how many whole periods of Length *
 * BarrierLength the travelled distance has passed beyond this segment's start, then places the
 * segment that many periods ahead of its base position, Offset * Length.
 */
using UnityEngine;

public class Stupe2Barrier : MonoBehaviour
{
    public Stupe2SceneController Controller;
    public float Length = 3.0f;
    public float Offset;

    private BoxCollider2D _Collider;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        var periodsPassed = (int) ((Controller.DistanceTravelled - (Offset - 7.0f) * Length) /
                          (Length * Controller.BarrierLength));

        transform.localPosition = Vector3.right * (Length * Controller.BarrierLength * periodsPassed + Offset * Length);
    }
}
