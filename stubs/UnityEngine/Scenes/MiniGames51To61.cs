// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 51 to 60 of GameSequenceController.Scenes, and DunceHoliday2017Scene.
using System;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames51To61()
        {
            Scenes.Add("SantaHoliday2017Scene", S(O<SantaHoliday2017Controller>(Cutscenes)));
            Scenes.Add("BoneheadValentinesScene", S(
                O<BoneheadValentineController>(g => { Cutscenes(g); Trigger(g.StopSign.gameObject, "Obstacle", new Vector2(1, 10)); }),
                O<BoneheadValentinePlayer>(),
                Placed<BoxCollider2D>("Goal", new Vector3(30, 0, 0), c => Trigger(c.gameObject, "Goal", new Vector2(1, 10)))));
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

        /// <summary>An entry named and placed as the scene file has it.</summary>
        static Entry Placed<T>(string name, Vector3 position, Action<T> setup = null) where T : Component
        {
            Entry e = O<T>(c => { c.transform.position = position; if (setup != null) setup(c); });
            e.Name = name;
            return e;
        }

        /// <summary>A tagged trigger box on the object.</summary>
        static void Trigger(GameObject go, string tag, Vector2 size)
        {
            BoxCollider2D box = go.GetComponent<BoxCollider2D>() ?? go.AddComponent<BoxCollider2D>();
            box.isTrigger = true;
            box.size = size;
            go.tag = tag;
        }

        /// <summary>The cutscene animations that the scene names for the round's end.</summary>
        static void Cutscenes(MiniGame game)
        {
            game.VictoryAnimation = "positive_scene";
            game.FailureAnimation = "negative_scene";
        }
    }
}
