// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 31 to 40 of GameSequenceController.Scenes.
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames31To40()
        {
            // Four beans in a row above their goals (Start hides one); the train cutscene waits off.
            Scenes.Add("PlatformScene", S(O<PlatformSceneController>(c =>
            {
                c.Beans = InScene<PlatformBeanBehaviour>(c);
                Cutscene(c, "animation");
            }), Bean(-3f), Bean(-1f), Bean(1f), Bean(3f)));
            // Three doors in a row, one of them safe.
            Scenes.Add("PsychoScene", S(O<PsychoSceneController>(c =>
            {
                c.Doors = InScene<PsychoDoor>(c);
                Cutscene(c);
            }), At<PsychoDoor>(-3f, 0f), At<PsychoDoor>(0f, 0f), At<PsychoDoor>(3f, 0f)));
            // The puke guy retches (the scene's first animation), then paint blobs (Goal-tagged
            // triggers with a kinematic body, laid where the finger goes) cover the twenty
            // segments of the floor.
            Scenes.Add("PukeScene", S(new[] { O<PukeSceneController>(c =>
            {
                Set(c.PukeGuy, "_animationName", "puke");
                c.PaintBlobPrefab.tag = "Goal";
                c.PaintBlobPrefab.AddComponent<CircleCollider2D>().isTrigger = true;
                c.PaintBlobPrefab.AddComponent<Rigidbody2D>().isKinematic = true;
                c.PukeSegments = InScene<PukeCheck>(c);
                Cutscene(c);
            }) }.Concat(Enumerable.Range(0, 20).Select(i => O<PukeCheck>(p =>
            {
                p.transform.position = new Vector3(-4.75f + 0.5f * i, -3f, 0f);
                Object.DestroyImmediate(p.Collider.gameObject);
                p.Collider = p.GetComponent<BoxCollider2D>();
                ((BoxCollider2D)p.Collider).size = new Vector2(0.5f, 0.5f);
            }))).ToArray()));
            // The spaceman, his helmet (the goal) and the drifting asteroids, bodies without
            // gravity (a top view); the edge collider around the screen has its five points. The
            // spaceman and his helmet stand apart until Start places them.
            Scenes.Add("SpaceScene", S(O<SpaceSceneController>(c =>
            {
                c.Player = InScene<SpacePlayer>(c)[0].gameObject;
                c.Helmet = InScene<SpaceHelmet>(c)[0].gameObject;
                OnPrefab<SpaceAsteroid>(c.AsteroidPrefab).GetComponent<Rigidbody2D>().gravityScale = 0f;
                c.WorldCollider.points = new Vector2[5];
                Cutscene(c);
            }), Placed<SpacePlayer>("SpacePlayer", new Vector3(-3f, 0f, 0f), p => p.GetComponent<Rigidbody2D>().gravityScale = 0f),
                Placed<SpaceHelmet>("SpaceHelmet", new Vector3(3f, 0f, 0f), h =>
            {
                h.gameObject.tag = "Goal";
                h.GetComponent<Rigidbody2D>().gravityScale = 0f;
            })));
            // The camera carries the walker (a Goal-tagged collider on a kinematic body) along the
            // road past three crossing gates to the death zone; the goal lies beyond the gates.
            // Gates, death zone and goal are triggers.
            Scenes.Add("Stumble2Scene", S(O<Stumble2SceneController>(c =>
            {
                c.TravelVector = new Vector2(1f, 0f);
                c.AwayVector = new Vector2(0f, 1f);
                c.StumbleAnim.transform.SetParent(c.MainCamera.transform);
                c.StumbleAnim.gameObject.tag = "Goal";
                c.StumbleAnim.gameObject.AddComponent<BoxCollider2D>();
                c.StumbleAnim.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                c.Gates = InScene<Stumble2Gate>(c);
                c.DeathZone = InScene<Stumble2DeathZone>(c)[0].gameObject;
                Cutscene(c);
            }), TriggerAt<Stumble2Gate>(4f, 0f), TriggerAt<Stumble2Gate>(7f, 0f), TriggerAt<Stumble2Gate>(10f, 0f),
                TriggerAt<Stumble2DeathZone>(14f, 0f), TriggerAt<Stumble2Goal>(7f, 5f, new Vector2(20f, 2f))));
            // The plane (a kinematic body) on the middle of three lanes; eight cacti
            // (Obstacle-tagged triggers) ride the ground, hidden until placed; a barrier runs
            // along the top.
            Scenes.Add("Stupe2Scene", S(new[] { O<Stupe2SceneController>(c =>
            {
                c.ForwardAngle = 36.5f;
                c.BarrierLength = 1f;
                c.LaneMarkers = First(c.LaneMarkers, 3);
                c.Cacti = InScene<Stupe2Cactus>(c);
                Cutscene(c);
            }), O<Stupe2Behavior>(p => p.gameObject.AddComponent<Rigidbody2D>().isKinematic = true), O<Stupe2Barrier>(b => b.transform.SetParent(b.Controller.TopBarrier.transform)) }
                .Concat(Enumerable.Range(0, 8).Select(i => O<Stupe2Cactus>(x =>
            {
                x.gameObject.tag = "Obstacle";
                x.GetComponent<BoxCollider2D>().isTrigger = true;
                x.transform.SetParent(x.Controller.Ground.transform);
                x.gameObject.SetActive(false);
            }))).ToArray()));
            // A container of sliding items for each difficulty (2, 2, 3, 3, 4, 4), item i on shelf i;
            // the sink's water (Goal triggers) beside the shelves' ends.
            int[] itemCounts = { 2, 2, 3, 3, 4, 4 };
            float[] shelves = { 4f, 1.5f, -1f, -3.5f };
            Scenes.Add("Toast2Scene", S(new[] { O<Toast2SceneController>(c =>
            {
                c.DifficultyContainers = First(c.DifficultyContainers, 6);
                foreach (GameObject container in c.DifficultyContainers) container.SetActive(false);
            }), Water(-5.5f), Water(5.5f) }.Concat(shelves.Select(y => O<BoxCollider2D>(b =>
            {
                b.transform.position = new Vector3(0f, y - 0.1f, 0f);
                b.size = new Vector2(6f, 0.2f);
            }))).Concat(Enumerable.Range(0, 6).SelectMany(d => Enumerable.Range(0, itemCounts[d]).Select(i => O<FallingItem>(f =>
            {
                f.Index = i;
                f.transform.position = new Vector3(0f, shelves[i], 0f);
                f.transform.SetParent(f.Controller.DifficultyContainers[d].transform);
                f.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.6f);
            })))).ToArray()));
            // The fork (a kinematic body) stands in the toaster's slot, between its two sides (triggers).
            Scenes.Add("ToastScene", S(O<ToastSceneController>(c => Cutscene(c)), O<ForkBehaviour>(f =>
            {
                f.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 3f);
                f.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
            }), Side(-0.75f), Side(0.75f)));
            // Three beans walking in a row to the platform's gap (2.25 to 3.08), the first at 1.75:
            // Start puts the other two 2 to 6 units behind each other, so the last is at worst
            // 14.66 units from safety (4.41), which it walks in 9.8 s at the slowest speed (1.5),
            // within the 10 s round.
            Scenes.Add("TrainJumpScene", S(O<TrainJumpSceneController>(c =>
            {
                c.Beans = InScene<TrainBeanBeahviour>(c);
                Cutscene(c, "animation");
            }), TrainBean(1.75f), TrainBean(-0.25f), TrainBean(-2.25f)));
            // The wasp prefab: its script and collider (the controller hands itself to each copy).
            Scenes.Add("WaspScene", S(O<WaspSceneController>(c =>
            {
                OnPrefab<WaspBehaviour>(c.WaspPrefab);
                Cutscene(c);
            })));

            // Helpers of this group's scenes, local so that they meet no other group's names.

            // The game's cutscene, off until the round ends: the animation it plays once shown, or
            // else the victory and failure animations that MiniGame plays on it.
            static void Cutscene(MiniGame game, string animation = null)
            {
                game.CutsceneAnimation.gameObject.SetActive(false);
                if (animation != null) Set(game.CutsceneAnimation, "_animationName", animation);
                else Cutscenes(game);
            }

            static Entry At<T>(float x, float y) where T : Component
            {
                return O<T>(c => c.transform.position = new Vector3(x, y, 0f));
            }

            static Entry TrainBean(float x)
            {
                return O<TrainBeanBeahviour>(b =>
                {
                    b.transform.position = new Vector3(x, 0f, 0f);
                    b.JumpCurve = new AnimationCurve();
                    b.JumpCurve._Keys.AddRange(new[] { new Vector2(0f, 0f), new Vector2(0.5f, 1f), new Vector2(1f, 0f) });
                });
            }

            static Entry TriggerAt<T>(float x, float y, Vector2? size = null) where T : Component
            {
                return O<T>(t =>
                {
                    Trigger(t.gameObject, "Untagged", size ?? Vector2.one);
                    t.transform.position = new Vector3(x, y, 0f);
                });
            }

            static Entry Side(float x)
            {
                return O<BoxCollider2D>(b =>
                {
                    Trigger(b.gameObject, "Untagged", new Vector2(0.5f, 4f));
                    b.transform.position = new Vector3(x, 0f, 0f);
                });
            }

            static Entry Water(float x)
            {
                return O<BoxCollider2D>(g =>
                {
                    Trigger(g.gameObject, "Goal", new Vector2(5f, 10f));
                    g.transform.position = new Vector3(x, 0f, 0f);
                });
            }

            static Entry Bean(float x)
            {
                return O<PlatformBeanBehaviour>(b =>
                {
                    b.transform.position = new Vector3(x, 2f, -1f);
                    b.Goal.SetParent(null);
                    b.Goal.position = new Vector3(x, -2f, 0f);
                });
            }
        }
    }
}
