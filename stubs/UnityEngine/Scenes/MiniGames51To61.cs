// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 51 to 60 of GameSequenceController.Scenes, and DunceHoliday2017Scene.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames51To61()
        {
            Scenes.Add("SantaHoliday2017Scene", S(O<SantaHoliday2017Controller>(Cutscenes)));
            Scenes.Add("BoneheadValentinesScene", S(O<BoneheadValentineController>()));
            Scenes.Add("CalamityValentinesScene", S(O<CalamityValentinesController>()));
            Scenes.Add("MishapValentinesScene", S(O<MishapValentinesController>()));
            Scenes.Add("StumbleAustralianSummer2018", S(O<StumbleAustralianSummerController>()));
            Scenes.Add("DummkopfAustralianSummer2018", S(O<DummkopfAustralianSummerController>()));
            Scenes.Add("DoomedAustralianSummer2018", S(O<DoomedAustralianSummer2018Controller>()));
            Scenes.Add("BotchEasterScene", S(O<BotchEasterController>()));
            Scenes.Add("LaxEasterScene", S(O<LaxEasterController>()));
            Scenes.Add("NumptyEaster2018Scene", S(O<NumptyEaster2018Controller>()));
            Scenes.Add("DunceHoliday2017Scene", S(O<DunceHoliday2017Controller>()));
        }

        /// <summary>The cutscene animations that the scene names for the round's end.</summary>
        static void Cutscenes(MiniGame game)
        {
            game.VictoryAnimation = "positive_scene";
            game.FailureAnimation = "negative_scene";
        }
    }
}
