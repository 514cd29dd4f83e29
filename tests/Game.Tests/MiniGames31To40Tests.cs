/*
 * Drives the remaining mini-games with shared gestures. PlatformSceneTests.Press gives a stepped
 * press, move and release between world points and is reused for door taps, while other classes
 * use Engine.Drag or Engine.Tilt. Several classes wrap a whole round in one helper that runs
 * RoundResult with a per-frame callback. The callback reads the controller's live state
 * (positions, lanes, gates, items) and sends input in reply, so one helper plays both the winning
 * and the losing variant. SpaceSceneTests also checks, through NextRound, how
 * GameSequenceController carries difficulty and lives from one round to the next.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PlatformSceneTests : MiniGameTest
    {
        /// <summary>A finger pressed on a world point, moved to another in steps a frame apart, and lifted.</summary>
        internal static void Press(Vector3 from, Vector3 to, int steps = 5)
        {
            // The press and every move are each followed by a frame, so each event is processed
            // before the next one.
            Engine.MouseDown(Engine.ScreenOf(from));
            Engine.Frame();
            for (int i = 1; i <= steps; i++)
            {
                // Step i lies i/steps of the way: with 5 steps, 0.2, 0.4 and so on, up to the
                // target itself.
                Engine.MouseMove(Engine.ScreenOf(Vector3.Lerp(from, to, (float)i / steps)));
                Engine.Frame();
            }
            Engine.MouseUp();
            Engine.Frame();
        }

        [Fact]
        public void DraggingEachShownBeanDownOntoItsGoalWins()
        {
            PlatformSceneController game = Play<PlatformSceneController>("PlatformScene");
            PlatformBeanBehaviour[] shown = game.Beans.Where(b => b.gameObject.activeSelf).ToArray();
            Assert.Equal(3, shown.Length);
            // Released one unit below the goal point.
            foreach (PlatformBeanBehaviour bean in shown) Press(bean.transform.position, bean.Goal.position - Vector3.up);
            Assert.All(shown, b => Assert.True(b.IsGoal));
            Assert.True(RoundResult());
        }

        [Fact]
        public void ABeanLetGoShortOfItsGoalGoesBackAndTheTimeOutFails()
        {
            PlatformSceneController game = Play<PlatformSceneController>("PlatformScene", 5);
            PlatformBeanBehaviour bean = game.Beans.First(b => b.gameObject.activeSelf);
            // One unit down is short of the goal; the test expects the bean back at its start
            // height of 2.
            Press(bean.transform.position, bean.transform.position + Vector3.down);
            Assert.False(bean.IsGoal);
            Assert.Equal(2f, bean.transform.position.y);
            Assert.False(RoundResult());
            // A destroyed Unity object compares as false, so this checks that the bean is gone
            // after the round.
            Assert.False(bean);
        }
    }

    public class PsychoSceneTests : MiniGameTest
    {
        [Fact]
        public void TappingTheSafeDoorWins()
        {
            PsychoSceneController game = Play<PsychoSceneController>("PsychoScene");
            // Single requires exactly one door with IsSafe set.
            Vector3 door = game.Doors.Single(d => d.IsSafe).transform.position;
            PlatformSceneTests.Press(door, door, 0);
            Assert.True(game.Tapped);
            Assert.True(RoundResult());
        }

        [Fact]
        public void OnlyTheFirstDoorTappedCountsAndAPsychoDoorFails()
        {
            PsychoSceneController game = Play<PsychoSceneController>("PsychoScene", 5);
            // OrderBy on a bool puts false first, so every door without IsSafe is tapped before
            // the one with it; only that first tap is expected to count.
            foreach (PsychoDoor door in game.Doors.OrderBy(d => d.IsSafe)) PlatformSceneTests.Press(door.transform.position, door.transform.position, 0);
            Assert.False(RoundResult());
        }
    }

    public class PukeSceneTests : MiniGameTest
    {
        /// <summary>Drags the puke across the floor from its left end.</summary>
        static void Puke(PukeSceneController game, float toX)
        {
            // Drags along y = -3 from x = -4.75 in 150 steps; 4.75 is the right end the winning
            // test uses.
            Engine.Drag(game.gameObject, Engine.ScreenOf(new Vector3(-4.75f, -3f)), Engine.ScreenOf(new Vector3(toX, -3f)), 150);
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
            // Stopping at x = 0 is expected to cover between 10 and 18 segments, not all of them.
            Assert.InRange(game.PukeSegments.Count(s => s.IsCovered), 10, 18);
        }
    }

    public class SpaceSceneTests : MiniGameTest
    {
        /// <summary>The phone lies flat while the game calibrates, then tilts toward the helmet.</summary>
        bool? TiltTowardTheHelmet(SpaceSceneController game)
        {
            // Flat and face up for 6 frames, so the game's calibration takes this as rest.
            Engine.Tilt(new Vector3(0f, 0f, -1f));
            Engine.Frames(6);
            return RoundResult(7f, () =>
            {
                // Each frame the tilt points along the unit direction from spaceman to helmet,
                // with z kept at -1.
                Vector3 toward = (game.Helmet.transform.position - game.Player.transform.position).normalized;
                Engine.Tilt(new Vector3(toward.x, toward.y, -1f));
            });
        }

        [Fact]
        public void TiltingTheSpacemanOntoHisHelmetWins()
        {
            SpaceSceneController game = Play<SpaceSceneController>("SpaceScene");
            // The helmet starts at least MinDistance from the spaceman, so a win needs real
            // movement.
            Assert.True(Vector3.Distance(game.Player.transform.position, game.Helmet.transform.position) >= SpaceSceneController.MinDistance);
            Assert.True(TiltTowardTheHelmet(game));
        }

        [Fact]
        public void PlayedAgainAfterTheScoreScreen_TheRoundLeftAloneIsLostOnceAndCostsALife()
        {
            SpaceSceneController game = Play<SpaceSceneController>("SpaceScene");
            Assert.True(TiltTowardTheHelmet(game));
            // A playlist of one starts its sequence again each round, which raises the difficulty by one.
            game = NextRound(game);
            Assert.Equal(1, GameSequenceController.Instance.Difficulty);
            // The second round is left alone and lost.
            Assert.False(RoundResult());
            // The loss takes one life, leaving 2.
            Assert.Equal(2, GameSequenceController.Instance.LivesLeft);
            // Advancing once more after the loss is part of the test, and it must not throw.
            NextRound(game);
        }

        [Fact]
        public void LyingStillAmongTheAsteroidsFailsAtTheTimeOut()
        {
            SpaceSceneController game = Play<SpaceSceneController>("SpaceScene", 5);
            // Difficulty 5 brings four asteroids under the game scene.
            Assert.Equal(4, game.GameScene.GetComponentsInChildren<SpaceAsteroid>().Length);
            Assert.False(RoundResult());
        }
    }

    public class Stumble2SceneTests : MiniGameTest
    {
        /// <summary>Plays the round, tapping once the condition holds.</summary>
        bool? Walk(Stumble2SceneController game, System.Func<bool> tapWhen)
        {
            bool tapped = false;
            return RoundResult(20f, () =>
            {
                // Clicks on the first frame the condition holds and never again.
                if (!tapped && tapWhen()) Engine.Click(game.gameObject, new Vector2(480f, 320f));
                // tapWhen is called a second time here, so a condition with side effects runs
                // twice per frame; the running maximum in the last test is unaffected by this.
                tapped |= tapWhen();
            });
        }

        [Fact]
        public void TappingAtTheOpenCrossingLetsTheWalkerCrossToTheGoal()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene");
            Stumble2Gate gate = game.Gates.Single(g => g.gameObject.activeSelf);
            // Taps while the one active gate reports InSafeZone.
            Assert.True(Walk(game, () => gate.InSafeZone));
            Assert.True(game.WalkingAway);
        }

        [Fact]
        public void TappingAwayFromTheCrossingGetsTheWalkerHitByTheTrain()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene", 5);
            // Taps on the first frame at difficulty 5; the camera has not passed x = 1 when the
            // train hits.
            Assert.False(Walk(game, () => true));
            Assert.True(game.MainCamera.transform.position.x < 1f);
        }

        [Fact]
        public void AfterTheTrainHitTheCameraIsBackAtTheStartForTheCutscene()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene");
            // Tapping once the camera reaches x = 2 loses; afterwards the camera must sit exactly
            // at (0, 0, -10).
            Assert.False(Walk(game, () => game.MainCamera.transform.position.x >= 2f));
            Assert.Equal(new Vector3(0f, 0f, -10f), game.MainCamera.transform.position);
        }

        [Fact]
        public void NoTapCarriesTheWalkerIntoTheDeathZone()
        {
            Stumble2SceneController game = Play<Stumble2SceneController>("Stumble2Scene");
            // The camera carries the walker; the train hit then puts it back for the cutscene.
            float furthest = 0f;
            Assert.False(Walk(game, () => { furthest = Mathf.Max(furthest, game.MainCamera.transform.position.x); return false; }));
            // The camera must have reached at least x = 12 before the round was lost.
            Assert.True(furthest >= 12f);
        }
    }

    public class Stupe2SceneTests : MiniGameTest
    {
        /// <summary>
        /// Flies the round: when a cactus comes near, the player swipes one lane toward a lane
        /// free of cacti (dodge) or toward the cactus (not).
        /// </summary>
        bool? Fly(Stupe2SceneController game, bool dodge)
        {
            // Unit vector at ForwardAngle − 55°, the direction across the lanes; swipes go along
            // it.
            Vector2 right = new Vector2(Mathf.Cos((game.ForwardAngle - 55f) * Mathf.Deg2Rad), Mathf.Sin((game.ForwardAngle - 55f) * Mathf.Deg2Rad));
            // The middle lane marker is the origin for cactus offsets, so its own lane is 1.
            Vector2 middle = game.LaneMarkers[1].transform.position;
            return RoundResult(20f, () =>
            {
                Stupe2Cactus[] cacti = game.Cacti.Where(c => c.gameObject.activeInHierarchy).ToArray();
                // No more input once the game is over or the plane is down.
                if (game.GameOver || game.Airplane.Dead) return;
                // The lanes with a cactus less than three units ahead or not yet passed: its place
                // on the ground in steps along the track (F) and across the lanes (R, 55° off it).
                Vector2 f = game.ForwardDirection;
                // Cross product of forward and across; dividing by it solves d = a·f + b·r for
                // each offset d by Cramer's rule.
                float det = f.x * right.y - f.y * right.x;
                // a = (d × r) / det is the distance along the track and b = (f × d) / det the
                // distance across it, giving lane = round(b / LaneDistance) + 1. Example: d = 2f +
                // LaneDistance·r gives a = 2, inside -1.3 to 3, and lane 2.
                int[] near = cacti.Select(c => (Vector2)c.transform.position - middle)
                    .Where(d => (d.x * right.y - d.y * right.x) / det > -1.3f && (d.x * right.y - d.y * right.x) / det < 3f)
                    .Select(d => (int)System.Math.Round((f.x * d.y - f.y * d.x) / det / game.LaneDistance) + 1).ToArray();
                int lane = game.Airplane.CurrentLane, target = lane;
                // When dodging and the current lane is threatened, the target is the nearest lane
                // with no near cactus.
                if (dodge && near.Contains(lane)) target = new[] { 0, 1, 2 }.Where(l => !near.Contains(l)).OrderBy(l => Mathf.Abs(l - lane)).First();
                // When not dodging, the target is the lane of the first near cactus.
                if (!dodge && near.Length > 0) target = near[0];
                if (target == lane) return;
                Vector2 from = new Vector2(480f, 320f);
                // A 250-pixel swipe across the lanes, signed toward the target; if the target is
                // still not reached, the callback swipes again on a later frame.
                Engine.Drag(game.gameObject, from, from + right * Mathf.Sign(target - lane) * 250f, 2);
            });
        }

        [Fact]
        public void SwipingAroundTheCactiSurvivesToTheTimeOutAndWins()
        {
            Stupe2SceneController game = Play<Stupe2SceneController>("Stupe2Scene");
            Assert.True(Fly(game, true));
            // At least 19 units travelled before the timeout.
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
        /// Plays the round: the player, where he keeps them, drags each item nearing its shelf's
        /// end back to the middle.
        /// </summary>
        bool? Keep(Toast2SceneController game, bool keep)
        {
            // Items are found once at the start; ones destroyed later are skipped by the Unity
            // null check in the loop.
            FallingItem[] items = Object.FindObjectsOfType<FallingItem>();
            return RoundResult(20f, () =>
            {
                foreach (FallingItem item in items.Where(i => i))
                {
                    Vector3 at = item.transform.position;
                    // Any kept item more than 1.5 units from the centre is dragged back to x = 0
                    // on its own row in 3 steps.
                    if (keep && !game.GameOver && Mathf.Abs(at.x) > 1.5f) Engine.Drag(item.gameObject, Engine.ScreenOf(at), Engine.ScreenOf(new Vector3(0f, at.y)), 3);
                }
            });
        }

        [Fact]
        public void DraggingTheItemsBackOnTheirShelvesToTheTimeOutWins()
        {
            Toast2SceneController game = Play<Toast2SceneController>("Toast2Scene", 5);
            // Difficulty 5 uses the container at index 5, which holds four items.
            Assert.Equal(4, game.DifficultyContainers[5].GetComponentsInChildren<FallingItem>().Length);
            Assert.True(Keep(game, true));
        }

        [Fact]
        public void AnItemSlidingOffItsShelfIntoTheSinkFails()
        {
            Toast2SceneController game = Play<Toast2SceneController>("Toast2Scene");
            Assert.False(Keep(game, false));
            // One item is left after the round.
            Assert.Single(Object.FindObjectsOfType<FallingItem>());
        }
    }

    public class ToastSceneTests : MiniGameTest
    {
        /// <summary>A swipe from the fork's lower end; held, the finger stays on the screen at its end.</summary>
        static void Swipe(ForkBehaviour fork, Vector3 by, int steps, bool hold = false)
        {
            // Grabs one unit below the fork's position.
            Vector3 from = fork.transform.position + Vector3.down;
            // hold leaves the finger down at the end of the drag.
            Engine.Drag(fork.gameObject, Engine.ScreenOf(from), Engine.ScreenOf(from + by), steps, null, hold);
        }

        [Fact]
        public void SwipingTheForkUpAndHoldingItOutOfTheToasterWins()
        {
            ToastSceneController game = Play<ToastSceneController>("ToastScene");
            ForkBehaviour fork = Object.FindObjectOfType<ForkBehaviour>();
            Swipe(fork, new Vector3(0f, 5.5f), 8, true);
            Assert.True(RoundResult());
            // Held, the fork is expected at 6.25 or higher after the round.
            Assert.True(fork.transform.position.y >= 6.25f);
        }

        [Fact]
        public void TheSameSwipeLetGoStopsShortAndFallsBackAndASidewaysOneTouchesTheToaster()
        {
            ToastSceneController game = Play<ToastSceneController>("ToastScene");
            ForkBehaviour fork = Object.FindObjectOfType<ForkBehaviour>();
            Swipe(fork, new Vector3(0f, 5.5f), 8);
            // Released, the same swipe leaves the fork between 1 and 6.25.
            Assert.InRange(fork.transform.position.y, 1f, 6.25f);
            // Within 7 s the fork falls back to exactly y = 0, and the game has not ended.
            Assert.True(Engine.RunUntil(() => fork.transform.position.y == 0f, 7f));
            Assert.False(game.GameOver);
            // A 4-unit sideways swipe is expected to end the game at once.
            Swipe(fork, new Vector3(4f, 0f), 4);
            Assert.True(game.GameOver);
            Assert.False(RoundResult());
        }
    }

    public class TrainJumpSceneTests : MiniGameTest
    {
        [Fact]
        public void TappingAsEachBeanReachesTheGapJumpsAllThreeAcross()
        {
            TrainJumpSceneController game = Play<TrainJumpSceneController>("TrainJumpScene");
            Assert.True(RoundResult(20f, () =>
            {
                // A press on each frame that a walking bean is at x from 2.1 up to 2.25; beans in
                // other states are ignored.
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
            // The first bean ends Dead and the second Failure.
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
            // A press on each wasp is expected to put it in STATE_DEAD at once.
            foreach (WaspBehaviour wasp in wasps) Engine.PointerDown(wasp.gameObject, Engine.ScreenOf(wasp.transform.position));
            Assert.All(wasps, w => Assert.Equal(WaspBehaviour.STATE_DEAD, w.State));
            Assert.True(RoundResult());
            // After the round both wasps report IsDead.
            Assert.All(wasps, w => Assert.True(w.IsDead));
        }

        [Fact]
        public void AFingerSlidOntoAWaspFreezesItButOnlyASwatCountsAndTheTimeOutFails()
        {
            WaspSceneController game = Play<WaspSceneController>("WaspScene", 5);
            WaspBehaviour wasp = Object.FindObjectsOfType<WaspBehaviour>().First();
            // The press starts away from the wasp and then slides onto it, so the wasp gets an
            // enter event rather than a press.
            Engine.MouseDown(new Vector2(100f, 100f));
            Engine.Frame();
            Engine.MouseMove(Engine.ScreenOf(wasp.transform.position));
            Engine.Frame();
            Engine.PointerEnter(wasp.gameObject, Engine.ScreenOf(wasp.transform.position));
            // The slide only stops the wasp in STATE_STANDING.
            Assert.Equal(WaspBehaviour.STATE_STANDING, wasp.State);
            Assert.False(RoundResult());
        }
    }
}
