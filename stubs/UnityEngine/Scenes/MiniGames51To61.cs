// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 51 to 60 of GameSequenceController.Scenes, and DunceHoliday2017Scene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames51To61()
        {
            Group51To61.Add();
        }

        /// <summary>This group's scenes and the helpers they are set up with, kept apart from the other groups' helpers.</summary>
        static class Group51To61
        {
            internal static void Add()
            {
                Scenes.Add("SantaHoliday2017Scene", S(O<SantaHoliday2017Controller>(Cutscenes)));
                Scenes.Add("BoneheadValentinesScene", S(
                    O<BoneheadValentineController>(g => { Cutscenes(g); Trigger(g.StopSign.gameObject, "Obstacle", new Vector2(1, 10)); }),
                    // The car drives along the road, which holds it up (the stand-in has no collision response): no gravity on it.
                    O<BoneheadValentinePlayer>(p => p.GetComponent<Rigidbody2D>().gravityScale = 0f),
                    Placed<BoxCollider2D>("Goal", new Vector3(30, 0, 0), c => Trigger(c.gameObject, "Goal", new Vector2(1, 10)))));
                Scenes.Add("CalamityValentinesScene", S(
                    O<CalamityValentinesController>(g =>
                    {
                        Cutscenes(g);
                        g.LineSegments = InScene<HeartLineSegment>(g);
                        g.CutsceneMid.SetActive(false);
                        Set(g.CutsceneMid.AddComponent<Spine.Unity.SkeletonAnimation>(), "_animationName", "cutscene_mid");
                        // A blob is a trigger with a kinematic body, so the heart's lines hear it land on them.
                        Trigger(g.PaintBlobPrefab, "Goal", new Vector2(0.5f, 0.5f));
                        g.PaintBlobPrefab.AddComponent<Rigidbody2D>().isKinematic = true;
                    }),
                    Placed<HeartLineSegment>("Heart Line 0", new Vector3(-2, 1, 0)),
                    Placed<HeartLineSegment>("Heart Line 1", new Vector3(2, 1, 0)),
                    Placed<HeartLineSegment>("Heart Line 2", new Vector3(-1, -1, 0)),
                    Placed<HeartLineSegment>("Heart Line 3", new Vector3(1, -1, 0))));
                Scenes.Add("MishapValentinesScene", S(
                    O<MishapValentinesController>(MishapValentines),
                    O<MishapValentinesBehaviour>(b => b.MishapChocolates.Clear()),
                    Placed<Transform>("Chocolates", Vector3.zero)));
                Scenes.Add("StumbleAustralianSummer2018", S(O<StumbleAustralianSummerController>(g =>
                {
                    Cutscenes(g);
                    Set(g, "failurePartTwoAnimation", "negative_scene_2");
                })));
                Scenes.Add("DummkopfAustralianSummer2018", S(
                    O<DummkopfAustralianSummerController>(DummkopfAustralianSummer),
                    Placed<DummkopfAustralianSummerBurger>("Burger 0", new Vector3(-2, 0, 0)),
                    Placed<DummkopfAustralianSummerBurger>("Burger 1", new Vector3(0, 0, 0)),
                    Placed<DummkopfAustralianSummerBurger>("Burger 2", new Vector3(2, 0, 0))));
                Scenes.Add("DoomedAustralianSummer2018", S(
                    O<DoomedAustralianSummer2018Controller>(DoomedAustralianSummer),
                    Placed<DoomedAustralianSummer2018Behaviour>("Doomed", new Vector3(0, -1.8f, 0), d =>
                    {
                        Trigger(d.gameObject, "Player", new Vector2(1.5f, 1));
                        Set(d, "doomedSpeed", 10f);
                    })));
                Scenes.Add("BotchEasterScene", S(O<BotchEasterController>(BotchEaster), O<BotchEasterBunnyScript>()));
                Scenes.Add("LaxEasterScene", S(
                    O<LaxEasterController>(LaxEaster),
                    Placed<LaxEasterBasketScript>("Basket", new Vector3(0, -3, 0), b =>
                    {
                        Object.DestroyImmediate(((Component)Get(b, "_coll")).gameObject);
                        BoxCollider2D box = b.gameObject.AddComponent<BoxCollider2D>();
                        box.size = new Vector2(2, 2);
                        Set(b, "_coll", box);
                        // Shaken by the code, the basket's body is kinematic; the eggs' triggers meet it.
                        b.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                    })));
                Scenes.Add("NumptyEaster2018Scene", S(
                    O<NumptyEaster2018Controller>(NumptyEaster2018),
                    // The hand holds the spoon at its height (no gravity on it); the egg falls unless the spoon holds it up.
                    Placed<NumptyEaster2018Egg>("Spoon", new Vector3(0, -1, 0), s =>
                    {
                        s.GetComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.3f);
                        s.GetComponent<Rigidbody2D>().gravityScale = 0f;
                    }),
                    Placed<CircleCollider2D>("Egg", new Vector3(0, -0.6f, 0), c => { c.radius = 0.3f; c.gameObject.AddComponent<Rigidbody2D>(); })));
                Scenes.Add("DunceHoliday2017Scene", S(O<DunceHoliday2017Controller>(Cutscenes)));
            }

            /// <summary>Six holders in a row at the top, one per category, six spawn points in a row at the bottom.</summary>
            static void MishapValentines(MishapValentinesController g)
            {
                Cutscenes(g);
                g.SnakeVictoryAnimation = "snake_positive";
                g.SnakeFailureAnimation = "snake_negative";
                g.Holders = First(g.Holders, 6);
                g.SpawnLoc = First(g.SpawnLoc, 6);
                for (int i = 0; i < 6; i++)
                {
                    g.Holders[i].transform.position = new Vector3(-3.75f + i * 1.5f, 2, 0);
                    g.SpawnLoc[i].position = new Vector3(-3.75f + i * 1.5f, -2.5f, 0);
                    MishapValentinesHolder holder = g.Holders[i].AddComponent<MishapValentinesHolder>();
                    holder._Category = (MishapValentinesTypes.ChocolateCategory)i;
                    Trigger(holder.gameObject, "Untagged", Vector2.one);
                    Art(holder.gameObject);
                }
                // A chocolate, moved by the code, has a kinematic body; the holders are triggers.
                OnPrefab<MishapValentinesChocolate>(g.ChocolatePrefab);
                g.ChocolatePrefab.AddComponent<BoxCollider2D>().size = new Vector2(0.8f, 0.8f);
                g.ChocolatePrefab.AddComponent<Rigidbody2D>().isKinematic = true;
                Art(g.ChocolatePrefab);
            }

            /// <summary>The three burgers on the grill, each difficulty's burn lengths, one per burger; the cutscenes' animations.</summary>
            static void DummkopfAustralianSummer(DummkopfAustralianSummerController g)
            {
                Set(g, "burgers", InScene<DummkopfAustralianSummerBurger>(g).ToList());
                Type difficulty = typeof(DummkopfAustralianSummerController).GetNestedType("DummkopfSummerGameDifficulty", BindingFlags.NonPublic);
                IList difficulties = (IList)Get(g, "miniGameDifficulties");
                for (int level = 0; level < 6; level++)
                {
                    object lengths = Activator.CreateInstance(difficulty, true);
                    float longest = 4f - level * 0.4f;
                    Set(lengths, "burnLengths", new List<float> { longest - 1f, longest - 0.5f, longest });
                    difficulties.Add(lengths);
                }
                // The cutscenes are hidden until the round ends; the burgers lie on the grill, hidden with it.
                foreach (string cutscene in new[] { "victoryCutscene", "failureCutscene" })
                {
                    Set(Get(g, cutscene), "_animationName", cutscene);
                    ((Component)Get(g, cutscene)).gameObject.SetActive(false);
                }
                foreach (DummkopfAustralianSummerBurger burger in InScene<DummkopfAustralianSummerBurger>(g)) burger.transform.SetParent(((GameObject)Get(g, "grill")).transform);
            }

            /// <summary>
            /// The beach: the ground trigger below Doomed, his run between the extents, balls dropping
            /// from the top over the spawn range, and the bounce targets off each side.
            /// </summary>
            static void DoomedAustralianSummer(DoomedAustralianSummer2018Controller g)
            {
                Cutscenes(g);
                Set(g, "minX", -5f);
                Set(g, "maxX", 5f);
                ((Transform)Get(g, "leftExtent")).position = new Vector3(-6, -1.8f, 0);
                ((Transform)Get(g, "rightExtent")).position = new Vector3(6, -1.8f, 0);
                ((Transform)Get(g, "successHitBallTarget")).position = new Vector3(7, 2, 0);
                ((Transform)Get(g, "failedHitBallTarget")).position = new Vector3(-7, 2, 0);
                BoxCollider2D ground = (BoxCollider2D)Get(g, "groundCollider");
                ground.transform.position = new Vector3(0, -3, 0);
                Trigger(ground.gameObject, "Obstacle", new Vector2(20, 1));
                DoomedAustralianSummer2018BallController prefab = (DoomedAustralianSummer2018BallController)Get(g, "ballPrefab");
                DoomedAustralianSummer2018Ball ball = (DoomedAustralianSummer2018Ball)Get(prefab, "ball");
                ball.transform.localPosition = new Vector3(0, 5, 0);
                Object.DestroyImmediate(((Component)Get(ball, "volleyball")).gameObject);
                Object.DestroyImmediate(((Component)Get(ball, "ballRigidBody")).gameObject);
                CircleCollider2D volleyball = ball.gameObject.AddComponent<CircleCollider2D>();
                volleyball.isTrigger = true;
                Set(ball, "volleyball", volleyball);
                // The ball's body is kinematic in its scripted drop; a bounce makes it dynamic, under gravity.
                Set(ball, "ballRigidBody", ball.gameObject.AddComponent<Rigidbody2D>());
                ball.IsKinematic = true;
                AnimationCurve fall = (AnimationCurve)Get(prefab, "ballFallCurve");
                fall._Keys.Add(new Vector2(0, 0));
                fall._Keys.Add(new Vector2(1, 1));
            }

            /// <summary>
            /// The map reference holds one hidden map per difficulty, each of three obscurities laid
            /// over the bunny at the centre. The title animation sits on the controller's object: its
            /// clip's event at its end calls GameStart, the last ready call. The cutscene is an object
            /// of its own, so it still plays once the title (with the controller) is hidden.
            /// </summary>
            static void BotchEaster(BotchEasterController g)
            {
                Cutscenes(g);
                Object.DestroyImmediate(g.TitleAnim.gameObject);
                g.TitleAnim = g.gameObject.AddComponent<Animation>();
                g.TitleAnim.clip._Events.Add(new KeyValuePair<float, string>(g.TitleAnim.clip.length, "GameStart"));
                g.CutsceneAnimation.transform.SetParent(null);
                GameObject maps = (GameObject)Get(g, "_MapReference");
                for (int level = 0; level < 6; level++)
                {
                    GameObject map = Child(maps, "Map " + level, Vector3.zero);
                    map.SetActive(false);
                    for (int i = 0; i < 3; i++)
                    {
                        GameObject obscurity = Child(map, "Obscurity " + i, new Vector3(0.3f * (i - 1), 0.2f * (i % 2), 0));
                        obscurity.AddComponent<SpriteRenderer>();
                        obscurity.AddComponent<BotchEasterObscurityScript>();
                    }
                }
            }

            /// <summary>The egg map: nine hidden eggs in a row at the top, enough for the most of any difficulty.</summary>
            static void LaxEaster(LaxEasterController g)
            {
                Cutscenes(g);
                g.EggDragRestrainingOrder = 0.5f;
                GameObject map = (GameObject)Get(g, "_EggMap");
                for (int i = 0; i < 9; i++)
                {
                    GameObject egg = Child(map, "Egg " + i, new Vector3(-4 + i, 2, 0));
                    egg.AddComponent<LaxEasterEggScript>();
                    egg.SetActive(false);
                }
            }

            /// <summary>The egg resting on the spoon, which holds it up; the camera that walks the race.</summary>
            static void NumptyEaster2018(NumptyEaster2018Controller g)
            {
                Cutscenes(g);
                NumptyEaster2018Egg spoon = InScene<NumptyEaster2018Egg>(g)[0];
                GameObject egg = InScene<CircleCollider2D>(g)[0].gameObject;
                Object.DestroyImmediate(g.Spoon);
                Object.DestroyImmediate(g.Egg);
                Object.DestroyImmediate(spoon.Egg.gameObject);
                g.Spoon = spoon.gameObject;
                g.Egg = egg;
                spoon.Egg = egg.transform;
                egg.AddComponent<RestsOn>().Spoon = spoon.GetComponent<Collider2D>();
                g.MainCamera.gameObject.AddComponent<NumptyEaster2018Camera>();
            }

            /// <summary>
            /// The spoon holding the egg up: the one contact response this scene needs, which the
            /// stand-in's physics lacks. While the egg's centre is over the spoon's top and they
            /// touch, it does not fall into the spoon (nor slide with it); off the spoon it falls.
            /// </summary>
            sealed class RestsOn : MonoBehaviour
            {
                internal Collider2D Spoon;

                void FixedUpdate()
                {
                    Rigidbody2D body = GetComponent<Rigidbody2D>();
                    Bounds top = Spoon.bounds;
                    bool over = Mathf.Abs(transform.position.x - top.center.x) <= top.extents.x && transform.position.y > top.max.y;
                    if (over && body.velocity.y <= 0f && GetComponent<Collider2D>().IsTouching(Spoon)) body.velocity = new Vector2(body.velocity.x, -Physics2D.gravity.y * body.gravityScale * Time.fixedDeltaTime);
                }
            }

            /// <summary>The "Sprite" and "Mask" children of a chocolate or holder.</summary>
            static void Art(GameObject go)
            {
                foreach (string name in new[] { "Sprite", "Mask" }) Child(go, name, Vector3.zero).AddComponent<SpriteRenderer>();
            }
        }
    }
}
