/*
 * Base loading-screen controller whose virtual hooks subclasses override. The default only finds
 * an existing LoadingScreenController object and shows or hides it.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Base scene-loading notification class.
/// </summary>
public class LoadingController : MonoBehaviour
{
    /// <summary>
    /// Set by CreateLoadingScreen from the first LoadingScreenController that
    /// Resources.FindObjectsOfTypeAll returns, which includes inactive objects. With none present,
    /// the [0] index throws.
    /// </summary>
    protected GameObject _LoadingScreen;

    // Overrideable functions:
    public virtual IEnumerator CreateLoadingScreen() { _LoadingScreen = Resources.FindObjectsOfTypeAll<LoadingScreenController>()[0].gameObject; yield break; }

    public virtual void ToggleLoadingScreen(bool toggle)
    {
        // Unity's object test is false for null and destroyed objects, so toggling before
        // CreateLoadingScreen does nothing.
        if (_LoadingScreen)
        {
            _LoadingScreen.SetActive(toggle);
        }
    }

    public virtual void HandleDownloadStarted() { }

    public virtual void HandleLoadingStarted() { }

    public virtual void SetBarProgress(float progress) { }

    public virtual void HandleSceneActivation() { }

    public virtual IEnumerator FinishLoadingScreen()
    {
        ToggleLoadingScreen(false);
        yield break;
    }
}
