/*
 * Shapes the EdgeCollider2D into a closed circle of Radius, rebuilding it in edit and play mode
 * whenever NumPoints or Radius changes.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Rigidbody2D), typeof(EdgeCollider2D))]
public class CircleEdgeCollider2D : MonoBehaviour
{
    EdgeCollider2D EdgeCollider;
    float CurrentRadius;

    public float Radius = 1.0f;
    public int NumPoints = 32;

	// Use this for initialization
	void Start()
    {
        CreateCircle();
    }
	
	// Update is called once per frame
	void Update()
    {
        // pointCount is compared with NumPoints + 1 because the circle repeats its first point at
        // the end.
        if (NumPoints + 1 != EdgeCollider.pointCount || CurrentRadius != Radius)
            CreateCircle();
    }

    void CreateCircle()
    {
        Vector2[] edge = new Vector2[NumPoints + 1];

        EdgeCollider = GetComponent<EdgeCollider2D>();

        for (int i = 0; i <= NumPoints; i++)
        {
            // With NumPoints 4 and Radius 2 the points are (0,2), (2,0), (0,-2), (-2,0), then
            // (0,2) again, clockwise from the top since x uses sine.
            float rad = (2 * Mathf.PI) / NumPoints * i;
            edge[i].Set(Mathf.Sin(rad), Mathf.Cos(rad));
            edge[i] = edge[i] * Radius;
        }

        EdgeCollider.points = edge;
        CurrentRadius = Radius;
    }
}
