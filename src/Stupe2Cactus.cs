/*
 * A pooled cactus that the controller reuses. SetPosition activates it and places it StartOffset +
 * ScreenLength * screen along the forward direction from the chosen lane's marker. It layers the
 * shadow and cactus just below the plane in that lane. Hide deactivates it.
 */
using UnityEngine;

public class Stupe2Cactus : MonoBehaviour
{
    public Stupe2SceneController Controller;
    public SpriteRenderer CactusSprite;
    public SpriteRenderer ShadowSprite;

    private BoxCollider2D _Collider;

    // Use this for initialization
    void Start()
    {
        _Collider = GetComponent<BoxCollider2D>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Controller.Paused || Controller.GameOver)
        {
            return;
        }
    }

    public void SetPosition(int lane, int screen)
    {
        gameObject.SetActive(true);
        // With the default values, screen 3 gives 2.5 + 5 * 3 = 17.5 units.
        var length = Controller.StartOffset + Controller.ScreenLength * screen;
        var curPosition = (Vector2)Controller.LaneMarkers[lane].transform.position + Controller._ForwardDirection * length;
        gameObject.transform.localPosition = curPosition;

        // In lane 1 the shadow gets -89 and the cactus -88, both below the plane's -87.
        ShadowSprite.sortingOrder = -100 + 10 * lane + 1;
        CactusSprite.sortingOrder = -100 + 10 * lane + 2;
    }
    
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
