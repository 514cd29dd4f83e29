// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 31 to 40 of GameSequenceController.Scenes.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames31To40()
        {
            Scenes.Add("PlatformScene", S(O<PlatformSceneController>()));
            Scenes.Add("PsychoScene", S(O<PsychoSceneController>()));
            Scenes.Add("PukeScene", S(O<PukeSceneController>()));
            Scenes.Add("SpaceScene", S(O<SpaceSceneController>()));
            Scenes.Add("Stumble2Scene", S(O<Stumble2SceneController>()));
            Scenes.Add("Stupe2Scene", S(O<Stupe2SceneController>()));
            Scenes.Add("Toast2Scene", S(O<Toast2SceneController>()));
            Scenes.Add("ToastScene", S(O<ToastSceneController>()));
            Scenes.Add("TrainJumpScene", S(O<TrainJumpSceneController>()));
            Scenes.Add("WaspScene", S(O<WaspSceneController>()));
        }
    }
}
