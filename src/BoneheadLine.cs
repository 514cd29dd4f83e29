/*
 * Scrolls these road lines left at the car's difficulty-scaled speed while the car is Moving,
 * ForceMove or Win. The car stops scrolling the Environment in Win, but the lines keep moving.
 */
using JalraTra.Core.Common;
using Spine.Unity;
using Spine;
using DG.Tweening;
using DG.Tweening.Core;
using UnityEngine;

public class BoneheadLine : MonoBehaviour
{
    private static float[] _SpeedModifiers = new[] { 1.0f, 1.5f, 2.0f, 2.5f, 3.0f, 3.5f };

    public Boomgates2SceneController Controller;
    public BoneheadCar Player;

    private void Update()
    {
        if (Player.State == BoneheadCar.PlayerState.Moving || Player.State == BoneheadCar.PlayerState.Win || Player.State == BoneheadCar.PlayerState.ForceMove)
        {
            transform.Translate(Vector3.left * Player.BaseSpeed * _SpeedModifiers[Singleton<GameSequenceController>.Instance.Difficulty] * Time.deltaTime);
        }
    }
}
