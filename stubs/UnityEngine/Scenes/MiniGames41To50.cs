// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 41 to 50 of GameSequenceController.Scenes.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames41To50()
        {
            Scenes.Add("WireScene", S(O<WireSceneController>()));
            Scenes.Add("Putz2Scene", S(O<Putz2Controller>()));
            Scenes.Add("Dunce2Scene", S(O<Dunce2Controller>()));
            Scenes.Add("PirateClodScene", S(O<PirateClodSceneController>()));
            Scenes.Add("PirateDippyScene", S(O<PirateDippySceneController>()));
            Scenes.Add("PirateStupeScene", S(O<PirateStupeSceneController>()));
            Scenes.Add("NinnyHalloweenScene", S(O<NinnyHalloweenController>()));
            Scenes.Add("DimwitHalloweenScene", S(O<DimwitHalloweenController>()));
            Scenes.Add("HaplessHalloweenScene", S(O<HaplessHalloweenController>()));
            Scenes.Add("DoofusHoliday2017Scene", S(O<DoofusHolidayController>()));
        }
    }
}
