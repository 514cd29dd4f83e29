/*
 * Turns UI input handling on or off by enabling or disabling the first StandaloneInputModule found
 * in the loaded scenes, including its forceModuleActive flag, and does nothing when there is none.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EventSystemHelper
{
    public static void EnableTouchEvents()
    {
        SetTouchEvents(true);
    }

    public static void DisableTouchEvents()
    {
        SetTouchEvents(false);
    }

    private static void SetTouchEvents(bool enabled)
    {
        StandaloneInputModule standaloneInputModule = GameObject.FindObjectOfType<StandaloneInputModule>();
        if (standaloneInputModule)
        {
            standaloneInputModule.enabled = enabled;
            standaloneInputModule.forceModuleActive = enabled;
        }
    }
}
