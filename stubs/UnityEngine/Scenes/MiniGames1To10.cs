// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 1 to 10 of GameSequenceController.Scenes.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames1To10()
        {
            // The plane flies over a ground tagged Goal (touching it crashes) under a cloud tagged Cloud.
            Scenes.Add("AirplaneScene", S(O<AirplaneSceneController>(),
                O<AirplaneBehavior>(p => p.transform.position = new Vector3(-2f, 1f, 0f)),
                Named("Ground", O<BoxCollider2D>(g => { g.gameObject.tag = "Goal"; g.transform.position = new Vector3(0f, -3.5f, 0f); g.size = new Vector2(20f, 1f); })),
                O<AirplaneClouds>(c => { c.gameObject.tag = "Cloud"; c.transform.position = new Vector3(-1f, 3.5f, 0f); c.GetComponent<BoxCollider2D>().size = new Vector2(4f, 1f); })));
            Scenes.Add("BaconScene", S(O<BaconController>()));
            Scenes.Add("BalloonScene", S(O<BalloonSceneController>()));
            Scenes.Add("BearScene", S(O<BearSceneController>()));
            Scenes.Add("Boomgates2Scene", S(O<Boomgates2SceneController>()));
            Scenes.Add("BoomgatesScene", S(O<BoomgatesSceneController>()));
            Scenes.Add("Botch2Scene", S(O<Botch2Controller>()));
            Scenes.Add("Bungle2Scene", S(O<Bungle2Controller>()));
            Scenes.Add("ButtonScene", S(O<ButtonSceneController>()));
            Scenes.Add("Calamity2Scene", S(O<Calamity2SceneController>()));
        }

        static Entry Named(string name, Entry entry)
        {
            entry.Name = name;
            return entry;
        }
    }
}
