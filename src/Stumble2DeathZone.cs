/*
 * Any collider entering this trigger makes the controller kill the character.
 */
using UnityEngine;

public class Stumble2DeathZone : MonoBehaviour
{
    public Stumble2SceneController Controller;

    private void OnTriggerEnter2D(Collider2D col)
    {
        Controller.Death();
    }
}
