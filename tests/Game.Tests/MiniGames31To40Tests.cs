using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
    /// <summary>Input for the mini-games 31 to 40 as the engine delivers it.</summary>
    public abstract class MiniGames31To40Test : MiniGameTest
    {
        int _Events;

        /// <summary>MiniGameTest.Play, noting the analytics events so far.</summary>
        protected new T Play<T>(string scene, int difficulty = 0) where T : MiniGame
        {
            T game = base.Play<T>(scene, difficulty);
            _Events = Analytics.Events.Count;
            return game;
        }

        /// <summary>
        /// The round's result as NextGame records it (MiniGameTest.RoundResult reads DidWin, which
        /// the run's start already set true, so it cannot tell a win from no result yet); the
        /// action, where given, runs after each frame.
        /// </summary>
        protected bool? Result(float maxSeconds = 20f, System.Action eachFrame = null)
        {
            for (int i = 0; i <= maxSeconds * 60f; i++)
            {
                string ended = Analytics.Events.Skip(_Events).Select(e => e.Key).FirstOrDefault(k => k == "UserWinGame" || k == "UserFailGame");
                if (ended != null) return ended == "UserWinGame";
                Engine.Frame();
                if (eachFrame != null) eachFrame();
            }
            return null;
        }

        readonly HashSet<Collider2D> _Touching = new HashSet<Collider2D>();

        /// <summary>
        /// The physics engine's step for a moving collider: OnTriggerEnter2D and OnTriggerExit2D
        /// to both objects as it comes to touch or leaves each of the triggers.
        /// </summary>
        protected void Triggers(Collider2D mover, IEnumerable<Collider2D> triggers)
        {
            foreach (Collider2D t in triggers)
            {
                bool now = mover.IsTouching(t);
                if (now == _Touching.Contains(t)) continue;
                string message = now ? "OnTriggerEnter2D" : "OnTriggerExit2D";
                if (now) _Touching.Add(t); else _Touching.Remove(t);
                Engine.Send(t.gameObject, message, mover);
                Engine.Send(mover.gameObject, message, t);
            }
        }

        /// <summary>
        /// A press on the object's collider, moved to a world point in steps and let go: the engine
        /// sends OnMouseDown, OnMouseDrag each held frame and OnMouseUp to the collider pressed.
        /// </summary>
        protected static void MouseDrag(GameObject go, Vector3 to, int steps = 5)
        {
            Vector3 from = go.transform.position;
            Assert.Contains(go.GetComponent<Collider2D>(), Physics2D.OverlapPointAll(from));
            Engine.MouseDown(Engine.ScreenOf(from));
            Engine.Frame();
            Engine.Send(go, "OnMouseDown");
            for (int i = 1; i <= steps; i++)
            {
                Engine.MouseMove(Engine.ScreenOf(Vector3.Lerp(from, to, (float)i / steps)));
                Engine.Frame();
                Engine.Send(go, "OnMouseDrag");
            }
            Engine.MouseUp();
            Engine.Frame();
            Engine.Send(go, "OnMouseUp");
        }

        /// <summary>The physics engine's step for the bodies: gravity on the dynamic ones, then each moves by its velocity.</summary>
        protected static void Move(IEnumerable<Rigidbody2D> bodies)
        {
            foreach (Rigidbody2D body in bodies)
            {
                if (!body.isKinematic) body.velocity += Physics2D.gravity * Time.deltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            }
        }

        protected static void Tap(GameObject go) { MouseDrag(go, go.transform.position, 0); }
    }

    public class PlatformSceneTests : MiniGames31To40Test
    {
        [Fact]
        public void DraggingEachShownBeanDownOntoItsGoalWins()
        {
            PlatformSceneController game = Play<PlatformSceneController>("PlatformScene");
            PlatformBeanBehaviour[] shown = game.Beans.Where(b => b.gameObject.activeSelf).ToArray();
            Assert.Equal(3, shown.Length);
            foreach (PlatformBeanBehaviour bean in shown) MouseDrag(bean.gameObject, bean.Goal.position - Vector3.up);
            Assert.All(shown, b => Assert.True(b.IsGoal));
            Assert.True(Result());
        }

        [Fact]
        public void ABeanLetGoShortOfItsGoalGoesBackAndTheTimeOutFails()
        {
            PlatformSceneController game = Play<PlatformSceneController>("PlatformScene", 5);
            PlatformBeanBehaviour bean = game.Beans.First(b => b.gameObject.activeSelf);
            MouseDrag(bean.gameObject, bean.transform.position + Vector3.down);
            Assert.False(bean.IsGoal);
            Assert.Equal(2f, bean.transform.position.y);
            Assert.False(Result());
            Assert.False(bean);
        }
    }

    public class PsychoSceneTests : MiniGames31To40Test
    {
        [Fact]
        public void TappingTheSafeDoorWins()
        {
            PsychoSceneController game = Play<PsychoSceneController>("PsychoScene");
            Tap(game.Doors.Single(d => d.IsSafe).gameObject);
            Assert.True(game.Tapped);
            Assert.True(Result());
        }

        [Fact]
        public void OnlyTheFirstDoorTappedCountsAndAPsychoDoorFails()
        {
            PsychoSceneController game = Play<PsychoSceneController>("PsychoScene", 5);
            Tap(game.Doors.First(d => !d.IsSafe).gameObject);
            Tap(game.Doors.Single(d => d.IsSafe).gameObject);
            Assert.False(Result());
        }
    }

    public class PukeSceneTests : MiniGames31To40Test
    {
        /// <summary>Drags the puke across the floor, then sends each segment the blobs that landed on it.</summary>
        static void Puke(PukeSceneController game, float toX)
        {
            Engine.Drag(game.gameObject, Engine.ScreenOf(new Vector3(-4.75f, -3f)), Engine.ScreenOf(new Vector3(toX, -3f)), 150);
            Collider2D[] blobs = game.PaintHolder.gameObject.GetComponentsInChildren<Collider2D>();
            Assert.NotEmpty(blobs);
            foreach (PukeCheck segment in game.PukeSegments)
            {
                foreach (Collider2D blob in blobs.Where(b => b.IsTouching(segment.Collider))) Engine.Send(segment.gameObject, "OnTriggerEnter2D", blob);
            }
        }

        [Fact]
        public void PukeDraggedOverTheWholeFloorWins()
        {
            PukeSceneController game = Play<PukeSceneController>("PukeScene");
            Puke(game, 4.75f);
            Assert.True(game.Puke.activeSelf);
            Assert.True(Result());
        }

        [Fact]
        public void HalfTheFloorCoveredFailsAtTheTimeOut()
        {
            PukeSceneController game = Play<PukeSceneController>("PukeScene");
            Puke(game, 0f);
            Assert.False(Result());
            Assert.InRange(game.PukeSegments.Count(s => s.IsCovered), 10, 18);
        }
    }

    public class SpaceSceneTests : MiniGames31To40Test
    {
        /// <summary>
        /// Holds the phone flat while the game calibrates, then tilts it toward the helmet each
        /// frame; the test moves the spaceman by his velocity and reports the collision with the
        /// helmet, as the physics engine would.
        /// </summary>
        static void FlyToTheHelmet(SpaceSceneController game, float seconds)
        {
            Engine.Frames(6);
            Transform player = game.Player.transform;
            Collider2D helmet = game.Helmet.GetComponent<Collider2D>();
            for (int i = 0; i < seconds * 60f && !game.GameOver; i++)
            {
                Vector3 toward = (game.Helmet.transform.position - player.position).normalized;
                Engine.Tilt(new Vector3(toward.x, toward.y, -1f));
                Engine.Frame();
                player.position += (Vector3)game.Player.GetComponent<Rigidbody2D>().velocity * Time.deltaTime;
                if (game.Player.GetComponent<Collider2D>().IsTouching(helmet)) Engine.Send(game.Player, "OnCollisionEnter2D", new Collision2D(helmet));
            }
        }

        [Fact]
        public void TiltingTheSpacemanOntoHisHelmetWins()
        {
            SpaceSceneController game = Play<SpaceSceneController>("SpaceScene");
            Assert.True(Vector3.Distance(game.Player.transform.position, game.Helmet.transform.position) >= SpaceSceneController.MinDistance);
            FlyToTheHelmet(game, 5f);
            Assert.True(Result());
        }

        [Fact]
        public void LyingStillAmongTheAsteroidsFailsAtTheTimeOut()
        {
            SpaceSceneController game = Play<SpaceSceneController>("SpaceScene", 5);
            Assert.Equal(4, game.GameScene.GetComponentsInChildren<SpaceAsteroid>().Length);
            Assert.False(Result());
        }
    }

    public class Stumble2SceneTests : MiniGames31To40Test
    {
        /// <summary>Plays the round, tapping once the condition holds; the walker meets the scene's triggers on the way.</summary>
        bool? Walk(Stumble2SceneController game, System.Func<bool> tapWhen)
        {
            Collider2D walker = game.StumbleAnim.GetComponent<Collider2D>();
            Collider2D[] triggers = Object.FindObjectsOfType<Collider2D>().Where(c => c != walker).ToArray();
            bool tapped = false;
            return Result(20f, () =>
            {
                Triggers(walker, triggers);
                if (!tapped && tapWhen()) Engine.Click(game.gameObject, new Vector2(480f, 320f));
                tapped |= tapWhen();
            });
        }

        [Fact]
        public void TappingAtTheOpenCrossingLetsTheWalkerCrossToTheGoal()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene");
            Stumble2Gate gate = game.Gates.Single(g => g.gameObject.activeSelf);
            Assert.True(Walk(game, () => gate.InSafeZone));
            Assert.True(game.WalkingAway);
        }

        [Fact]
        public void TappingAwayFromTheCrossingGetsTheWalkerHitByTheTrain()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene", 5);
            Assert.False(Walk(game, () => true));
            Assert.True(game.MainCamera.transform.position.x < 1f);
        }

        [Fact]
        public void NoTapCarriesTheWalkerIntoTheDeathZone()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene");
            Assert.False(Walk(game, () => false));
            Assert.True(game.MainCamera.transform.position.x >= 12f);
        }
    }

    public class Stupe2SceneTests : MiniGames31To40Test
    {
        /// <summary>
        /// Flies the round: each frame the plane meets the cacti it touches; when a cactus comes
        /// near, the player swipes one lane toward a lane free of cacti (dodge) or toward the
        /// cactus (not).
        /// </summary>
        bool? Fly(Stupe2SceneController game, bool dodge)
        {
            Collider2D plane = game.Airplane.GetComponent<Collider2D>();
            Vector2 right = new Vector2(Mathf.Cos((game.ForwardAngle - 55f) * Mathf.Deg2Rad), Mathf.Sin((game.ForwardAngle - 55f) * Mathf.Deg2Rad));
            Vector2 middle = game.LaneMarkers[1].transform.position;
            return Result(20f, () =>
            {
                Stupe2Cactus[] cacti = game.Cacti.Where(c => c.gameObject.activeInHierarchy).ToArray();
                Triggers(plane, cacti.Select(c => c.GetComponent<Collider2D>()));
                if (game.GameOver || game.Airplane.Dead) return;
                // The lanes with a cactus less than three units ahead or not yet passed: its place
                // on the ground in steps along the track (F) and across the lanes (R, 55° off it).
                Vector2 f = game.ForwardDirection;
                float det = f.x * right.y - f.y * right.x;
                int[] near = cacti.Select(c => (Vector2)c.transform.position - middle)
                    .Where(d => (d.x * right.y - d.y * right.x) / det > -1.3f && (d.x * right.y - d.y * right.x) / det < 3f)
                    .Select(d => (int)System.Math.Round((f.x * d.y - f.y * d.x) / det / game.LaneDistance) + 1).ToArray();
                int lane = game.Airplane.CurrentLane, target = lane;
                if (dodge && near.Contains(lane)) target = new[] { 0, 1, 2 }.Where(l => !near.Contains(l)).OrderBy(l => Mathf.Abs(l - lane)).First();
                if (!dodge && near.Length > 0) target = near[0];
                if (target == lane) return;
                Vector2 from = new Vector2(480f, 320f);
                Engine.Drag(game.gameObject, from, from + right * Mathf.Sign(target - lane) * 250f, 2);
            });
        }

        [Fact]
        public void SwipingAroundTheCactiSurvivesToTheTimeOutAndWins()
        {
            Stupe2SceneController game = Play<Stupe2SceneController>("Stupe2Scene");
            Assert.True(Fly(game, true));
            Assert.True(game.DistanceTravelled >= 19f);
        }

        [Fact]
        public void SwipingIntoACactusCrashes()
        {
            Stupe2SceneController game = Play<Stupe2SceneController>("Stupe2Scene", 5);
            Assert.False(Fly(game, false));
            Assert.True(game.Airplane.Dead);
        }
    }

    public class Toast2SceneTests : MiniGames31To40Test
    {
        /// <summary>
        /// Plays the round: the items slide by their velocity, an item in the water splashes; the
        /// player, where he keeps them, drags each item nearing its shelf's end back
        /// to the middle.
        /// </summary>
        bool? Keep(Toast2SceneController game, bool keep)
        {
            FallingItem[] items = Object.FindObjectsOfType<FallingItem>();
            Collider2D[] water = Object.FindObjectsOfType<BoxCollider2D>().Where(c => c.CompareTag("Goal")).ToArray();
            return Result(20f, () =>
            {
                FallingItem[] live = items.Where(i => i).ToArray();
                Move(live.Select(i => i.GetComponent<Rigidbody2D>()));
                foreach (FallingItem item in live)
                {
                    foreach (Collider2D sink in water.Where(item.GetComponent<Collider2D>().IsTouching)) Engine.Send(item.gameObject, "OnTriggerEnter2D", sink);
                    Vector3 at = item.transform.position;
                    if (keep && !game.GameOver && Mathf.Abs(at.x) > 1.5f) Engine.Drag(item.gameObject, Engine.ScreenOf(at), Engine.ScreenOf(new Vector3(0f, at.y)), 3);
                }
            });
        }

        [Fact]
        public void DraggingTheItemsBackOnTheirShelvesToTheTimeOutWins()
        {
            Toast2SceneController game = Play<Toast2SceneController>("Toast2Scene", 5);
            Assert.Equal(4, game.DifficultyContainers[5].GetComponentsInChildren<FallingItem>().Length);
            Assert.True(Keep(game, true));
        }

        [Fact]
        public void AnItemSlidingOffItsShelfIntoTheSinkFails()
        {
            Toast2SceneController game = Play<Toast2SceneController>("Toast2Scene");
            Assert.False(Keep(game, false));
            Assert.Single(Object.FindObjectsOfType<FallingItem>());
        }
    }

    public class ToastSceneTests : MiniGames31To40Test
    {
        /// <summary>A swipe on the fork, the fork meeting the toaster's sides on the way as the physics engine reports it.</summary>
        void Swipe(ForkBehaviour fork, Vector3 by, int steps)
        {
            Collider2D[] sides = Object.FindObjectsOfType<BoxCollider2D>().Where(b => b.isTrigger).ToArray();
            Vector3 from = fork.transform.position + Vector3.down * 4f;
            Engine.Drag(fork.gameObject, Engine.ScreenOf(from), Engine.ScreenOf(from + by), steps);
            Triggers(fork.GetComponent<Collider2D>(), sides);
        }

        [Fact]
        public void SwipingTheForkStraightUpOutOfTheToasterWins()
        {
            ToastSceneController game = Play<ToastSceneController>("ToastScene");
            ForkBehaviour fork = Object.FindObjectOfType<ForkBehaviour>();
            Swipe(fork, new Vector3(0f, 8f), 16);
            Assert.True(fork.transform.position.y >= 6.25f);
            Assert.True(Result());
        }

        [Fact]
        public void ALowSwipeLetsTheForkFallBackAndASidewaysOneTouchesTheToaster()
        {
            ToastSceneController game = Play<ToastSceneController>("ToastScene");
            ForkBehaviour fork = Object.FindObjectOfType<ForkBehaviour>();
            Swipe(fork, new Vector3(0f, 2f), 4);
            Assert.True(fork.transform.position.y > 1f);
            Engine.Seconds(3f);
            Assert.Equal(0f, fork.transform.position.y);
            Assert.False(game.GameOver);
            Swipe(fork, new Vector3(4f, 0f), 4);
            Assert.False(Result());
        }
    }

    public class TrainJumpSceneTests : MiniGames31To40Test
    {
        [Fact]
        public void TappingAsEachBeanReachesTheGapJumpsAllThreeAcross()
        {
            TrainJumpSceneController game = Play<TrainJumpSceneController>("TrainJumpScene", 3);
            Assert.True(Result(20f, () =>
            {
                if (game.Beans.Any(b => b.CurrentState == TrainBeanBeahviour.State.Walking && b.transform.position.x >= 2.1f && b.transform.position.x < 2.25f))
                    Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));
            }));
            Assert.All(game.Beans, b => Assert.Equal(TrainBeanBeahviour.State.Safe, b.CurrentState));
        }

        [Fact]
        public void ABeanWalkingIntoTheGapFallsOutOfSightAndFails()
        {
            TrainJumpSceneController game = Play<TrainJumpSceneController>("TrainJumpScene");
            Assert.False(Result());
            Assert.Equal(TrainBeanBeahviour.State.Dead, game.Beans[0].CurrentState);
            Assert.Equal(TrainBeanBeahviour.State.Failure, game.Beans[1].CurrentState);
        }
    }

    public class WaspSceneTests : MiniGames31To40Test
    {
        [Fact]
        public void SwattingEveryWaspWinsOnceTheyHaveFallenOffScreen()
        {
            WaspSceneController game = Play<WaspSceneController>("WaspScene");
            WaspBehaviour[] wasps = Object.FindObjectsOfType<WaspBehaviour>();
            Assert.Equal(2, wasps.Length);
            foreach (WaspBehaviour wasp in wasps) Engine.PointerDown(wasp.gameObject, Engine.ScreenOf(wasp.transform.position));
            Assert.All(wasps, w => Assert.Equal(WaspBehaviour.STATE_DEAD, w.State));
            Assert.True(Result());
            Assert.All(wasps, w => Assert.True(w.IsDead));
        }

        [Fact]
        public void AFingerSlidOntoAWaspFreezesItButOnlyASwatCountsAndTheTimeOutFails()
        {
            WaspSceneController game = Play<WaspSceneController>("WaspScene", 5);
            WaspBehaviour wasp = Object.FindObjectsOfType<WaspBehaviour>().First();
            Engine.MouseDown(new Vector2(100f, 100f));
            Engine.Frame();
            Engine.MouseMove(Engine.ScreenOf(wasp.transform.position));
            Engine.Frame();
            Engine.PointerEnter(wasp.gameObject, Engine.ScreenOf(wasp.transform.position));
            Assert.Equal(WaspBehaviour.STATE_STANDING, wasp.State);
            Assert.False(Result());
        }
    }
}
