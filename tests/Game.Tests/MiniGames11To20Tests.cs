/*
 * Plays mini-games 11 to 20 through the engine harness, one test class per game scene loaded with
 * Play. The tests feed simulated pointer, drag or tilt input and read the outcome from
 * RoundResult, true for a win and false for a loss within the given seconds. RoundResult can also
 * run a callback every frame to steer the input. Winning tests replay a working strategy; losing
 * tests give no input or the wrong input. Some tests also check one rule of a game, such as a
 * refused swipe or where a pylon stands.
 */
using System;
using Spine.Unity;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class Clod2SceneTests : MiniGameTest
    {
        [Fact]
        public void HoldingThePointerOverClodLeadsTheSpotlightThereAndWins()
        {
            Clod2Spotlight game = Play<Clod2Spotlight>("Clod2Scene");
            // At the start the spotlight does not yet touch Clod, so a win has to come from the
            // held pointer.
            Assert.False(game.GetComponent<Collider2D>().IsTouching(game.Clod.GetComponent<Collider2D>()));
            Engine.MouseDown(Engine.ScreenOf(game.Clod.transform.position));
            Assert.True(RoundResult(5f));
        }

        [Fact]
        public void ClodNotFoundInTimeLoses()
        {
            Play<Clod2Spotlight>("Clod2Scene");
            // With no input, the 12 s run out before Clod is found.
            Assert.False(RoundResult(12f));
        }
    }

    public class Dimwit2SceneTests : MiniGameTest
    {
        [Fact]
        public void TurningEachTileUntilItsWireJoinsWins()
        {
            Play<Dimwit2Controller>("Dimwit2Scene");
            Dimwit2Slot[] slots = Object.FindObjectsOfType<Dimwit2Slot>();
            // There are two tiles, and neither is joined at the start.
            Assert.Equal(2, slots.Length);
            Assert.DoesNotContain(slots, s => s.Complete);
            foreach (Dimwit2Slot slot in slots)
            {
                for (int turns = 0; !slot.Complete; turns++)
                {
                    // A tile may need up to four clicks; needing a fifth fails the test.
                    Assert.True(turns < 4);
                    Engine.Click(slot.Box.gameObject, Engine.ScreenOf(slot.transform.position));
                    // Lets the turn play out before Complete is read again.
                    Engine.Seconds(0.2f);
                }
            }
            Assert.True(RoundResult(3f));
        }

        [Fact]
        public void WiresLeftOpenWhenTheTimeRunsOutLose()
        {
            Play<Dimwit2Controller>("Dimwit2Scene");
            Assert.False(RoundResult(12f));
        }
    }

    public class Dippy2SceneTests : MiniGameTest
    {
        [Fact]
        public void RowingStrokesCarryDippyAcrossTheLakeAndWin()
        {
            DippySceneController game = Play<DippySceneController>("Dippy2Scene");
            Transform water = game.Dippy.WaterGroup;
            // Makes up to ten left-to-right strokes, stopping once the water group has moved to x
            // -15 or less.
            for (int stroke = 0; stroke < 10 && water.position.x > -15f; stroke++)
            {
                Engine.Drag(game.Dippy.gameObject, new Vector2(200f, 300f), new Vector2(776f, 300f));
                Engine.Seconds(0.3f);
            }
            Assert.True(water.position.x <= -15f);
            Assert.True(RoundResult(5f));
        }

        [Fact]
        public void LeftDragsDoNotRowAndTheLeakySinkingBoatLoses()
        {
            DippySceneController game = Play<DippySceneController>("Dippy2Scene");
            Engine.Drag(game.Dippy.gameObject, new Vector2(776f, 300f), new Vector2(200f, 300f));
            // A right-to-left drag leaves the water group where it started, at x 0.
            Assert.Equal(0f, game.Dippy.WaterGroup.position.x);
            Assert.False(RoundResult(12f));
        }
    }

    public class Doofus2SceneTests : MiniGameTest
    {
        /// <summary>Throws after a catch: the caught nest, hidden in Doofus's hands, shows again as he throws it.</summary>
        int _Rethrows;

        /// <summary>The round from a level hold, tilting each frame as tilt says.</summary>
        bool? Round(Func<Doofus2Bean, float> tilt)
        {
            // Begins level, with gravity straight along -z and no sideways part.
            Engine.Tilt(new Vector3(0f, 0f, -1f));
            Doofus2Bean bean = Play<Doofus2Controller>("Doofus2Scene").Bean.GetComponent<Doofus2Bean>();
            SpriteRenderer nest = bean.Nest.GetComponent<SpriteRenderer>();
            // shown keeps the nest renderer's state from the last frame, so each change from
            // hidden to shown counts as one rethrow.
            bool shown = nest.enabled;
            return RoundResult(12f, () =>
            {
                Engine.Tilt(new Vector3(tilt(bean), 0f, -1f));
                if (nest.enabled && !shown) _Rethrows++;
                shown = nest.enabled;
            });
        }

        [Fact]
        public void TiltingDoofusUnderTheFallingNestCatchesEachThrowAndOutlastsTheTimer()
        {
            // Tilts by the nest's x offset from the bean, clamped to ±0.5, which keeps Doofus
            // under the nest; two rethrows happen within the 12 s.
            Assert.True(Round(bean => Mathf.Clamp(bean.Nest.transform.position.x - bean.transform.position.x, -0.5f, 0.5f)));
            Assert.Equal(2, _Rethrows);
        }

        [Fact]
        public void ANestLeftToFallIsDroppedAndLoses()
        {
            // With no tilt, the first nest is not caught, so it is never thrown again.
            Assert.False(Round(bean => 0f));
            Assert.Equal(0, _Rethrows);
        }
    }

    public class Doomed2SceneTests : MiniGameTest
    {
        /// <summary>Plays the round with a swipe whenever a pylon comes within 1.5 units, away from its lane (dodge) or into it.</summary>
        bool? Run(Doomed2Controller game, bool dodge)
        {
            Transform doomed = game.Doomed.transform;
            return RoundResult(12f, () =>
            {
                foreach (Doomed2Pylon p in game.Pylons)
                {
                    Vector3 at = p.transform.position;
                    // Positive while the pylon's z is below Doomed's; between 0 and 1.5 the pylon
                    // is close enough to act on.
                    float ahead = doomed.position.z - at.z;
                    // A pylon's lane is 1 when its x is positive. In dodge mode the swipe comes
                    // when the pylon shares Doomed's lane; otherwise it comes when the pylon is in
                    // the other lane, so the swipe moves Doomed into it.
                    if (ahead > 0f && ahead < 1.5f && ((at.x > 0f ? 1 : 0) == game.Doomed.CurrentLane) == dodge)
                    {
                        // From lane 0 the swipe goes 300 px right, and from lane 1 it goes left,
                        // so it always heads for the other lane.
                        float side = game.Doomed.CurrentLane == 0 ? 300f : -300f;
                        Engine.Drag(game.gameObject, new Vector2(480f, 320f), new Vector2(480f + side, 320f), 2);
                        // At most one swipe is made per frame.
                        return;
                    }
                }
            });
        }

        [Fact]
        public void SwipingAwayFromEachPylonOutlastsTheTimerAndTheWinEndsCleanly()
        {
            Doomed2Controller game = Play<Doomed2Controller>("Doomed2Scene");
            Assert.True(Run(game, true));
            // The win's cutscene plays on past the step at 2.07 s (errors would fail the test here).
            Engine.Seconds(2f);
        }

        [Fact]
        public void APylonFromTheRightLaneReusedInTheLeftLaneStandsLeftOfItsMarker()
        {
            Doomed2Controller game = Play<Doomed2Controller>("Doomed2Scene");
            // SetPosition(1, 1) puts the pylon at x 1.5; SetPosition(0, 9) must move it to -1.5
            // without flipping its scale.
            Doomed2Pylon pylon = game.Pylons[7];
            pylon.SetPosition(1, 1);
            Assert.Equal(1.5f, pylon.transform.position.x);
            pylon.SetPosition(0, 9);
            Assert.Equal(-1.5f, pylon.transform.position.x);
            Assert.True(pylon.transform.localScale.x > 0f);
        }

        [Fact]
        public void SwipingIntoAPylonsLaneCrashesAndLoses()
        {
            Doomed2Controller game = Play<Doomed2Controller>("Doomed2Scene");
            Assert.False(Run(game, false));
            // The crash marks Doomed as dead.
            Assert.True(game.Doomed.Dead);
        }
    }

    public class DrugSceneTests : MiniGameTest
    {
        [Fact]
        public void SwipingAwayFromEachBatBeforeItSwingsOutlastsTheTimer()
        {
            DrugSceneController game = Play<DrugSceneController>("DrugScene");
            // The first bat comes in on the player's side.
            int side = game.Bats[0].gameObject.activeSelf ? -1 : 1;
            // Holds the time of the last swipe; a new swipe waits at least a second after it.
            float dodged = 0f;
            Assert.True(RoundResult(12f, () =>
            {
                // Watches the bat on the player's current side: index 0 for side -1, index 1 for
                // side 1.
                SkeletonAnimation bat = game.Bats[side == -1 ? 0 : 1];
                // Makes no swipe within a second of the last one, while that bat is inactive, or
                // once it is already swinging.
                if (Time.time < dodged + 1f || !bat.gameObject.activeInHierarchy || bat.AnimationName == "swing") return;
                // Swipes 100 px away from side, then flips side, because the player now stands on
                // the other one.
                Engine.Drag(game.gameObject, new Vector2(480f, 320f), new Vector2(480f - side * 100f, 320f), 3);
                side = -side;
                dodged = Time.time;
            }));
        }

        [Fact]
        public void ASwipeWhileALaterBatSwingsIsRefused()
        {
            DrugSceneController game = Play<DrugSceneController>("DrugScene");
            int side = game.Bats[0].gameObject.activeSelf ? -1 : 1;
            Engine.Drag(game.gameObject, new Vector2(480f, 320f), new Vector2(480f - side * 100f, 320f), 3);
            string pose = game.PlayerAnim.AnimationName;
            SkeletonAnimation next = null;
            // Waits for a later bat to show up idle, then for it to begin its swing.
            Assert.True(Engine.RunUntil(() => (next = Array.Find(game.Bats, b => b.gameObject.activeInHierarchy && b.AnimationName == "bat_idle")) != null, 4f));
            Assert.True(Engine.RunUntil(() => next.AnimationName == "swing", 2f));
            Engine.Drag(game.gameObject, new Vector2(480f, 320f), new Vector2(480f + side * 100f, 320f), 3);
            Assert.Equal(pose, game.PlayerAnim.AnimationName);
        }

        [Fact]
        public void StayingBesideTheBatWhenItSwingsLoses()
        {
            Play<DrugSceneController>("DrugScene");
            // With no swipe, the first bat's swing hits the player.
            Assert.False(RoundResult(5f));
        }
    }

    public class DryerSceneTests : MiniGameTest
    {
        DryerSceneController game;

        /// <summary>Once the drum spins (and after a wait), holds the pointer down and traces from quadrant to quadrant, with the spin or against it.</summary>
        bool? Trace(bool withTheSpin, float wait = 0f)
        {
            game = Play<DryerSceneController>("DryerScene");
            Transform drum = game.DryerAnim.transform;
            // Waits until the drum has started to turn.
            Assert.True(Engine.RunUntil(() => drum.rotation.z != 0f, 3f));
            Engine.Seconds(wait);
            // The sign of rotation.z gives the spin's direction, and dir steps the quadrants with
            // it or against it; for example, z > 0 with withTheSpin true gives +1.
            int dir = (drum.rotation.z > 0f) == withTheSpin ? 1 : -1, quadrant = 0;
            Engine.MouseDown(Engine.ScreenOf(game.Quadrants[0].transform.position));
            return RoundResult(8f, () =>
            {
                // Moves to the next quadrant every third frame.
                if (Engine.FrameCount % 3 != 0) return;
                // Adding 4 keeps the index non-negative before %, so stepping from 0 with dir -1
                // gives 3.
                quadrant = (quadrant + dir + 4) % 4;
                Engine.MouseMove(Engine.ScreenOf(game.Quadrants[quadrant].transform.position));
            });
        }

        [Fact]
        public void TracingRoundTheDrumTheWayItSpinsBrakesItAndWins()
        {
            Assert.True(Trace(true));
        }

        [Fact]
        public void BrakingJustBeforeTheSpinAnimationEndsWinsOnce()
        {
            Assert.True(Trace(true, 0.6f));
            NextRound(game);
        }

        [Fact]
        public void TracingAgainstTheSpinDoesNotBrakeAndLoses()
        {
            Assert.False(Trace(false));
        }
    }

    public class FireSceneTests : MiniGameTest
    {
        [Fact]
        public void QuickTapsStompThroughTheFireAndWin()
        {
            FireSceneController game = Play<FireSceneController>("FireScene");
            Assert.True(RoundResult(8f, () =>
            {
                // Taps at (600, 200) every third frame.
                if (Engine.FrameCount % 3 == 0) Engine.PointerDown(game.gameObject, new Vector2(600f, 200f));
            }));
        }

        [Fact]
        public void NoTapsLeaveThePlayerInTheFireAndLose()
        {
            Play<FireSceneController>("FireScene");
            Assert.False(RoundResult(10f));
        }
    }

    public class GlueSceneTests : MiniGameTest
    {
        /// <summary>
        /// Plays the round from a level hold, tilting each frame by how Calamity leans (0.5 of
        /// lean shows as 30 degrees) and how fast: the sideways share of gravity that the tilt gives.
        /// </summary>
        bool? Balance(Func<float, float, float> sideways)
        {
            Engine.Tilt(new Vector3(0f, 0f, -1f));
            Transform calamity = Play<GlueSceneController>("GlueScene").Calamity.transform;
            // eulerAngles.z runs from 0 to 360; values above 180 become negative so lean is
            // signed, and dividing by 60 makes 30 degrees 0.5.
            Func<float> lean = () => (calamity.eulerAngles.z > 180f ? calamity.eulerAngles.z - 360f : calamity.eulerAngles.z) / 60f;
            float last = lean();
            return RoundResult(8f, () =>
            {
                // speed is the change in lean per second over one frame step; x is clamped to ±0.9
                // so the square root below stays real.
                float now = lean(), x = Mathf.Clamp(sideways(now, (now - last) / Engine.FrameStep), -0.9f, 0.9f);
                last = now;
                // Normalised, the vector (x/√(1−x²), 0, −1) has a sideways part of x; for x = 0.6
                // that is 0.6/0.8 = 0.75, and 0.75/√(0.75²+1) = 0.75/1.25 = 0.6.
                Engine.Tilt(new Vector3(x / Mathf.Sqrt(1f - x * x), 0f, -1f));
            });
        }

        [Fact]
        public void TiltingAgainstTheLeanKeepsCalamityUpUntilTheTimerRunsOut()
        {
            // Tilts by the lean plus five times its speed, which damps the swaying.
            Assert.True(Balance((lean, speed) => lean + 5f * speed));
        }

        [Fact]
        public void TiltingWithTheLeanTipsCalamityOverAndLoses()
        {
            // A fixed 0.5 of the opposite sign to the balancing tilt pushes the lean further.
            Assert.False(Balance((lean, speed) => -Mathf.Sign(lean) * 0.5f));
        }
    }

    public class Hapless2SceneTests : MiniGameTest
    {
        [Fact]
        public void ATapForEachStepOnceTheLastHasEndedReachesTheGoalAndWins()
        {
            Hapless2SceneController game = Play<Hapless2SceneController>("Hapless2Scene");
            int taps = 0;
            Assert.True(RoundResult(10f, () =>
            {
                // Taps every 70 frames, which spaces each tap past the end of the step before it,
                // and stops once the game is over.
                if (Engine.FrameCount % 70 == 0 && !game.GameOver)
                {
                    taps++;
                    Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));
                }
            }));
            // Four taps reach the goal.
            Assert.Equal(4, taps);
        }

        [Fact]
        public void ATapWhileAStepIsUnderWayWakesTheBearAndLoses()
        {
            Hapless2SceneController game = Play<Hapless2SceneController>("Hapless2Scene");
            Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));
            Engine.Seconds(0.5f);
            // This second tap, half a second after the first, lands while the first step is still
            // under way.
            Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));
            Assert.False(RoundResult(5f));
        }
    }
}
