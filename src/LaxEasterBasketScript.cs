/*
 * Counts the eggs a basket catches and shakes the basket each time one lands. An egg is caught
 * when its bounds center falls inside the basket collider and it is not already being processed.
 * The basket then flags the egg and builds a position shake, a rotation shake or both, as the
 * controller's settings direct. It then destroys the egg and either raises the good-egg count or
 * sets the bad-egg flag. HandleGameEnd unsubscribes from the controller's end event and hides the
 * basket.
 */
using JalraTra.Core.Common;

using DG.Tweening;

using UnityEngine;
using UnityEngine.EventSystems;

public class LaxEasterBasketScript : MonoBehaviour
{
    [SerializeField]
    private LaxEasterController _Controller;
    [SerializeField]
    private Collider2D _coll;

    private int _EggsCollected;
    private bool _BadEgg;
    // The pose at rest, to which every shake returns, even one begun during another.
    private Vector3 _RestPos;
    private Quaternion _RestRot;

    private void Awake()
    {
        _RestPos = transform.position;
        _RestRot = transform.rotation;
    }

    public int EggsCollected
    {
        get { return _EggsCollected; }
    }

    public bool BadEgged
    {
        get { return _BadEgg; }
    }

    public void HandleGameEnd()
    {
        _Controller.OnGameEnd -= HandleGameEnd;
        gameObject.SetActive(false);
    }

    public bool Touching(Collider2D other)
    {
        // Returns false when either collider is missing.
        return _coll != null && other != null ? other.IsTouching(_coll) : false;
    }

    public void OnTriggerStay2D(Collider2D collision)
    {
        LaxEasterEggScript egg = collision.GetComponent<LaxEasterEggScript>();
        // Requiring the egg's center inside the collider, not just any overlap, means a graze at
        // the edge does not count; _IsProcessing stops the same egg from counting again on later
        // stay events.
        if (egg != null && _coll.OverlapPoint(collision.bounds.center) && !egg._IsProcessing)
        {
            Vector3 storePos = _RestPos;
            Quaternion storeRot = _RestRot;

            egg._IsProcessing = true;

            var shakeSequence = DOTween.Sequence();

            // Both shakes snap back to the rest pose when they finish, so the drift from
            // repeated shakes does not add up.
            var shakePos = transform.DOShakePosition(_Controller._BasketShakeDuration, 1, _Controller._BasketShakeIntensity, 90, false, true).OnComplete(() => transform.position = storePos);
            // Rewind pauses each tween at its start, so a shake left out of the sequence never
            // plays.
            shakePos.Rewind();

            var shakeRot = transform.DOShakeRotation(_Controller._BasketShakeDuration, 90, _Controller._BasketShakeIntensity, 90, true).OnComplete(() => transform.rotation = storeRot);
            shakeRot.Rewind();

            if(_Controller._BasketRotate && _Controller._BasketShake)
            {
                shakeSequence.Append(shakePos);
                shakeSequence.Join(shakeRot);
            }
            else if(_Controller._BasketShake)
            {
                shakeSequence.Append(shakePos);
            }
            else if(_Controller._BasketRotate)
            {
                shakeSequence.Append(shakeRot);
            }

            // Turns the basket collider back on once the shake sequence ends.
            shakeSequence.OnComplete(()=> _coll.enabled = true);
            shakeSequence.Play();

            egg.HandleDestroy();

            if(egg.Type == LaxEasterEggScript.EggType.Good)
            {
                _Controller.OneShotAudio.PlayOneShot(_Controller.GoodEggSFX);
                _EggsCollected++;
            }
            else if (egg.Type == LaxEasterEggScript.EggType.Bad)
            {
                _Controller.OneShotAudio.PlayOneShot(_Controller.BadEggSFX);
                _BadEgg = true;
            }
        }
    }
}
