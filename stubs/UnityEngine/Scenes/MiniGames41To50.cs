// Part of the scene table stand-in (SceneTable.cs): the scenes of mini-games 41 to 50 of GameSequenceController.Scenes.
using System;
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        static partial void MiniGames41To50()
        {
            Scenes.Add("WireScene", S(O<WireSceneController>(c => { Cutscenes(c); c.WireTops = new GameObject[4]; c.WireBottoms = new GameObject[4]; }),
                WireTop(0), WireTop(1), WireTop(2), WireTop(3), WireBottom(0), WireBottom(1), WireBottom(2), WireBottom(3)));
            Scenes.Add("Putz2Scene", S(O<Putz2Controller>(Cutscenes),
                O<Putz2Player>(p =>
                {
                    p.gameObject.tag = "Player";
                    p.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                    p.transform.position = new Vector3(-3f, 0f, 0f);
                }),
                O<Putz2Bird>(b => { b.GetComponent<BoxCollider2D>().isTrigger = true; b.transform.position = new Vector3(-1f, -1.2f, 0f); }),
                // A cloud drifts behind Putz: a trigger that nothing hears.
                O<Putz2Cloud>(c => { c.GetComponent<BoxCollider2D>().isTrigger = true; c.transform.position = new Vector3(4f, 4f, 0f); })));
            Scenes.Add("Dunce2Scene", S(O<Dunce2Controller>(Dunce2Organs), Dunce2GoalAt(Dunce2Organ.OrganType.Heart, -3f, 0),
                Dunce2GoalAt(Dunce2Organ.OrganType.Lungs, -1f, 90), Dunce2GoalAt(Dunce2Organ.OrganType.KidneyL, 1f, 180), Dunce2GoalAt(Dunce2Organ.OrganType.KidneyR, 3f, 270)));
            Scenes.Add("PirateClodScene", S(O<PirateClodSceneController>(PirateClodAnchors), PirateClodChestAt(0), PirateClodChestAt(1), PirateClodChestAt(2)));
            Scenes.Add("PirateDippyScene", S(O<PirateDippySceneController>(Cutscenes)));
            Scenes.Add("PirateStupeScene", S(O<PirateStupeSceneController>(PirateStupeBoat), O<PirateStupe>(s =>
            {
                s.Controller.StupeParent = s.transform;
                s.Controller.StupeCollider = s.GetComponent<BoxCollider2D>();
                s.GetComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
                s.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                s.gameObject.SetActive(false);
            })));
            Scenes.Add("NinnyHalloweenScene", S(O<NinnyHalloweenController>(c =>
            {
                Cutscenes(c);
                c.ClipSlots = c.ClipSlots.Take(5).ToArray();
                c.GameplayContainer.SetActive(false);
            }), NinnyPotion(0), NinnyPotion(1), NinnyPotion(2), NinnyPotion(3), NinnyPotion(4)));
            Scenes.Add("DimwitHalloweenScene", S(O<DimwitHalloweenController>(c =>
            {
                Cutscenes(c);
                c.Boards = c.Boards.Take(3).ToArray();
                foreach (GameObject board in c.Boards) board.SetActive(false);
            }), DimwitNail(0), DimwitNail(1), DimwitNail(2), DimwitNail(3), DimwitNail(4), DimwitNail(5)));
            Scenes.Add("HaplessHalloweenScene", S(O<HaplessHalloweenController>(c =>
            {
                Cutscenes(c);
                c.Anchors = c.Anchors.Take(4).ToArray();
                for (int i = 0; i < 4; i++) c.Anchors[i].position = new Vector3(new[] { -4f, -2f, 2f, 4f }[i], 4.61f, 0f);
                // A candy falls by its own body under gravity (a side view) into the pumpkin's Goal trigger.
                c.CandyPrefab.AddComponent<SpriteRenderer>();
                AddCompanions(c.CandyPrefab.AddComponent<HaplessHalloweenCandy>());
            }), O<HaplessHalloweenPumpkin>(p =>
            {
                Trigger(p.gameObject, "Goal", new Vector2(1.5f, 1f));
                p.transform.position = new Vector3(0f, -3f, 0f);
            })));
            Scenes.Add("DoofusHoliday2017Scene", S(O<DoofusHolidayController>(c =>
            {
                Cutscenes(c);
                c.Rocks = c.Rocks.Take(2).ToArray();
                foreach (GameObject rock in c.Rocks) rock.SetActive(false);
            }), O<DoofusHolidayBall>(b =>
            {
                // The table is seen from above: the tilt's pushes roll the ball, no gravity pulls it.
                b.GetComponent<Rigidbody2D>().gravityScale = 0f;
                b.transform.position = new Vector3(-6.5f, 0f, 0f);
            }),
                PukePatch(0), PukePatch(1), PukePatch(2), PukePatch(3), PukePatch(4), PukePatch(5),
                PukePatch(6), PukePatch(7), PukePatch(8), PukePatch(9), PukePatch(10), PukePatch(11)));
        }

        /// <summary>The top end of a wire in its slot (0 to 3 from the left), hidden until the round picks it.</summary>
        static Entry WireTop(int slot)
        {
            return O<WireBehaviour>(w =>
            {
                w.Location = (WireBehaviour.WireLocation)slot;
                w.Controller.WireTops[slot] = WireSlot(w.gameObject, slot, 3f);
            });
        }

        static Entry WireBottom(int slot)
        {
            return O<WireBottomBehaviour>(w =>
            {
                w.Location = (WireBehaviour.WireLocation)slot;
                w.Controller.WireBottoms[slot] = WireSlot(w.gameObject, slot, -3f);
            });
        }

        static GameObject WireSlot(GameObject end, int slot, float y)
        {
            end.transform.position = new Vector3(-3f + 2f * slot, y, 0f);
            end.SetActive(false);
            return end;
        }

        /// <summary>The organ prefabs, one of each type, spawned at the bottom.</summary>
        static void Dunce2Organs(Dunce2Controller c)
        {
            Cutscenes(c);
            c.SpawnPoint.position = new Vector3(0f, -3f, 0f);
            foreach (Dunce2Organ.OrganType type in Enum.GetValues(typeof(Dunce2Organ.OrganType)))
            {
                Dunce2Organ organ = new GameObject(type + "Prefab", null).AddComponent<Dunce2Organ>();
                // The organ's body is kinematic: the drag moves it, and the goal's trigger hears it.
                organ.gameObject.AddComponent<BoxCollider2D>();
                organ.gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
                organ.Type = type;
                organ.Sprite.AddComponent<SpriteRenderer>();
                organ.Shadow.AddComponent<SpriteRenderer>();
                c.OrganPrefabs.Add(organ.gameObject);
            }
        }

        /// <summary>The trigger where an organ of the type snaps in, turned as it must be.</summary>
        static Entry Dunce2GoalAt(Dunce2Organ.OrganType type, float x, int rotation)
        {
            return O<Dunce2Goal>(g =>
            {
                g.Type = type;
                g.Rotation = rotation;
                g.GetComponent<BoxCollider2D>().isTrigger = true;
                g.transform.position = new Vector3(x, 2f, 0f);
            });
        }

        /// <summary>The three places the chests stand in, left to right.</summary>
        static void PirateClodAnchors(PirateClodSceneController c)
        {
            Cutscenes(c);
            for (int i = 0; i < 3; i++)
            {
                c.Anchors[i] = new GameObject("Anchor" + i, c.gameObject.scene.Data);
                c.Anchors[i].transform.position = new Vector3(-3f + 3f * i, 0f, 0f);
            }
        }

        /// <summary>A chest, whose box takes the tap (OnMouseDown) where it stands.</summary>
        static Entry PirateClodChestAt(int i)
        {
            return O<PirateClodChest>(chest => chest.Controller.Chests[i] = chest);
        }

        /// <summary>The cannon and its dots at the origin, the boat (the goal) at the height it fires from.</summary>
        static void PirateStupeBoat(PirateStupeSceneController c)
        {
            Cutscenes(c);
            Trigger(c.BoatCollider.gameObject, "Goal", new Vector2(0.4f, 0.3f));
            c.BoatCollider.transform.position = new Vector3(1.8f, 0f, 0f);
        }

        /// <summary>A potion standing on the shelf (a body held still until knocked), shown with the gameplay.</summary>
        static Entry NinnyPotion(int index)
        {
            return O<NinnyHalloweenButton>(b =>
            {
                b.Index = index;
                b.FallDirection = index % 2 == 0 ? 1 : -1;
                b.GetComponent<Rigidbody2D>().isKinematic = true;
                b.transform.SetParent(b.Controller.GameplayContainer.transform, false);
                b.transform.position = new Vector3(-4f + 2f * index, -1f, 0f);
            });
        }

        /// <summary>A nail with its four stages, two to a board.</summary>
        static Entry DimwitNail(int i)
        {
            return O<DimwitHalloweenNail>(n =>
            {
                for (int k = 0; k < n.Nails.Length; k++) n.Nails[k] = Child(n.gameObject, "Stage" + k, Vector3.zero);
                n.transform.SetParent(n.Controller.Boards[i / 2].transform, false);
                n.transform.localPosition = new Vector3(i % 2 - 0.5f, 0f, 0f);
            });
        }

        /// <summary>A patch of the trail that the ball rolls over, left to right.</summary>
        static Entry PukePatch(int i)
        {
            return O<PukeCheck>(p =>
            {
                Trigger(p.gameObject, "Untagged", new Vector2(0.5f, 0.5f));
                p.transform.position = new Vector3(-5.5f + i, 0f, 0f);
            });
        }
    }
}
