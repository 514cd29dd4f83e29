/*
 * Six chocolate categories; the enum order indexes the sprite arrays and spawn-map values.
 */
using UnityEngine;

public class MishapValentinesTypes
{
    public enum ChocolateCategory
    {
        Square,
        Keyhold,
        Spiral,
        Heart,
        Lemon,
        Jellybean
    }
}
