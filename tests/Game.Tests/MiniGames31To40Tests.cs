using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlatformSceneTests : MiniGameTest
    {
        [Fact]
        public void DraggingEachShownBeanDownOntoItsGoalWins()
        {
            PlatformSceneController game = Play<PlatformSceneController>("PlatformScene");
            PlatformBeanBehaviour[] shown = game.Beans.Where(b => b.gameObject.activeSelf).ToArray();
            Assert.Equal(3, shown.Length);
            foreach (PlatformBeanBehaviour bean in shown) PhysicsPlay.MouseDrag(bean.gameObject, bean.Goal.position - Vector3.up);
            Assert.All(shown, b => Assert.True(b.IsGoal));
            Assert.True(RoundResult());
        }

        [Fact]
        public void ABeanLetGoShortOfItsGoalGoesBackAndTheTimeOutFails()
        {
            PlatformSceneController game = Play<PlatformSceneController>("PlatformScene", 5);
            PlatformBeanBehaviour bean = game.Beans.First(b => b.gameObject.activeSelf);
            PhysicsPlay.MouseDrag(bean.gameObject, bean.transform.position + Vector3.down);
            Assert.False(bean.IsGoal);
            Assert.Equal(2f, bean.transform.position.y);
            Assert.False(RoundResult());
            Assert.False(bean);
        }
    }

    public class PsychoSceneTests : MiniGameTest
    {
        [Fact]
        public void TappingTheSafeDoorWins()
        {
            PsychoSceneController game = Play<PsychoSceneController>("PsychoScene");
            PhysicsPlay.Tap(game.Doors.Single(d => d.IsSafe).gameObject);
            Assert.True(game.Tapped);
            Assert.True(RoundResult());
        }

        [Fact]
        public void OnlyTheFirstDoorTappedCountsAndAPsychoDoorFails()
        {
            PsychoSceneController game = Play<PsychoSceneController>("PsychoScene", 5);
            PhysicsPlay.Tap(game.Doors.First(d => !d.IsSafe).gameObject);
            PhysicsPlay.Tap(game.Doors.Single(d => d.IsSafe).gameObject);
            Assert.False(RoundResult());
        }
    }

    public class PukeSceneTests : MiniGameTest
    {
        /// <summary>Drags the puke across the floor, then sends each segment the blobs that landed on it.</summary>
        static void Puke(PukeSceneController game, float toX)
        {
            Engine.Drag(game.gameObject, Engine.ScreenOf(new Vector3(-4.75f, -3f)), Engine.ScreenOf(new Vector3(toX, -3f)), 150);
            Collider2D[] blobs = game.PaintHolder.gameObject.GetComponentsInChildren<Collider2D>();
            Assert.NotEmpty(blobs);
            foreach (Collider2D blob in blobs) PhysicsPlay.Enter(blob);
        }

        [Fact]
        public void PukeDraggedOverTheWholeFloorWins()
        {
            PukeSceneController game = Play<PukeSceneController>("PukeScene");
            Puke(game, 4.75f);
            Assert.True(game.Puke.activeSelf);
            Assert.True(RoundResult());
        }

        [Fact]
        public void HalfTheFloorCoveredFailsAtTheTimeOut()
        {
            PukeSceneController game = Play<PukeSceneController>("PukeScene");
            Puke(game, 0f);
            Assert.False(RoundResult());
            Assert.InRange(game.PukeSegments.Count(s => s.IsCovered), 10, 18);
        }
    }

    public class SpaceSceneTests : MiniGameTest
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
            Assert.True(RoundResult());
        }

        [Fact]
        public void LyingStillAmongTheAsteroidsFailsAtTheTimeOut()
        {
            SpaceSceneController game = Play<SpaceSceneController>("SpaceScene", 5);
            Assert.Equal(4, game.GameScene.GetComponentsInChildren<SpaceAsteroid>().Length);
            Assert.False(RoundResult());
        }
    }

    public class Stumble2SceneTests : MiniGameTest
    {
        /// <summary>Plays the round, tapping once the condition holds; the walker meets the scene's triggers on the way.</summary>
        bool? Walk(Stumble2SceneController game, System.Func<bool> tapWhen)
        {
            Collider2D walker = game.StumbleAnim.GetComponent<Collider2D>();
            PhysicsPlay physics = PhysicsPlay.Runs();
            foreach (Collider2D other in Object.FindObjectsOfType<Collider2D>().Where(c => c != walker)) physics.Watch(walker, other);
            bool tapped = false;
            return RoundResult(20f, () =>
            {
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

    public class Stupe2SceneTests : MiniGameTest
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
            PhysicsPlay physics = PhysicsPlay.Runs();
            foreach (Stupe2Cactus c in game.Cacti) physics.Watch(plane, c.GetComponent<Collider2D>());
            return RoundResult(20f, () =>
            {
                Stupe2Cactus[] cacti = game.Cacti.Where(c => c.gameObject.activeInHierarchy).ToArray();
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

    public class Toast2SceneTests : MiniGameTest
    {
        /// <summary>
        /// Plays the round: the items slide by their velocity, an item in the water splashes; the
        /// player, where he keeps them, drags each item nearing its shelf's end back
        /// to the middle.
        /// </summary>
        bool? Keep(Toast2SceneController game, bool keep)
        {
            FallingItem[] items = Object.FindObjectsOfType<FallingItem>();
            PhysicsPlay.Runs(true);
            return RoundResult(20f, () =>
            {
                foreach (FallingItem item in items.Where(i => i))
                {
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

    public class ToastSceneTests : MiniGameTest
    {
        /// <summary>A swipe on the fork (which meets the toaster's sides on the way, as PhysicsPlay reports it).</summary>
        static void Swipe(ForkBehaviour fork, Vector3 by, int steps)
        {
            Vector3 from = fork.transform.position + Vector3.down * 4f;
            Engine.Drag(fork.gameObject, Engine.ScreenOf(from), Engine.ScreenOf(from + by), steps);
        }

        [Fact]
        public void SwipingTheForkStraightUpOutOfTheToasterWins()
        {
            ToastSceneController game = Play<ToastSceneController>("ToastScene");
            ForkBehaviour fork = Object.FindObjectOfType<ForkBehaviour>();
            PhysicsPlay.Runs();
            Swipe(fork, new Vector3(0f, 8f), 16);
            Assert.True(fork.transform.position.y >= 6.25f);
            Assert.True(RoundResult());
        }

        [Fact]
        public void ALowSwipeLetsTheForkFallBackAndASidewaysOneTouchesTheToaster()
        {
            ToastSceneController game = Play<ToastSceneController>("ToastScene");
            ForkBehaviour fork = Object.FindObjectOfType<ForkBehaviour>();
            PhysicsPlay.Runs();
            Swipe(fork, new Vector3(0f, 2f), 4);
            Assert.True(fork.transform.position.y > 1f);
            Engine.Seconds(3f);
            Assert.Equal(0f, fork.transform.position.y);
            Assert.False(game.GameOver);
            Swipe(fork, new Vector3(4f, 0f), 4);
            Assert.False(RoundResult());
        }
    }

    public class TrainJumpSceneTests : MiniGameTest
    {
        [Fact]
        public void TappingAsEachBeanReachesTheGapJumpsAllThreeAcross()
        {
            TrainJumpSceneController game = Play<TrainJumpSceneController>("TrainJumpScene", 3);
            Assert.True(RoundResult(20f, () =>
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
            Assert.False(RoundResult());
            Assert.Equal(TrainBeanBeahviour.State.Dead, game.Beans[0].CurrentState);
            Assert.Equal(TrainBeanBeahviour.State.Failure, game.Beans[1].CurrentState);
        }
    }

    public class WaspSceneTests : MiniGameTest
    {
        [Fact]
        public void SwattingEveryWaspWinsOnceTheyHaveFallenOffScreen()
        {
            WaspSceneController game = Play<WaspSceneController>("WaspScene");
            WaspBehaviour[] wasps = Object.FindObjectsOfType<WaspBehaviour>();
            Assert.Equal(2, wasps.Length);
            foreach (WaspBehaviour wasp in wasps) Engine.PointerDown(wasp.gameObject, Engine.ScreenOf(wasp.transform.position));
            Assert.All(wasps, w => Assert.Equal(WaspBehaviour.STATE_DEAD, w.State));
            Assert.True(RoundResult());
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
            Assert.False(RoundResult());
        }
    }
}
