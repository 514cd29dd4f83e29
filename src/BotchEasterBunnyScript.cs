/*
 * Provides the figure's contact test and eye visuals. The controller asks TouchingObscurity about
 * each covering object, OpenEyes and CloseEyes swap two sets of objects, and OnAnimComplete
 * schedules a blink after _BlinkFrequency seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotchEasterBunnyScript : MonoBehaviour
{
    [SerializeField] private Animation _Animation = null;
    [SerializeField] private BotchEasterController _Controller = null;
    [SerializeField] private Collider2D _coll = null;
    [SerializeField] private float _BlinkFrequency = 5f;
    [SerializeField] private GameObject[] _OpenEyes = null;
    [SerializeField] private GameObject[] _ClosedEyes = null;

    private int _LastSlot;

    public void Start()
    {

    }

    /// <summary>
    /// Unsubscribes itself from the end event, then hides the figure; deactivation also stops any
    /// pending blink coroutine.
    /// </summary>
    public void HandleGameEnd()
    {
        _Controller.OnGameEnd -= HandleGameEnd;
        gameObject.SetActive(false);
    }

    public bool TouchingObscurity(Collider2D other)
    {
        // A missing collider on either side counts as not touching.
        if (_coll != null && other != null)
        {
            return _coll.IsTouching(other);
        }

        return false;
    }

    public void OpenEyes()
    {
        foreach(GameObject eye in _OpenEyes)
        {
            eye.SetActive(true);
        }

        foreach(GameObject eye in _ClosedEyes)
        {
            eye.SetActive(false);
        }
    }

    public void CloseEyes()
    {
        foreach (GameObject eye in _OpenEyes)
        {
            eye.SetActive(false);
        }

        foreach (GameObject eye in _ClosedEyes)
        {
            eye.SetActive(true);
        }
    }

    public void OnAnimComplete()
    {
        StartCoroutine(Blink());
    }

    private IEnumerator Blink()
    {
        // Each call starts its own wait, so overlapping calls queue separate blinks.
        yield return new WaitForSeconds(_BlinkFrequency);
        _Animation.Play("bunny_blink");
    }
}
