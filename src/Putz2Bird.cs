/*
 * Moves a gull leftward at a speed scaled by difficulty, wraps it around to the right side at a
 * random height, and kills the player on contact.
 */
using UnityEngine;

public class Putz2Bird : MonoBehaviour
{
    static float[] SpeedMap = new float[] { 1f, 1.125f, 1.250f, 1.500f, 1.750f, 2f };

    public Putz2Controller Controller;

    BoxCollider2D _Collider;

    public float Speed = 1.0f;
    public Vector2 MinMaxHeight = new Vector2(-1.8f, 1.8f);

    void Start()
    {
        _Collider = GetComponent<BoxCollider2D>();
    }

    void Update()
    {
        if (Controller.Paused || Controller.GameOver) return;

        // The effective speed is Speed times the difficulty factor, for example 1 × 1.5 = 1.5
        // units per second at difficulty 3.
        transform.Translate(Speed * Time.deltaTime * Vector3.left * SpeedMap[GameSequenceController.Instance.Difficulty]);
        // orthographicSize·aspect is half the visible width; once the collider's right edge passes
        // the left edge, the bird reappears just beyond the right edge.
        if (transform.position.x + _Collider.bounds.extents.x < -Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect)
            transform.position = new Vector3
        (
            Controller.MainCamera.orthographicSize * Controller.MainCamera.aspect + _Collider.bounds.extents.x,
            Random.Range(MinMaxHeight.x, MinMaxHeight.y),
            transform.position.z
        );
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
            collision.GetComponent<Putz2Player>().Kill();
    }
}
