/*
 * Holds a food item's normal and rotten sprites and its rotten flag; SetRotten swaps the rotten
 * sprite onto the item's renderer.
 */
using JalraTra.Core.Common;
using UnityEngine;

public class Lax2FoodItem : MonoBehaviour
{
    public bool Rotten;
    public Sprite RottenSprite, FoodSprite;
    public SpriteRenderer SR;

    public void SetRotten()
    {
        Rotten = true;
        GetComponent<SpriteRenderer>().sprite = RottenSprite;
    }
}
