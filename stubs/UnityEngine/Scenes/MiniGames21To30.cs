// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 21 to 30 of GameSequenceController.Scenes.
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames21To30()
        {
            Scenes.Add("HotdogScene", S(O<HotdogSceneController>(h =>
            {
                Cutscenes(h);
                // The mustard line: four trigger pieces along y = 0, each with a kinematic body (so the
                // blobs' triggers reach them); a paint blob is a Goal-tagged trigger.
                Object.DestroyImmediate(h.LineSegments[0].gameObject);
                h.LineSegments = new[] { -2.25f, -0.75f, 0.75f, 2.25f }.Select(x => Place<HotdogLineSegment>(h, x, 0f)).ToArray();
                foreach (HotdogLineSegment s in h.LineSegments)
                {
                    BoxCollider2D box = s.GetComponent<BoxCollider2D>();
                    box.size = new Vector2(1.5f, 0.5f);
                    box.isTrigger = true;
                    s.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                }
                h.PaintBlobPrefab.tag = "Goal";
                h.PaintBlobPrefab.AddComponent<CircleCollider2D>().isTrigger = true;
            })));
            Scenes.Add("KidneyScene", S(O<KidneySceneController>(k =>
            {
                Cutscenes(k);
                // The stitch dots zigzag across the wound, each with its thread and the drag forwarder.
                for (int i = 0; i < k.Dots.Length; i++)
                {
                    k.Dots[i].transform.position = new Vector3(-3.5f + i, i % 2 == 0 ? 1f : -1f, 0f);
                    k.Dots[i].gameObject.AddComponent<KidneyDot>();
                    k.Dots[i].gameObject.AddComponent<LineRenderer>().enabled = false;
                }
            })));
            Scenes.Add("Lax2Scene", S(O<Lax2SceneController>(l =>
            {
                Cutscenes(l);
                // One row of six food slots under the hand's sweep, the layout of every difficulty.
                Lax2SceneController.FoodSlot row = new Lax2SceneController.FoodSlot();
                row.Slots = Enumerable.Range(0, 6).Select(i => Place<Transform>(l, -3.75f + i * 1.5f, 0f)).ToList();
                l.FoodSlots = Enumerable.Repeat(row, 6).ToList();
                l.Hand.position = new Vector3(0f, 1.5f, 0f);
            })));
            Scenes.Add("MooseScene", S(O<MooseSceneController>(m =>
            {
                Cutscenes(m);
                // A bullet hole: its cover behaviour and collider, and a spray of blood drops.
                m.HolePrefab.AddComponent<CircleCollider2D>().radius = 0.75f;
                m.HolePrefab.AddComponent<MooseHoleBehaviour>().Spawner.Prefab.AddComponent<MooseBloodBehaviour>();
            })));
            Scenes.Add("Ninny2Scene", S(O<Ninny2Controller>(n =>
            {
                Cutscenes(n);
                // Six symbol slots on the clipboard; six buttons, one per symbol, shown after the clipboard.
                n.ClipSlots = First(n.ClipSlots, 6);
                for (int i = 0; i < 6; i++)
                {
                    Ninny2Button b = Place<Ninny2Button>(n.GameplayContainer.transform, -2.5f + i, 0f);
                    b.Index = i;
                    b.TransitionAnim = "Press";
                    b.DownAnim = "Down";
                }
                n.GameplayContainer.SetActive(false);
                n.NinnyHeadScratch.SetActive(false);
                n.NinnyClipboard.SetActive(false);
            })));
            Scenes.Add("Numskull2Scene", S(O<Numskull2Controller>(n =>
            {
                Cutscenes(n);
                // Numskull is what the asteroids hit; the prefabs are a small, a medium and a large
                // asteroid, bodies that drift in space (no gravity), pushed hard enough to reach
                // Numskull from a corner of the screen within the 5 s round.
                n.Numskull.gameObject.tag = "Player";
                n.Numskull.gameObject.AddComponent<CircleCollider2D>().isTrigger = true;
                n.AsteroidPrefabs = First(n.AsteroidPrefabs, 3);
                for (int i = 0; i < 3; i++)
                {
                    GameObject a = n.AsteroidPrefabs[i];
                    a.AddComponent<CircleCollider2D>().radius = 0.3f + 0.25f * i;
                    a.AddComponent<Rigidbody2D>().gravityScale = 0f;
                    a.AddComponent<SpriteRenderer>();
                    Numskull2Asteroid asteroid = OnPrefab<Numskull2Asteroid>(a);
                    asteroid.Type = (Numskull2Asteroid.AsteroidType)i;
                    asteroid.FloatForce = 100f;
                    Set(asteroid.PoofAnim, "_animationName", "Poof");
                    asteroid.PoofAnim.gameObject.SetActive(false);
                }
            })));
            Scenes.Add("Numpty2Scene", S(O<Numpty2SceneController>(n =>
            {
                Cutscenes(n);
                // The trampoline is the Goal trigger Numpty bounces on; the ground below is the Obstacle trigger.
                Trigger(n.Trampoline.gameObject, "Goal", new Vector2(2f, 0.3f));
                n.Trampoline.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
                n.Trampoline.position = new Vector3(0f, -2.62f, -3f);
                Trigger(Place<BoxCollider2D>(n, 0f, -3.6f).gameObject, "Obstacle", new Vector2(16f, 0.5f));
            }), O<Numpty2Behavior>(b =>
            {
                // Numpty is a trigger whose body stays kinematic, held where the scene put it, until
                // its first throw. Its skeleton is its first child; the two targets mark the span it
                // is thrown across.
                b.GetComponent<CircleCollider2D>().isTrigger = true;
                b.GetComponent<Rigidbody2D>().isKinematic = true;
                foreach (Transform t in b.Target) Object.DestroyImmediate(t.gameObject);
                Object.DestroyImmediate(b.Controller.NumptyAnim.gameObject);
                b.Controller.NumptyAnim = Place<Spine.Unity.SkeletonAnimation>(b, 0f, 0f);
                b.Target = new[] { Place<Transform>(b.Controller, -4f, -2f), Place<Transform>(b.Controller, 4f, -2f) };
            })));
            Scenes.Add("PillScene", S(O<PillSceneController>(p =>
            {
                Cutscenes(p);
                // Six dated bottles on the shelf (each a box collider that a press picks) and six pills
                // in the cutscene, which waits paused until a pick.
                Object.DestroyImmediate(p.PillSlots[0].gameObject);
                p.PillSlots = Enumerable.Range(0, 6).Select(i => Place<PillBottle>(p, -3.75f + i * 1.5f, 0f)).ToArray();
                p.CustcenePills = First(p.CustcenePills, 6);
                Set(p.Animation, "_animationName", "Take_Pill");
                p.Animation.timeScale = 0f;
            })));
            Scenes.Add("Pillock2Scene", S(O<Pillock2SceneController>(p =>
            {
                Cutscenes(p);
                // The pour falls at x = 0; the cup, dragged along y = 0, starts to the side of it.
                p.LiquidCollider.transform.position = new Vector3(0f, 1.5f, 0f);
                p.LiquidCollider.size = new Vector2(0.3f, 2f);
                p.LiquidCollider.isTrigger = true;
                Pillock2Cup cup = Place<Pillock2Cup>(p, 3f, 0f);
                p.CupCollider.transform.SetParent(cup.transform, false);
                p.CupCollider.size = new Vector2(1.2f, 1.5f);
                p.CupAnim.transform.SetParent(cup.transform, false);
            })));
            Scenes.Add("PiranhaScene", S(O<PiranhaSceneController>(p =>
            {
                Cutscenes(p);
                p.Privates.position = new Vector3(0f, -1f, 0f);
                p.PiranhaPrefab.AddComponent<CircleCollider2D>().radius = 0.6f;
                OnPrefab<PiranhaBehaviour>(p.PiranhaPrefab);
            })));
        }

        /// <summary>A child object of the owner with the component (and its companions), placed at a world point.</summary>
        static T Place<T>(Component owner, float x, float y) where T : Component
        {
            T c = Child<T>(owner, typeof(T).Name);
            c.transform.position = new Vector3(x, y, 0f);
            return c;
        }
    }
}
