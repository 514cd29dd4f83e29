/*
 * Tag names and an SFX asset bundle path shared as constants; the class itself has no behaviour.
 */
using UnityEngine;

public class TagConstants : MonoBehaviour
{
    public const string playerTag = "Player";
    public const string levelManagerTag = "LevelManager";
    public const string backgroundTag = "SceneBackground";
    public const string canvasTag = "UICanvas";
    public const string gameController = "GameController";
    public const string OBSTACLE_TAG = "Obstacle";

    public const string SFXAudioAssetBundlePath = "Audio/SFX";
}
