/*
 * Runs a timed minigame in which organ prefabs spawn one at a time under SpawnPoint, each at a
 * random quarter-turn angle. Each pick is removed from OrganPrefabs so no organ repeats, and an
 * organ calls GenerateOrgan again once it locks into place. When the list is empty the game is
 * won. Victory and failure each play a delayed sound after the base handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Dunce2Controller : MiniGame
{
    public Camera MainCamera;
    public Transform SpawnPoint;

    [Header("Audio")]
    public AudioSource Audio;
    public AudioClip RotateSFX;
    public AudioClip FaceplantSFX;
    public AudioClip SmoochSFX;
    public AudioClip SplatOrganSFX;

    public List<GameObject> OrganPrefabs = new List<GameObject>();

    public override float TimeLimit { get { return 8; } }

    protected override IEnumerator Start()
    {
        GenerateOrgan();

        yield return base.Start();
    }

    protected override void HandleVictory()
    {
        base.HandleVictory();

        1.85f.Wait(() => Audio.PlayOneShot(SmoochSFX));
    }

    protected override void HandleFailure()
    {
        base.HandleFailure();

        2.2f.Wait(() => Audio.PlayOneShot(FaceplantSFX));
    }

    public void GenerateOrgan()
    {
        // An empty list means every organ has been placed; the _GameOver check keeps Win from
        // being called after the game has already ended.
        if (OrganPrefabs.Count == 0)
        {
            if (!_GameOver)
                Win();
            return;
        }

        GameObject organ = OrganPrefabs[UnityEngine.Random.Range(0, OrganPrefabs.Count)];
        OrganPrefabs.Remove(organ);
        organ = Instantiate(organ, SpawnPoint);
        organ.GetComponent<Dunce2Organ>().Controller = this;
        // The integer Random.Range excludes its upper bound, so this gives 0, 90 or 180 degrees
        // and never 270.
        organ.GetComponent<Dunce2Organ>().SetRotation(Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 3) * 90));
    }
}
