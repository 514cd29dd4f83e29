/*
 * Scrolls a cloud left at Speed units per second while the game is running and not paused.
 */
using UnityEngine;

public class AirplaneClouds : MonoBehaviour
{
    public AirplaneSceneController Controller;

    private BoxCollider2D _Collider;
    public float Speed = 1.0f;

    private void Start()
    {
        _Collider = GetComponent<BoxCollider2D>();
    }

    private void Update()
    {
        if(Controller.Paused || Controller.GameOver)
        {
            return;
        }

        transform.Translate(Speed * Time.deltaTime * Vector3.left);

        // Once the collider's right edge passes the camera's left edge, the cloud moves to just
        // past the right edge at the same height.
        if(transform.position.x + _Collider.bounds.extents.x < -Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect)
        {
            transform.position = new Vector3(Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect + _Collider.bounds.extents.x,
                                             transform.position.y, transform.position.z);
        }
    }
}
