using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Mini-games 1 to 10. MiniGameTest.RoundResult reads DidWin, which the run's own first
    /// NextGame(true) has already set; the round's result is read instead from the second win or
    /// fail event that NextGame sends to Analytics.
    /// </summary>
    public abstract class MiniGames1To10Test : MiniGameTest
    {
        /// <summary>
        /// The physics engine's part, which the stand-in leaves to the test: each frame moves the
        /// bodies by their velocity, then sends OnTriggerEnter2D to both objects of each watched pair
        /// of colliders that has just come to touch.
        /// </summary>
        protected sealed class Physics
        {
            readonly Rigidbody2D[] _Bodies;
            readonly List<Collider2D[]> _Pairs = new List<Collider2D[]>();
            readonly HashSet<Collider2D[]> _Touching = new HashSet<Collider2D[]>();

            internal Physics(params Rigidbody2D[] bodies) { _Bodies = bodies; }

            internal Physics Watch(Collider2D a, Collider2D b)
            {
                _Pairs.Add(new[] { a, b });
                return this;
            }

            internal void Frame()
            {
                Engine.Frame();
                foreach (Rigidbody2D body in _Bodies) body.transform.position += (Vector3)(body.velocity * Engine.FrameStep);
                foreach (Collider2D[] pair in _Pairs)
                {
                    if (!pair[0].IsTouching(pair[1])) _Touching.Remove(pair);
                    else if (_Touching.Add(pair))
                    {
                        Engine.Send(pair[0].gameObject, "OnTriggerEnter2D", pair[1]);
                        Engine.Send(pair[1].gameObject, "OnTriggerEnter2D", pair[0]);
                    }
                }
            }
        }

        /// <summary>Runs frames, the player's input given before each, until NextGame has the round's result: true won, false lost, null none.</summary>
        protected static bool? Result(float maxSeconds, Action input = null, Physics physics = null)
        {
            for (float t = 0f; ; t += Engine.FrameStep)
            {
                string[] ends = UnityEngine.Analytics.Analytics.Events.Select(e => e.Key).Where(k => k == "UserWinGame" || k == "UserFailGame").ToArray();
                if (ends.Length > 1) return ends[1] == "UserWinGame";
                if (t >= maxSeconds) return null;
                if (input != null) input();
                if (physics != null) physics.Frame(); else Engine.Frame();
            }
        }
    }

    public class AirplaneTests : MiniGames1To10Test
    {
        static readonly Vector2 Screen = new Vector2(480f, 320f);

        Physics Flight(AirplaneSceneController game)
        {
            Collider2D plane = game.Airplane.GetComponent<Collider2D>();
            return new Physics(game.Airplane.GetComponent<Rigidbody2D>())
                .Watch(plane, GameObject.Find("Ground").GetComponent<Collider2D>())
                .Watch(plane, Object.FindObjectOfType<AirplaneClouds>().GetComponent<Collider2D>());
        }

        [Fact]
        public void TappingWheneverThePlaneSinksKeepsItUpUntilTheTimerRunsOut()
        {
            AirplaneSceneController game = Play<AirplaneSceneController>("AirplaneScene");
            float height = game.Airplane.transform.position.y;

            Assert.Equal(true, Result(5f, () =>
            {
                if (game.Airplane.transform.position.y < height) Engine.PointerDown(game.gameObject, Screen);
            }, Flight(game)));
        }

        [Fact]
        public void UntappedThePlaneFallsToTheGroundAndCrashes()
        {
            AirplaneSceneController game = Play<AirplaneSceneController>("AirplaneScene");

            Assert.Equal(false, Result(5f, null, Flight(game)));
            Assert.True(game.Airplane.Dead);
        }

        [Fact]
        public void AfterFlyingIntoTheCloudTapsNoLongerLiftThePlane()
        {
            AirplaneSceneController game = Play<AirplaneSceneController>("AirplaneScene");

            Assert.Equal(false, Result(8f, () => Engine.PointerDown(game.gameObject, Screen), Flight(game)));
            Assert.True(game.Airplane.Cloud.gameObject.activeSelf);
        }
    }

    public class BaconTests : MiniGames1To10Test
    {
        Physics Rolling(BaconController game)
        {
            Physics physics = new Physics(game.Butter.GetComponent<Rigidbody2D>());
            foreach (PukeCheck segment in game.PukeSegments) physics.Watch(game.Butter.GetComponent<Collider2D>(), segment.GetComponent<Collider2D>());
            return physics;
        }

        [Fact]
        public void TiltingRollsTheButterOverEverySegmentAndWins()
        {
            BaconController game = Play<BaconController>("BaconScene");
            Physics physics = Rolling(game);
            Assert.Null(Result(0.5f, null, physics));

            // Tilted to the right after the flat start, which the butter took as its rest.
            Engine.Tilt(new Vector3(0.5f, 0f, -0.87f));

            Assert.Equal(true, Result(8f, null, physics));
            Assert.All(game.PukeSegments, s => Assert.True(s.IsCovered));
        }

        [Fact]
        public void ATiltHeldFromTheStartCountsAsRestAndTheTimerRunsOut()
        {
            Engine.Tilt(new Vector3(0.5f, 0f, -0.87f));
            BaconController game = Play<BaconController>("BaconScene");

            Assert.Equal(false, Result(12f, null, Rolling(game)));
            Assert.DoesNotContain(game.PukeSegments, s => s.IsCovered);
        }
    }

    public class BalloonTests : MiniGames1To10Test
    {
        static void DragToTheHand(BalloonSceneController game, BalloonBehavior balloon, Vector3 offset)
        {
            Engine.Drag(balloon.gameObject, Engine.ScreenOf(balloon.transform.position), Engine.ScreenOf(game.HandCollider.transform.position + offset));
        }

        [Fact]
        public void DraggingEachBalloonsStringToTheHandWins()
        {
            BalloonSceneController game = Play<BalloonSceneController>("BalloonScene");
            Engine.Seconds(0.1f);
            BalloonBehavior[] balloons = Object.FindObjectsOfType<BalloonBehavior>();
            Assert.Equal(2, balloons.Length);

            foreach (BalloonBehavior balloon in balloons) DragToTheHand(game, balloon, Vector3.zero);

            Assert.Equal(true, Result(3f));
        }

        [Fact]
        public void AStringLetGoShortOfTheHandCatchesNothingAndTheTimerRunsOut()
        {
            BalloonSceneController game = Play<BalloonSceneController>("BalloonScene");
            Engine.Seconds(0.1f);
            BalloonBehavior[] balloons = Object.FindObjectsOfType<BalloonBehavior>();

            DragToTheHand(game, balloons[0], Vector3.zero);
            DragToTheHand(game, balloons[1], new Vector3(2f, 0f, 0f));

            Assert.Equal(false, Result(10f));
            Assert.False(balloons[1].Caught);
            Assert.Equal("negative2", game.FailureAnimation);
        }
    }

    public class BearTests : MiniGames1To10Test
    {
        /// <summary>Where the bar's marker is in its loop, 0 to 1, as the player sees it.</summary>
        static float Marker(BearSceneController game)
        {
            Spine.TrackEntry bar = game.HUDBar.state.GetCurrent(0);
            return bar.time % bar.endTime / bar.endTime;
        }

        [Fact]
        public void TappingWhileTheMarkerIsInASafeZoneDodgesThreeTimesAndWins()
        {
            BearSceneController game = Play<BearSceneController>("BearScene");

            // Before the 8 s timer, whose running out would win as well.
            Assert.Equal(true, Result(7f, () =>
            {
                float m = Marker(game);
                if ((m > 0.22f && m < 0.3f) || (m > 0.7f && m < 0.78f)) Engine.PointerDown(game.gameObject, Vector2.zero);
            }));
        }

        [Fact]
        public void ATapOutsideTheSafeZonesFails()
        {
            BearSceneController game = Play<BearSceneController>("BearScene");
            Engine.Seconds(0.1f);

            Engine.PointerDown(game.gameObject, Vector2.zero);

            Assert.True(game.GameOver);
            Assert.Equal(false, Result(3f));
        }

        [Fact]
        public void LettingTheMarkerPassASafeZoneUntappedFails()
        {
            BearSceneController game = Play<BearSceneController>("BearScene");

            Assert.Equal(false, Result(6f));
            Assert.True(Marker(game) > 0.32f);
        }
    }

    public class Boomgates2Tests : MiniGames1To10Test
    {
        static Physics Road(Boomgates2SceneController game)
        {
            Physics physics = new Physics();
            foreach (BoneheadGate gate in Object.FindObjectsOfType<BoneheadGate>()) physics.Watch(game.Player.GetComponent<Collider2D>(), gate.GetComponent<Collider2D>());
            return physics;
        }

        [Fact]
        public void TappingWhileLoweredGatesAreOnScreenCallsTheirTrainsSoTheCarDrivesThrough()
        {
            Boomgates2SceneController game = Play<Boomgates2SceneController>("Boomgates2Scene");
            BoneheadGate[] gates = Object.FindObjectsOfType<BoneheadGate>();
            bool pressed = false;

            Assert.Equal(true, Result(35f, () =>
            {
                bool lowered = gates.Any(g => g.State == BoneheadGate.GateState.Down && Camera.main.WorldToViewportPoint(g.transform.position).x < 1.2f);
                if (pressed) Engine.MouseUp(); else if (lowered) Engine.MouseDown(new Vector2(480f, 320f));
                pressed = !pressed && lowered;
            }, Road(game)));
            Assert.Equal(BoneheadCar.PlayerState.Win, game.Player.State);
        }

        [Fact]
        public void UntappedTheCarDrivesIntoTheLoweredGate()
        {
            Boomgates2SceneController game = Play<Boomgates2SceneController>("Boomgates2Scene");

            Assert.Equal(false, Result(10f, null, Road(game)));
            Assert.Equal(BoneheadCar.PlayerState.Fail, game.Player.State);
        }
    }

    public class BoomgatesTests : MiniGames1To10Test
    {
        /// <summary>The letter buttons in the order that the word PATIENCE spells them.</summary>
        static BoomgatesLetterButton[] Letters()
        {
            Engine.Seconds(0.1f);
            return Object.FindObjectsOfType<BoomgatesLetterButton>().OrderBy(b => b.Index).ToArray();
        }

        [Fact]
        public void TappingTheLettersInTheWordsOrderWins()
        {
            Play<BoomgatesSceneController>("BoomgatesScene");
            BoomgatesLetterButton[] letters = Letters();
            Assert.Equal(2, letters.Length);

            foreach (BoomgatesLetterButton letter in letters) Engine.Send(letter.gameObject, "OnMouseDown");

            Assert.Equal(true, Result(3f));
        }

        [Fact]
        public void ALetterOutOfOrderIsMarkedWrongAndTheTimerRunsOut()
        {
            Play<BoomgatesSceneController>("BoomgatesScene");
            BoomgatesLetterButton[] letters = Letters();

            Engine.Send(letters[1].gameObject, "OnMouseDown");

            Assert.Same(letters[1].IncorrectSprite, letters[1].GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Equal(false, Result(10f));
        }
    }

    public class Botch2Tests : MiniGames1To10Test
    {
        static Physics Track(Botch2Controller game, Botch2Scroller obstacle)
        {
            return new Physics().Watch(game.Player.GetComponent<Collider2D>(), obstacle.GetComponent<Collider2D>());
        }

        [Fact]
        public void TappingAsEachObstacleComesNearJumpsItUntilEnoughArePassed()
        {
            Botch2Controller game = Play<Botch2Controller>("Botch2Scene");
            Botch2Scroller obstacle = Object.FindObjectOfType<Botch2Scroller>();

            Assert.Equal(true, Result(8f, () =>
            {
                float gap = obstacle.transform.position.x - game.Player.transform.position.x;
                if (gap > 0f && gap < 4f) Engine.MouseDown(new Vector2(480f, 320f)); else Engine.MouseUp();
            }, Track(game, obstacle)));
        }

        [Fact]
        public void UntappedTheMooseRunsIntoTheObstacleAndStops()
        {
            Botch2Controller game = Play<Botch2Controller>("Botch2Scene");
            Botch2Scroller obstacle = Object.FindObjectOfType<Botch2Scroller>();

            Assert.Equal(false, Result(5f, null, Track(game, obstacle)));
            Assert.Equal(0f, obstacle.Speed);
        }
    }

    public class Bungle2Tests : MiniGames1To10Test
    {
        /// <summary>Grabs the knob right of its centre and drags round to where that point would sit with the knob turned to the angle.</summary>
        static void Turn(Bungle2Knob knob, float angle)
        {
            Vector3 centre = knob.transform.position, right = knob.transform.right;
            float to = angle - Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg;
            Engine.Drag(knob.gameObject, Engine.ScreenOf(centre + Vector3.right), Engine.ScreenOf(centre + Quaternion.Euler(0f, 0f, to) * Vector3.right));
        }

        [Fact]
        public void TurningTheKnobToItsMarkWins()
        {
            Bungle2Controller game = Play<Bungle2Controller>("Bungle2Scene");
            Assert.Equal(new[] { true, false, false }, game.Knobs.Select(k => k.gameObject.activeSelf));

            Turn(game.Knobs[0], 5f);

            Assert.True(game.Knobs[0].transform.rotation == Quaternion.identity);
            Assert.Equal(true, Result(4f));
        }

        [Fact]
        public void AKnobLeftOffItsMarkLetsTheTimerRunOut()
        {
            Bungle2Controller game = Play<Bungle2Controller>("Bungle2Scene");

            Turn(game.Knobs[0], 90f);

            Assert.Equal(false, Result(12f));
        }
    }

    public class ButtonTests : MiniGames1To10Test
    {
        [Fact]
        public void LeavingTheButtonAloneUntilTheTimerRunsOutWins()
        {
            Play<ButtonSceneController>("ButtonScene");

            Assert.Equal(true, Result(8f));
        }

        [Fact]
        public void PressingTheButtonFails()
        {
            ButtonSceneController game = Play<ButtonSceneController>("ButtonScene");
            Engine.Seconds(1f);

            Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));

            Assert.Equal("push", game.Button.AnimationName);
            Assert.Equal(false, Result(3f));
        }
    }

    public class Calamity2Tests : MiniGames1To10Test
    {
        static void Strokes(Calamity2SceneController game, float fromX, float toX)
        {
            for (int i = 0; i < 5; i++) Engine.Drag(game.gameObject, new Vector2(fromX, 320f), new Vector2(toX, 320f), 10);
        }

        [Fact]
        public void StrokesToTheRightScrewTheCapDownAndWin()
        {
            Calamity2SceneController game = Play<Calamity2SceneController>("Calamity2Scene");

            Strokes(game, 100f, 900f);

            Assert.Equal(6f, game.GlueCap.transform.localPosition.y);
            Assert.Equal(true, Result(3f));
        }

        [Fact]
        public void StrokesToTheLeftLeaveTheCapUpAndTheTimerRunsOut()
        {
            Calamity2SceneController game = Play<Calamity2SceneController>("Calamity2Scene");

            Strokes(game, 900f, 100f);

            Assert.Equal(7.31f, game.GlueCap.transform.localPosition.y);
            Assert.Equal(false, Result(8f));
        }
    }
}
