/*
 * On Awake, initializes DOTween and then loads the scene named by FirstSceneToLoad, which defaults
 * to Splash, without showing a loading screen.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraTra.Core.SceneManagement;
using JalraTra.Core.Common;
using DG.Tweening;

public class FirstLoadController : MonoBehaviour {
    public string FirstSceneToLoad = "Splash";

    void Awake() {
        DOTween.Init();
        SceneLoader.SceneLoadDefinition definition = new SceneLoader.SceneLoadDefinition(FirstSceneToLoad);
        definition.ShowLoadingScreen = false;
        SceneLoader.Instance.LoadScene(definition);
    }
}
