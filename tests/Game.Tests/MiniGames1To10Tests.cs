/*
 * Drives mini-game rounds through the shared MiniGameTest base. Each test loads a scene with Play,
 * sends input through Engine (pointer, mouse, drag, tilt, frame stepping) and reads the outcome
 * with RoundResult. The tests expect RoundResult to give true for a win, false for a loss and null
 * while nothing is decided. Where the player must react to moving parts, RoundResult gets a
 * per-frame callback that reads scene state and sends input. Small static helpers turn world
 * positions into screen drags with Engine.ScreenOf, and after the outcome the tests check the
 * controller fields behind it.
 */
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AirplaneTests : MiniGameTest
    {
        /// <summary>
        /// Fixed screen point sent with each press in these tests; the press itself is aimed at the
        /// controller's game object.
        /// </summary>
        static readonly Vector2 Screen = new Vector2(480f, 320f);

        [Fact]
        public void TappingWheneverThePlaneSinksKeepsItUpUntilTheTimerRunsOut()
        {
            AirplaneSceneController game = Play<AirplaneSceneController>("AirplaneScene");
            // Starting height, the reference for the callback: every frame the plane sits below it
            // gets a press, so the plane hovers near where it began for the 5 s run.
            float height = game.Airplane.transform.position.y;

            Assert.Equal(true, RoundResult(5f, () =>
            {
                if (game.Airplane.transform.position.y < height) Engine.PointerDown(game.gameObject, Screen);
            }));
        }

        [Fact]
        public void UntappedThePlaneFallsToTheGroundAndCrashes()
        {
            AirplaneSceneController game = Play<AirplaneSceneController>("AirplaneScene");

            Assert.Equal(false, RoundResult(5f));
            Assert.True(game.Airplane.Dead);
        }

        [Fact]
        public void AfterFlyingIntoTheCloudTapsNoLongerLiftThePlane()
        {
            AirplaneSceneController game = Play<AirplaneSceneController>("AirplaneScene");

            // Pressing on every frame for 8 s keeps the plane climbing; the test expects that to
            // end in the cloud and a lost round.
            Assert.Equal(false, RoundResult(8f, () => Engine.PointerDown(game.gameObject, Screen)));
            Assert.True(game.Airplane.Cloud.gameObject.activeSelf);
        }
    }

    public class BaconTests : MiniGameTest
    {
        [Fact]
        public void TiltingRollsTheButterOverEverySegmentAndWins()
        {
            BaconController game = Play<BaconController>("BaconScene");
            // Half a second with no input first, which the test expects to leave the round
            // undecided; the later tilt is then measured against this flat start.
            Assert.Null(RoundResult(0.5f));

            // Tilted to the right after the flat start, which the butter took as its rest.
            Engine.Tilt(new Vector3(0.5f, 0f, -0.87f));

            Assert.Equal(true, RoundResult(8f));
            Assert.All(game.PukeSegments, s => Assert.True(s.IsCovered));
        }

        [Fact]
        public void ATiltHeldFromTheStartCountsAsRestAndTheTimerRunsOut()
        {
            // Tilted before Play, so the same vector that wins the first test is here the butter's
            // rest and moves nothing over 12 s.
            Engine.Tilt(new Vector3(0.5f, 0f, -0.87f));
            BaconController game = Play<BaconController>("BaconScene");

            Assert.Equal(false, RoundResult(12f));
            Assert.DoesNotContain(game.PukeSegments, s => s.IsCovered);
        }
    }

    public class BalloonTests : MiniGameTest
    {
        static void DragToTheHand(BalloonSceneController game, BalloonBehavior balloon, Vector3 offset)
        {
            // Drags from the balloon's current screen position to the hand collider plus offset;
            // the drag goes to the balloon object itself, so offset only moves where it is let go.
            Engine.Drag(balloon.gameObject, Engine.ScreenOf(balloon.transform.position), Engine.ScreenOf(game.HandCollider.transform.position + offset));
        }

        [Fact]
        public void DraggingEachBalloonsStringToTheHandWins()
        {
            BalloonSceneController game = Play<BalloonSceneController>("BalloonScene");
            // Balloons are looked up after a tenth of a second of play; the test expects two by
            // then.
            Engine.Seconds(0.1f);
            BalloonBehavior[] balloons = Object.FindObjectsOfType<BalloonBehavior>();
            Assert.Equal(2, balloons.Length);

            foreach (BalloonBehavior balloon in balloons) DragToTheHand(game, balloon, Vector3.zero);

            Assert.Equal(true, RoundResult(3f));
        }

        [Fact]
        public void AStringLetGoShortOfTheHandCatchesNothingAndTheTimerRunsOut()
        {
            BalloonSceneController game = Play<BalloonSceneController>("BalloonScene");
            Engine.Seconds(0.1f);
            BalloonBehavior[] balloons = Object.FindObjectsOfType<BalloonBehavior>();

            DragToTheHand(game, balloons[0], Vector3.zero);
            // Released two units to the right of the hand, this balloon is expected uncaught and
            // the round lost with the "negative2" animation.
            DragToTheHand(game, balloons[1], new Vector3(2f, 0f, 0f));

            Assert.Equal(false, RoundResult(10f));
            Assert.False(balloons[1].Caught);
            Assert.Equal("negative2", game.FailureAnimation);
        }
    }

    public class BearTests : MiniGameTest
    {
        /// <summary>Where the bar's marker is in its loop, 0 to 1, as the player sees it.</summary>
        static float Marker(BearSceneController game)
        {
            // Track 0 of the HUD bar's Spine state carries the looping marker animation.
            Spine.TrackEntry bar = game.HUDBar.state.GetCurrent(0);
            // Wraps the track time into one loop and scales it to 0–1: with time 3.5 and endTime
            // 2, 3.5 % 2 = 1.5, and 1.5 / 2 = 0.75.
            return bar.time % bar.endTime / bar.endTime;
        }

        [Fact]
        public void TappingWhileTheMarkerIsInASafeZoneDodgesThreeTimesAndWins()
        {
            BearSceneController game = Play<BearSceneController>("BearScene");

            // Before the 8 s timer, whose running out would win as well.
            Assert.Equal(true, RoundResult(7f, () =>
            {
                float m = Marker(game);
                // A press is sent on every frame the marker is inside 0.22–0.3 or 0.7–0.78, the
                // two stretches of the loop this test taps in.
                if ((m > 0.22f && m < 0.3f) || (m > 0.7f && m < 0.78f)) Engine.PointerDown(game.gameObject, Vector2.zero);
            }));
        }

        [Fact]
        public void ATapOutsideTheSafeZonesFails()
        {
            BearSceneController game = Play<BearSceneController>("BearScene");
            // A tenth of a second in, the marker has not reached the first window at 0.22, so this
            // press is off-zone and the game must end at once.
            Engine.Seconds(0.1f);

            Engine.PointerDown(game.gameObject, Vector2.zero);

            Assert.True(game.GameOver);
            Assert.Equal(false, RoundResult(3f));
        }

        [Fact]
        public void LettingTheMarkerPassASafeZoneUntappedFails()
        {
            BearSceneController game = Play<BearSceneController>("BearScene");

            Assert.Equal(false, RoundResult(6f));
            // Past 0.32 means the marker has moved beyond the first window's end at 0.3 with no
            // press.
            Assert.True(Marker(game) > 0.32f);
        }
    }

    public class Boomgates2Tests : MiniGameTest
    {
        [Fact]
        public void TappingWhileLoweredGatesAreOnScreenCallsTheirTrainsSoTheCarDrivesThrough()
        {
            Boomgates2SceneController game = Play<Boomgates2SceneController>("Boomgates2Scene");
            BoneheadGate[] gates = Object.FindObjectsOfType<BoneheadGate>();
            bool pressed = false;

            Assert.Equal(true, RoundResult(12f, () =>
            {
                // A gate counts while it is down and its viewport x is under 1.2, that is, up to a
                // fifth of a screen width past the right edge.
                bool lowered = gates.Any(g => g.State == BoneheadGate.GateState.Down && Camera.main.WorldToViewportPoint(g.transform.position).x < 1.2f);
                // A press is always followed by a release on the next frame, so each tap is a full
                // down-up pair.
                if (pressed) Engine.MouseUp(); else if (lowered) Engine.MouseDown(new Vector2(480f, 320f));
                // Example: frame one lowered and not pressed sends MouseDown and sets pressed;
                // frame two sends MouseUp and clears it; frame three presses again if a gate is
                // still down.
                pressed = !pressed && lowered;
            }));
            Assert.Equal(BoneheadCar.PlayerState.Win, game.Player.State);
        }

        [Fact]
        public void UntappedTheCarDrivesIntoTheLoweredGate()
        {
            Boomgates2SceneController game = Play<Boomgates2SceneController>("Boomgates2Scene");

            Assert.Equal(false, RoundResult(10f));
            Assert.Equal(BoneheadCar.PlayerState.Fail, game.Player.State);
        }
    }

    public class BoomgatesTests : MiniGameTest
    {
        /// <summary>The letter buttons in the order that the word PATIENCE spells them, once their row has slid into view.</summary>
        static BoomgatesLetterButton[] Letters()
        {
            // Waits 0.3 s for the row to appear before searching; sorting by Index gives the order
            // the tests tap in.
            Engine.Seconds(0.3f);
            return Object.FindObjectsOfType<BoomgatesLetterButton>().OrderBy(b => b.Index).ToArray();
        }

        static void Tap(BoomgatesLetterButton letter)
        {
            // Down and up land in separate frames, each followed by a frame, so the button
            // processes a press and then a release.
            Engine.MouseDown(Engine.ScreenOf(letter.transform.position));
            Engine.Frame();
            Engine.MouseUp();
            Engine.Frame();
        }

        [Fact]
        public void TappingTheLettersInTheWordsOrderWins()
        {
            Play<BoomgatesSceneController>("BoomgatesScene");
            BoomgatesLetterButton[] letters = Letters();
            Assert.Equal(2, letters.Length);

            foreach (BoomgatesLetterButton letter in letters) Tap(letter);

            Assert.Equal(true, RoundResult(3f));
        }

        [Fact]
        public void ALetterOutOfOrderIsMarkedWrongAndTheTimerRunsOut()
        {
            Play<BoomgatesSceneController>("BoomgatesScene");
            BoomgatesLetterButton[] letters = Letters();

            // Tapping the second letter first is out of order; the test expects its Image to
            // switch to IncorrectSprite.
            Tap(letters[1]);

            Assert.Same(letters[1].IncorrectSprite, letters[1].GetComponent<UnityEngine.UI.Image>().sprite);
            Assert.Equal(false, RoundResult(10f));
        }
    }

    public class Botch2Tests : MiniGameTest
    {
        [Fact]
        public void TappingAsEachObstacleComesNearJumpsItUntilEnoughArePassed()
        {
            Botch2Controller game = Play<Botch2Controller>("Botch2Scene");
            Botch2Scroller obstacle = Object.FindObjectOfType<Botch2Scroller>();

            Assert.Equal(true, RoundResult(8f, () =>
            {
                // Horizontal distance from the player to the single obstacle found at start; the
                // mouse is held only while it is 0–4 units ahead, and released otherwise so the
                // next approach starts a fresh press.
                float gap = obstacle.transform.position.x - game.Player.transform.position.x;
                if (gap > 0f && gap < 4f) Engine.MouseDown(new Vector2(480f, 320f)); else Engine.MouseUp();
            }));
        }

        [Fact]
        public void UntappedTheMooseRunsIntoTheObstacleAndStops()
        {
            Botch2Controller game = Play<Botch2Controller>("Botch2Scene");
            Botch2Scroller obstacle = Object.FindObjectOfType<Botch2Scroller>();

            Assert.Equal(false, RoundResult(5f));
            // Speed 0 is how the test sees that the obstacle was hit and its scrolling stopped.
            Assert.Equal(0f, obstacle.Speed);
        }
    }

    public class Bungle2Tests : MiniGameTest
    {
        /// <summary>Grabs the knob right of its centre and drags round to where that point would sit with the knob turned to the angle.</summary>
        static void Turn(Bungle2Knob knob, float angle)
        {
            // right is the knob's local x axis in world space; its angle gives the knob's current
            // rotation.
            Vector3 centre = knob.transform.position, right = knob.transform.right;
            // Degrees still to turn. Example: right at 30° and a target of 5° gives to = -25.
            float to = angle - Mathf.Atan2(right.y, right.x) * Mathf.Rad2Deg;
            // Grabs one unit to the world right of the centre (angle 0) and releases at angle to,
            // so the pointer sweeps to degrees about the centre: 30° − 25° leaves the knob at 5°.
            Engine.Drag(knob.gameObject, Engine.ScreenOf(centre + Vector3.right), Engine.ScreenOf(centre + Quaternion.Euler(0f, 0f, to) * Vector3.right));
        }

        [Fact]
        public void TurningTheKnobToItsMarkWins()
        {
            Bungle2Controller game = Play<Bungle2Controller>("Bungle2Scene");
            // Only the first of the three knobs is active in this round.
            Assert.Equal(new[] { true, false, false }, game.Knobs.Select(k => k.gameObject.activeSelf));

            Turn(game.Knobs[0], 5f);

            // Released at 5°, the knob is expected to settle exactly on identity, its mark.
            Assert.True(game.Knobs[0].transform.rotation == Quaternion.identity);
            Assert.Equal(true, RoundResult(4f));
        }

        [Fact]
        public void AKnobLeftOffItsMarkLetsTheTimerRunOut()
        {
            Bungle2Controller game = Play<Bungle2Controller>("Bungle2Scene");

            // Turned the short way from its start (30 to 329 degrees) to 180, it never passes its mark.
            Turn(game.Knobs[0], 180f);

            Assert.Equal(false, RoundResult(12f));
        }
    }

    public class ButtonTests : MiniGameTest
    {
        [Fact]
        public void LeavingTheButtonAloneUntilTheTimerRunsOutWins()
        {
            Play<ButtonSceneController>("ButtonScene");

            Assert.Equal(true, RoundResult(8f));
        }

        [Fact]
        public void PressingTheButtonFails()
        {
            ButtonSceneController game = Play<ButtonSceneController>("ButtonScene");
            Engine.Seconds(1f);

            // Pressed after 1 s of the 8 s wait that the first test shows would have won.
            Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));

            Assert.Equal("push", game.Button.AnimationName);
            Assert.Equal(false, RoundResult(3f));
        }
    }

    public class Calamity2Tests : MiniGameTest
    {
        static void Strokes(Calamity2SceneController game, float fromX, float toX)
        {
            // Five strokes, each a 10-step drag along one screen row; only the direction differs
            // between the tests.
            for (int i = 0; i < 5; i++) Engine.Drag(game.gameObject, new Vector2(fromX, 320f), new Vector2(toX, 320f), 10);
        }

        [Fact]
        public void StrokesToTheRightScrewTheCapDownAndWin()
        {
            Calamity2SceneController game = Play<Calamity2SceneController>("Calamity2Scene");

            Strokes(game, 100f, 900f);

            // The test expects right strokes to bring the cap down to y = 6, while left strokes
            // leave it at 7.31.
            Assert.Equal(6f, game.GlueCap.transform.localPosition.y);
            Assert.Equal(true, RoundResult(3f));
        }

        [Fact]
        public void StrokesToTheLeftLeaveTheCapUpAndTheTimerRunsOut()
        {
            Calamity2SceneController game = Play<Calamity2SceneController>("Calamity2Scene");

            Strokes(game, 900f, 100f);

            Assert.Equal(7.31f, game.GlueCap.transform.localPosition.y);
            Assert.Equal(false, RoundResult(8f));
        }
    }
}
