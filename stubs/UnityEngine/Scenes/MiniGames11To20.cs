// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 11 to 20 of GameSequenceController.Scenes.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames11To20()
        {
            // The spotlight is a trigger circle; Clod, hidden in the dark, is an object of his own beside it.
            Scenes.Add("Clod2Scene", S(O<Clod2Spotlight>(s =>
            {
                s.VictoryAnimation = "positive";
                s.FailureAnimation = "negative";
                s.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
                s.Clod.transform.parent = null;
                s.Clod.AddComponent<BoxCollider2D>();
            })));
            Scenes.Add("Dimwit2Scene", S(O<Dimwit2Controller>()));
            Scenes.Add("Dippy2Scene", S(O<DippySceneController>()));
            Scenes.Add("Doofus2Scene", S(O<Doofus2Controller>()));
            Scenes.Add("Doomed2Scene", S(O<Doomed2Controller>()));
            Scenes.Add("DrugScene", S(O<DrugSceneController>()));
            Scenes.Add("DryerScene", S(O<DryerSceneController>()));
            Scenes.Add("FireScene", S(O<FireSceneController>()));
            Scenes.Add("GlueScene", S(O<GlueSceneController>()));
            Scenes.Add("Hapless2Scene", S(O<Hapless2SceneController>()));
        }
    }
}
