// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 1 to 10 of GameSequenceController.Scenes.

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames1To10()
        {
            // The plane flies over a ground tagged Goal (touching it crashes) under a cloud tagged Cloud,
            // both triggers. The plane's body is kinematic: its code sets the velocity, gravity included.
            Scenes.Add("AirplaneScene", S(O<AirplaneSceneController>(),
                O<AirplaneBehavior>(p =>
                {
                    p.transform.position = new Vector3(-2f, 1f, 0f);
                    p.GetComponent<Rigidbody2D>().isKinematic = true;
                }),
                Placed<BoxCollider2D>("Ground", new Vector3(0f, -3.5f, 0f), g => Trigger(g.gameObject, "Goal", new Vector2(20f, 1f))),
                O<AirplaneClouds>(c => { Trigger(c.gameObject, "Cloud", new Vector2(4f, 1f)); c.transform.position = new Vector3(-1f, 3.5f, 0f); })));
            // The butter, tagged Goal, with the turning visual as its first child, rolls over three
            // trigger segments of the spill; the pan is seen from above, so its body has no gravity.
            Scenes.Add("BaconScene", S(O<BaconController>(c => { Cutscenes(c); c.PukeSegments = InScene<PukeCheck>(c); }),
                O<ButterHandler>(b =>
                {
                    b.gameObject.tag = "Goal";
                    b.GetComponent<Rigidbody2D>().gravityScale = 0f;
                    b.transform.position = new Vector3(-2f, 0f, 0f);
                    new GameObject("Butter", b.gameObject.scene.Data).transform.SetParent(b.transform);
                }),
                O<PukeCheck>(p => Segment(p, 0f)),
                O<PukeCheck>(p => Segment(p, 1.5f)),
                O<PukeCheck>(p => Segment(p, 3f))));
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
            // The car waits at the left with a kinematic body (its code keeps it still); its environment
            // scrolls three trigger crossings in a row towards it, as many as the hardest level has to
            // pass, 4 units a second at speed 1, so that a crossing is passed within the 10 s round. The
            // road lines of difficulty 0 wait hidden until the game shows them.
            Scenes.Add("Boomgates2Scene", S(O<Boomgates2SceneController>(),
                O<BoneheadCar>(p =>
                {
                    p.transform.position = new Vector3(-3f, 0f, 0f);
                    p.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                    p.BaseSpeed = 4f;
                }),
                O<BoneheadGate>(g => Gate(g, 3f)), O<BoneheadGate>(g => Gate(g, 6f)), O<BoneheadGate>(g => Gate(g, 9f)),
                O<BoneheadLine>(l =>
                {
                    l.Controller.Lines[0] = l.gameObject;
                    l.gameObject.SetActive(false);
                })));
            // The canvas spans the screen, 640 px over the camera's 10 units of height. The letter row is
            // a UI row with its layout group, anchored at the canvas's top, from where the game slides it
            // down into view; the button prefab holds the letter's script and a collider the button's size.
            Scenes.Add("BoomgatesScene", S(O<BoomgatesSceneController>(c =>
            {
                Cutscenes(c);
                c.Canvas.localScale = Vector3.one / 64f;
                c.LetterRow = c.LetterRow.gameObject.AddComponent<UI.HorizontalLayoutGroup>().transform;
                c.LetterRow.SetParent(Child(c.Canvas.gameObject, "Top", new Vector3(0f, 320f, 0f)).transform, false);
                OnPrefab<BoomgatesLetterButton>(c.LetterButtonPrefab).GetComponent<BoxCollider2D>().size = new Vector2(100f, 100f);
            })));
            // The moose (tagged Player, with a kinematic body: its code moves it) runs at the left and
            // jumps by its curve; one trigger obstacle scrolls at it in world space, 12 units a second at
            // speed 1, as the time limit reckons.
            Scenes.Add("Botch2Scene", S(O<Botch2Controller>(c =>
            {
                Cutscenes(c);
                c.Player.gameObject.tag = "Player";
                c.Player.gameObject.AddComponent<BoxCollider2D>();
                c.Player.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                c.Player.transform.position = new Vector3(-4f, 0f, 0f);
                c.JumpCurve._Keys.AddRange(new[] { new Vector2(0f, 0f), new Vector2(0.5f, 1f), new Vector2(1f, 0f) });
            }),
                O<Botch2Moose>(),
                O<Botch2Scroller>(o =>
                {
                    o.WorldSpace = true;
                    o.GetComponent<BoxCollider2D>().isTrigger = true;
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
            Trigger(gate.gameObject, "Goal", Vector2.one);
            gate.transform.SetParent(gate.Player.Environment);
            gate.transform.position = new Vector3(x, 0f, 0f);
        }

        /// <summary>A trigger segment of the spill.</summary>
        static void Segment(PukeCheck segment, float x)
        {
            segment.GetComponent<BoxCollider2D>().isTrigger = true;
            segment.transform.position = new Vector3(x, 0f, 0f);
        }

        /// <summary>A dryer knob, linked to none until the game links them.</summary>
        static void Knob(Bungle2Knob knob, float x)
        {
            knob.transform.position = new Vector3(x, 0f, 0f);
            knob.LinkedKnob = null;
        }
    }
}
