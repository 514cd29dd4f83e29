// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 1 to 10 of GameSequenceController.Scenes.

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames1To10()
        {
            // The plane flies over a ground tagged Goal (touching it crashes) under a cloud tagged Cloud.
            Scenes.Add("AirplaneScene", S(O<AirplaneSceneController>(),
                O<AirplaneBehavior>(p => p.transform.position = new Vector3(-2f, 1f, 0f)),
                Placed<BoxCollider2D>("Ground", new Vector3(0f, -3.5f, 0f), g => { g.gameObject.tag = "Goal"; g.size = new Vector2(20f, 1f); }),
                O<AirplaneClouds>(c => { c.gameObject.tag = "Cloud"; c.transform.position = new Vector3(-1f, 3.5f, 0f); c.GetComponent<BoxCollider2D>().size = new Vector2(4f, 1f); })));
            // The butter, tagged Goal, with the turning visual as its first child, rolls over three segments of the spill.
            Scenes.Add("BaconScene", S(O<BaconController>(c => { Cutscenes(c); c.PukeSegments = InScene<PukeCheck>(c); }),
                O<ButterHandler>(b =>
                {
                    b.gameObject.tag = "Goal";
                    b.transform.position = new Vector3(-2f, 0f, 0f);
                    new GameObject("Butter", b.gameObject.scene.Data).transform.SetParent(b.transform);
                }),
                O<PukeCheck>(p => p.transform.position = new Vector3(0f, 0f, 0f)),
                O<PukeCheck>(p => p.transform.position = new Vector3(1.5f, 0f, 0f)),
                O<PukeCheck>(p => p.transform.position = new Vector3(3f, 0f, 0f))));
            // The hand sits at the left; the balloon prefab holds the balloon's script.
            Scenes.Add("BalloonScene", S(O<BalloonSceneController>(c =>
            {
                Cutscenes(c);
                c.HandCollider.transform.position = new Vector3(-3.5f, -1f, 0f);
                OnPrefab<BalloonBehavior>(c.BalloonPrefab);
            })));
            // The bar's marker loops on track 0 from the start; a loop of the bar lasts 3 s.
            Scenes.Add("BearScene", S(O<BearSceneController>(c =>
            {
                c.HUDBar.skeletonDataAsset = new Spine.Unity.SkeletonDataAsset(new Spine.SkeletonData(3f));
                c.HUDBar.loop = true;
                Set(c.HUDBar, "_animationName", "animation");
            })));
            // The car waits at the left; its environment scrolls three crossings in a row towards it, as
            // many as the hardest level has to pass. The road lines of difficulty 0 wait hidden until the
            // game shows them.
            Scenes.Add("Boomgates2Scene", S(O<Boomgates2SceneController>(),
                O<BoneheadCar>(p => p.transform.position = new Vector3(-3f, 0f, 0f)),
                O<BoneheadGate>(g => Gate(g, 3f)), O<BoneheadGate>(g => Gate(g, 6f)), O<BoneheadGate>(g => Gate(g, 9f)),
                O<BoneheadLine>(l =>
                {
                    l.Controller.Lines[0] = l.gameObject;
                    l.gameObject.SetActive(false);
                })));
            // The letter row is a UI row with its layout group; the button prefab holds the letter's script.
            Scenes.Add("BoomgatesScene", S(O<BoomgatesSceneController>(c =>
            {
                Cutscenes(c);
                c.LetterRow = c.LetterRow.gameObject.AddComponent<UI.HorizontalLayoutGroup>().transform;
                OnPrefab<BoomgatesLetterButton>(c.LetterButtonPrefab);
            })));
            // The moose (tagged Player) runs at the left and jumps by its curve; one obstacle scrolls at
            // it in world space, 12 units a second at speed 1, as the time limit reckons.
            Scenes.Add("Botch2Scene", S(O<Botch2Controller>(c =>
            {
                Cutscenes(c);
                c.Player.gameObject.tag = "Player";
                c.Player.gameObject.AddComponent<BoxCollider2D>();
                c.Player.transform.position = new Vector3(-4f, 0f, 0f);
                c.JumpCurve._Keys.AddRange(new[] { new Vector2(0f, 0f), new Vector2(0.5f, 1f), new Vector2(1f, 0f) });
            }),
                O<Botch2Moose>(),
                O<Botch2Scroller>(o =>
                {
                    o.WorldSpace = true;
                    o.Speed = 12f;
                    o.transform.position = new Vector3(8.2f, 0f, 0f);
                })));
            // Three knobs in a row; the dryer holds its intro animation until the game starts it.
            Scenes.Add("Bungle2Scene", S(O<Bungle2Controller>(c =>
            {
                Cutscenes(c);
                c.Knobs = InScene<Bungle2Knob>(c);
                c.DryerAnim.timeScale = 0f;
                Set(c.DryerAnim, "_animationName", "intro");
            }),
                O<Bungle2Knob>(k => Knob(k, -2f)), O<Bungle2Knob>(k => Knob(k, 0f)), O<Bungle2Knob>(k => Knob(k, 2f))));
            Scenes.Add("ButtonScene", S(O<ButtonSceneController>(Cutscenes)));
            // The glue cap starts at the top of its travel.
            Scenes.Add("Calamity2Scene", S(O<Calamity2SceneController>(c =>
            {
                Cutscenes(c);
                c.GlueCap.transform.localPosition = new Vector3(0f, 7.31f, 0f);
            })));
        }

        /// <summary>A Goal-tagged level crossing in the car's scrolling environment.</summary>
        static void Gate(BoneheadGate gate, float x)
        {
            gate.gameObject.tag = "Goal";
            gate.transform.SetParent(gate.Player.Environment);
            gate.transform.position = new Vector3(x, 0f, 0f);
        }

        /// <summary>A dryer knob, linked to none until the game links them.</summary>
        static void Knob(Bungle2Knob knob, float x)
        {
            knob.transform.position = new Vector3(x, 0f, 0f);
            knob.LinkedKnob = null;
        }
    }
}
