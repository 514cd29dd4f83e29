/*
 * Scrolls a cloud left at a fixed speed and wraps it to just past the right screen edge, keeping
 * its height, once it has fully left the view.
 */
using UnityEngine;

public class Putz2Cloud : MonoBehaviour
{
    public Putz2Controller Controller;

    BoxCollider2D _Collider;

    public float Speed = 1.0f;

    void Start()
    {
        _Collider = GetComponent<BoxCollider2D>();
    }

    void Update()
    {
        if (Controller.Paused || Controller.GameOver) return;

        transform.Translate(Speed * Time.deltaTime * Vector3.left);
        // Uses the same wrap test as Putz2Bird, with half the visible width taken as
        // orthographicSize times aspect.
        if (transform.position.x + _Collider.bounds.extents.x < -Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect)
            transform.position = new Vector3
        (
            Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect + _Collider.bounds.extents.x,
            transform.position.y,
            transform.position.z
        );
        
    }
}
