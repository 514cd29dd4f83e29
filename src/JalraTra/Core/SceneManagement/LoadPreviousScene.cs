/*
 * Gives scene objects a component method that asks the shared SceneLoader singleton to return to
 * the previous scene.
 */
using JalraTra.Core.Common;
using UnityEngine;

namespace JalraTra.Core.SceneManagement
{
    /// <summary>
    /// This class is used as a helper function to trigger a LoadPreviousScene event.
    /// It is important that this function always exists in every Play scene in order 
    /// to make sure that we correctly free up memory when switching scenes.
    /// </summary>
    public class LoadPreviousScene : MonoBehaviour
    {
        public void LoadScene()
        {
            // Forwards directly with no checks, so SceneLoader alone decides which scene is
            // previous and what gets unloaded.
            Singleton<SceneLoader>.Instance.LoadPreviousScene();
        }
    }
}
