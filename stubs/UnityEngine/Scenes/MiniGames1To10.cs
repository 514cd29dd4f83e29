// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 1 to 10 of GameSequenceController.Scenes.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames1To10()
        {
            Scenes.Add("AirplaneScene", S(O<AirplaneSceneController>()));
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
    }
}
