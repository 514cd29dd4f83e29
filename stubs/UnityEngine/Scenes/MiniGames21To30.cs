// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 21 to 30 of GameSequenceController.Scenes.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames21To30()
        {
            Scenes.Add("HotdogScene", S(O<HotdogSceneController>()));
            Scenes.Add("KidneyScene", S(O<KidneySceneController>()));
            Scenes.Add("Lax2Scene", S(O<Lax2SceneController>()));
            Scenes.Add("MooseScene", S(O<MooseSceneController>()));
            Scenes.Add("Ninny2Scene", S(O<Ninny2Controller>()));
            Scenes.Add("Numskull2Scene", S(O<Numskull2Controller>()));
            Scenes.Add("Numpty2Scene", S(O<Numpty2SceneController>()));
            Scenes.Add("PillScene", S(O<PillSceneController>()));
            Scenes.Add("Pillock2Scene", S(O<Pillock2SceneController>()));
            Scenes.Add("PiranhaScene", S(O<PiranhaSceneController>()));
        }
    }
}
