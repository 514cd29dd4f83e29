// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 11 to 20 of GameSequenceController.Scenes.
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames11To20()
        {
            // The spotlight is a trigger circle with a kinematic body (its code moves it), so it hears
            // Clod's box while it lies on him; Clod, hidden in the dark, is an object of his own beside it.
            Scenes.Add("Clod2Scene", S(O<Clod2Spotlight>(s =>
            {
                Cutscenes(s);
                s.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
                s.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                s.Clod.transform.parent = null;
                s.Clod.AddComponent<BoxCollider2D>();
            })));
            // Each difficulty's container (inactive until its round) holds a straight and a corner slot
            // and, tagged Goal, the four terminals that their wires join; a box prefab's first two
            // junction points are its wire's ends.
            Scenes.Add("Dimwit2Scene", S(O<Dimwit2Controller>(c =>
            {
                Cutscenes(c);
                Place(c.StraightBoxPrefab.JunctionPoints, new Vector3(-0.5f, 0f), new Vector3(0.5f, 0f));
                Place(c.CornerBoxPrefab.JunctionPoints, new Vector3(-0.5f, 0f), new Vector3(0f, 0.5f));
                foreach (GameObject container in c.DifficultyContainers)
                {
                    container.SetActive(false);
                    Child(container, "Straight", new Vector3(-1f, 0f)).AddComponent<Dimwit2Slot>().Type = Dimwit2Slot.SlotType.Straight;
                    Child(container, "Corner", new Vector3(1f, 0f)).AddComponent<Dimwit2Slot>().Type = Dimwit2Slot.SlotType.Corner;
                    foreach (Vector3 p in new[] { new Vector3(-1.5f, 0f), new Vector3(-0.5f, 0f), new Vector3(0.5f, 0f), new Vector3(1f, 0.5f) })
                    {
                        GameObject goal = Child(container, "Goal", p);
                        goal.tag = "Goal";
                        goal.AddComponent<CircleCollider2D>().radius = 0.1f;
                    }
                }
            })));
            // Dippy rows in place: the water, with the hill on its far shore, slides under him.
            Scenes.Add("Dippy2Scene", S(O<DippySceneController>(), O<DippyBehaviour>(d =>
            {
                d.WaterGroup.parent = null;
                d.Hill.parent = d.WaterGroup;
            })));
            // Doofus stands on the ground and throws the nest (a trigger circle on a kinematic body:
            // its code moves it) from his hands; his catch-and-throw lets go of it at its Nest_Gone
            // event, half way through. The nest bounces in its own animation when it lands.
            Scenes.Add("Doofus2Scene", S(O<Doofus2Controller>(Cutscenes),
                O<Doofus2Bean>(b =>
                {
                    b.transform.position = new Vector3(0f, -2.2f, 0f);
                    Spine.Unity.SkeletonAnimation doofus = b.GetComponent<Spine.Unity.SkeletonAnimation>();
                    Set(doofus, "_animationName", "Doofus_Throw");
                    Hold(doofus, "Doofus_Catch_Throw", 1f, ("Nest_Gone", 0.5f));
                    b.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(2f, 2.4f);
                    Object.DestroyImmediate(b.Controller.Bean.gameObject);
                    b.Controller.Bean = b.transform;
                }),
                O<Doofus2Nest>(n =>
                {
                    n.transform.position = new Vector3(0f, -1f, 0f);
                    n.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
                    n.GetComponent<Rigidbody2D>().isKinematic = true;
                    Set(n.NestAnim.AddComponent<Spine.Unity.SkeletonAnimation>(), "_animationName", "Nest_Bounce");
                    n.NestAnim.SetActive(false);
                    Object.DestroyImmediate(n.Controller.Nest.gameObject);
                    n.Controller.Nest = n.transform;
                })));
            // The road runs along z toward the camera: two lane markers on the horizon (z 0), Doomed
            // (a solid 3D box a unit wide, half a unit deep) in lane 0 nearer (z 4), and the
            // controller's eight pylons (3D trigger boxes of the same size, tagged Obstacle) waiting
            // out of sight behind the horizon, listed first so that each has started before the
            // controller places one. The car's cutscene is a skeleton; the win's cutscene lasts 2.5 s
            // (the code sorts it behind the boss at 2.07 s).
            Entry[] doomed = new Entry[9];
            for (int i = 0; i < 8; i++)
            {
                int n = i;
                doomed[i] = O<Doomed2Pylon>(p =>
                {
                    p.Controller.Pylons[n] = p;
                    p.transform.position = new Vector3(0f, 0f, -100f);
                    p.gameObject.tag = "Obstacle";
                    Collider box = p.gameObject.AddComponent<Collider>();
                    box.isTrigger = true;
                    box._Size = new Vector3(1f, 1f, 0.5f);
                });
            }
            doomed[8] = O<Doomed2Controller>(c =>
            {
                Cutscenes(c);
                Place(c.LaneMarkers, new Vector3(-1f, 0f, 0f), new Vector3(1f, 0f, 0f));
                c.Doomed.transform.position = new Vector3(0f, 0f, 4f);
                c.Doomed.gameObject.AddComponent<Collider>()._Size = new Vector3(1f, 1f, 0.5f);
                Hold(c.CutsceneAnimation, c.VictoryAnimation, 2.5f);
                c.CutsceneCar.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
            });
            Scenes.Add("Doomed2Scene", doomed);
            Scenes.Add("DrugScene", S(O<DrugSceneController>()));
            // The drum (held still until the round starts) plays its start animation, then spins;
            // four square quadrants lie around its centre in counter-clockwise order, from top right.
            Scenes.Add("DryerScene", S(O<DryerSceneController>(c =>
            {
                Cutscenes(c);
                c.DryerAnim.timeScale = 0f;
                Set(c.DryerAnim, "_animationName", "start");
                c.Quadrants = First(c.Quadrants, 4);
                Place(c.Quadrants.Select(q => q.gameObject).ToArray(), new Vector3(1f, 1f), new Vector3(-1f, 1f), new Vector3(-1f, -1f), new Vector3(1f, -1f));
                foreach (Collider2D q in c.Quadrants) ((BoxCollider2D)q).size = new Vector2(2f, 2f);
            })));
            Scenes.Add("FireScene", S(O<FireSceneController>()));
            Scenes.Add("GlueScene", S(O<GlueSceneController>(Cutscenes)));
            // Hapless tiptoes from the left toward the goal past the sleeping bear, a unit a step.
            Scenes.Add("Hapless2Scene", S(O<Hapless2SceneController>(c =>
            {
                Cutscenes(c);
                c.MoveSpeed = 1f;
                c.Bean.transform.position = new Vector3(-3f, -1f, 0f);
                c.Goal.transform.position = new Vector3(0.5f, -1f, 0f);
            })));

            // The skeleton's data asset, holding what its art holds for one animation: its length and events.
            void Hold(Spine.Unity.SkeletonAnimation skeleton, string animation, float length, params (string, float)[] events)
            {
                skeleton.skeletonDataAsset = new Spine.Unity.SkeletonDataAsset();
                skeleton.skeletonDataAsset.GetSkeletonData(true).Hold(animation, length, events);
            }

            // Sets the local positions of the first objects of a list.
            void Place(GameObject[] objects, params Vector3[] localPositions)
            {
                for (int i = 0; i < localPositions.Length; i++) objects[i].transform.localPosition = localPositions[i];
            }
        }
    }
}
