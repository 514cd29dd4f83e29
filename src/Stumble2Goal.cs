/*
 * Any collider entering this trigger makes the controller register a win.
 */
using UnityEngine;

public class Stumble2Goal : MonoBehaviour
{
    public Stumble2SceneController Controller;

    private void OnTriggerEnter2D(Collider2D col)
    {
        Controller.Win();
    }
}
