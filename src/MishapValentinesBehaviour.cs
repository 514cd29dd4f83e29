/*
 * Sets up a round of the chocolate-sorting game. Reset shuffles the controller's category map and
 * spawns ChocolateQuantity chocolates at distinct spawn points, collecting them in
 * MishapChocolates. Update and FixedUpdate only apply the pause, game-over, dead and score-screen
 * guard.
 */
using System;
using System.Collections.Generic;
using JalraTra.Core.Common;
using UnityEngine;

public class MishapValentinesBehaviour : MonoBehaviour
{
    public List<GameObject>         MishapChocolates;
    public MishapValentinesController Controller;

    private bool _Dead;

    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    public bool Dead => _Dead;

    // Update is called once per frame
    void Update()
    {
        if (Controller.Paused ||
            Controller.GameOver ||
            _Dead   ||
            Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }
    }

    private void FixedUpdate()
    {
        if (Controller.Paused ||
            Controller.GameOver ||
            _Dead ||
            Singleton<ScoreScreenController>.Instance.IsVisible)
        {
            return;
        }
    }

    public void Reset()
    {
        _Dead = false;
        Controller.ShuffleMap();
        SpawnChocolates();
    }

    void SpawnChocolates()
    {
        var lowerLeft = Controller.SceneCamera.ViewportToWorldPoint(Vector3.zero);
        var upperRight = Controller.SceneCamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
        var spawnMap = Controller.SpawnMap;

        var locOffCooldown = new List<int>();
        for (int i = 0; i < Controller.ChocolateQuantity; ++i)
        {
            int indexLocation = 0;
            // Rejection sampling picks an unused spawn index, so SpawnLoc needs at least
            // ChocolateQuantity entries or this loop never ends.
            do
            {
                indexLocation = UnityEngine.Random.Range(0, Controller.SpawnLoc.Length);
            } while (locOffCooldown.Contains(indexLocation));
            locOffCooldown.Add(indexLocation);
            var spawnLocation = Controller.SpawnLoc[indexLocation];
            // i modulo MaxChocolateTypes walks the shuffled map, and with at most six chocolates
            // each one gets a different category; for example, quantity 3 with map {4,0,2,...}
            // gives Lemon, Square and Spiral.
            var chocolate = Controller.SpawnChocolate((MishapValentinesTypes.ChocolateCategory)spawnMap[i % Controller.MaxChocolateTypes], spawnLocation.position);
            MishapChocolates.Add(chocolate);
        }
    }
}
