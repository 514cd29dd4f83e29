/*
 * Plays ten mini-game scenes through the test engine and checks both the winning and the losing
 * path of each. Every class derives from MiniGameTest and starts its scene with Play. It then
 * drives input through Engine calls such as drags, clicks, mouse presses and tilts, and reads the
 * outcome from RoundResult. Some tests also pass RoundResult a per-frame callback that keeps
 * steering while the round runs. Scene objects are looked up with FindObjectsOfType only after
 * Play, so every lookup depends on the scene having loaded first. Some classes keep a field set
 * inside a helper, so a test can inspect that object after the round has ended.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class WireSceneTests : MiniGameTest
    {
        /// <summary>
        /// Converts both world points through Engine.ScreenOf at call time. The end may be a wire
        /// top or a bottom, which is what lets the tests join a pair from either side.
        /// </summary>
        static void DragTo(GameObject end, Vector3 target)
        {
            Engine.Drag(end, Engine.ScreenOf(end.transform.position), Engine.ScreenOf(target));
        }

        [Fact]
        public void JoiningEveryPairFromEitherEndWins()
        {
            Play<WireSceneController>("WireScene", 5);
            WireBehaviour[] tops = Object.FindObjectsOfType<WireBehaviour>();
            // The win test relies on four tops, each with its own Bottom among the four bottoms
            // found next.
            Assert.Equal(4, tops.Length);
            Assert.Equal(4, Object.FindObjectsOfType<WireBottomBehaviour>().Length);
            DragTo(tops[0].gameObject, tops[0].Bottom.transform.position);
            DragTo(tops[1].gameObject, tops[1].Bottom.transform.position);
            // The third and fourth pairs are joined bottom-first, so a connection must count in
            // both directions.
            DragTo(tops[2].Bottom, tops[2].transform.position);
            // With one pair still open, the round must stay undecided for a second, so the win
            // needs all four joined.
            Assert.Null(RoundResult(1f));
            DragTo(tops[3].Bottom, tops[3].transform.position);
            Assert.True(RoundResult());
        }

        [Fact]
        public void ATopDraggedOntoAnotherWiresBottomLoses()
        {
            Play<WireSceneController>("WireScene", 0);
            WireBehaviour top = Object.FindObjectsOfType<WireBehaviour>()[0];
            // Single needs exactly one bottom that is not this top's own. The test therefore
            // depends on the round started with 0 having just two wires.
            WireBottomBehaviour other = Object.FindObjectsOfType<WireBottomBehaviour>().Single(b => b.gameObject != top.Bottom);
            DragTo(top.gameObject, other.transform.position);
            Assert.False(RoundResult(3f)); // before the 5.5 s timer
        }
    }

    public class Putz2Tests : MiniGameTest
    {
        /// <summary>
        /// Set by Fly so a test can check Putz's final height or animation once the round is over.
        /// </summary>
        Putz2Player _Player;

        /// <summary>Holds the screen for the first seconds of the round, lets go after, and lets the gull fly.</summary>
        bool? Fly(float holdSeconds)
        {
            Play<Putz2Controller>("Putz2Scene");
            _Player = Object.FindObjectOfType<Putz2Player>();
            if (holdSeconds > 0f) Engine.MouseDown(new Vector2(480f, 320f));
            // The callback checks end every frame and calls MouseUp once it has passed. Fly(2f)
            // releases two seconds in, while Fly(12f) holds through the whole 12 s window.
            float end = Time.time + holdSeconds;
            return RoundResult(12f, () =>
            {
                if (Time.time >= end) Engine.MouseUp();
            });
        }

        [Fact]
        public void HoldingAloftOverTheGullLastsTheTimeAndWins()
        {
            Assert.True(Fly(12f));
            // A precision of 1 compares to one decimal place, so Putz must end at a height of
            // about 2.7.
            Assert.Equal(2.7f, _Player.transform.position.y, 1);
        }

        [Fact]
        public void TheGullHittingPutzLoses()
        {
            Assert.False(Fly(0f));
            Assert.Equal("Putz_Hit", _Player.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName);
        }

        [Fact]
        public void FallingPastTheBottomLoses()
        {
            Assert.False(Fly(2f));
            // With only a 2 s hold, Putz must end below y = -4.4.
            Assert.True(_Player.transform.position.y < -4.4f);
        }
    }

    public class Dunce2Tests : MiniGameTest
    {
        [Fact]
        public void EachOrganTurnedAndDroppedInItsPlaceWins()
        {
            Play<Dunce2Controller>("Dunce2Scene");
            // The goals are fetched once. The organs are queried again on each pass, because the
            // organ to place is found by its position.
            Dunce2Goal[] goals = Object.FindObjectsOfType<Dunce2Goal>();
            for (int placed = 0; placed < 4; placed++)
            {
                // The waiting organ must be the only one below y = -2. Single throws if a placed
                // organ stays down there or if two are waiting at once.
                Dunce2Organ organ = Object.FindObjectsOfType<Dunce2Organ>().Single(o => o.transform.position.y < -2f);
                Dunce2Goal goal = goals.Single(g => g.Type == organ.Type);
                Engine.Drag(organ.gameObject, Engine.ScreenOf(organ.transform.position), Engine.ScreenOf(goal.transform.position));
                // The drop must leave the organ's collider touching its goal's collider before any
                // turning starts.
                Assert.True(organ.GetComponent<Collider2D>().IsTouching(goal.GetComponent<Collider2D>()));
                // Resting in the goal it snaps (hiding its shadow) only once a tap has turned it right.
                for (int turn = 0; organ.Shadow.activeSelf; turn++)
                {
                    // The organ must snap within four taps, or the test fails.
                    Assert.True(turn < 4);
                    Engine.Click(organ.gameObject);
                    Engine.Seconds(0.2f);
                }
            }
            Assert.True(RoundResult());
        }

        [Fact]
        public void AnOrganInAnotherOrgansPlaceNeverSnapsAndTheTimeRunsOut()
        {
            Play<Dunce2Controller>("Dunce2Scene");
            Dunce2Organ organ = Object.FindObjectOfType<Dunce2Organ>();
            // First with a different Type puts the organ on a goal that does not match it.
            Dunce2Goal goal = Object.FindObjectsOfType<Dunce2Goal>().First(g => g.Type != organ.Type);
            Engine.Drag(organ.gameObject, Engine.ScreenOf(organ.transform.position), Engine.ScreenOf(goal.transform.position));
            // Four taps give the organ as many turns as the win test allows, and it must still not
            // snap.
            for (int turn = 0; turn < 4; turn++)
            {
                Engine.Click(organ.gameObject);
                Engine.Seconds(0.2f);
            }
            Assert.False(RoundResult(10f));
            Assert.True(organ.Shadow.activeSelf);
        }
    }

    public class PirateClodTests : MiniGameTest
    {
        PirateClodChest[] _Chests;

        /// <summary>
        /// The press and the release each get their own frame, so the chest sees a complete tap.
        /// </summary>
        static void Tap(PirateClodChest chest)
        {
            Engine.MouseDown(Engine.ScreenOf(chest.transform.position));
            Engine.Frame();
            Engine.MouseUp();
            Engine.Frame();
        }

        /// <summary>Plays until the shuffle is over (a tap during it does nothing) and returns the chest with the gold.</summary>
        PirateClodChest Shuffled()
        {
            PirateClodSceneController game = Play<PirateClodSceneController>("PirateClodScene", 5);
            _Chests = Object.FindObjectsOfType<PirateClodChest>();
            Engine.Seconds(3f);
            // Read after 3 s; Single requires exactly one chest with IsSafe set.
            PirateClodChest gold = _Chests.Single(c => c.IsSafe);
            // A tap during the shuffle must do nothing. The round must reach Choosing within 5 s,
            // and Tapped must still be false.
            Tap(_Chests.First(c => c != gold));
            Assert.True(Engine.RunUntil(() => game.Choosing, 5f));
            Assert.False(game.Tapped);
            return gold;
        }

        [Fact]
        public void TappingTheChestWithTheGoldAfterTheShuffleWins()
        {
            Tap(Shuffled());
            Assert.True(RoundResult());
        }

        [Fact]
        public void TappingAnotherChestLoses()
        {
            PirateClodChest gold = Shuffled();
            Tap(_Chests.First(c => c != gold));
            // After a tap on a chest without the gold, the round must be lost within 2 s.
            Assert.False(RoundResult(2f));
        }
    }

    public class PirateDippyTests : MiniGameTest
    {
        /// <summary>
        /// Plays the round; a balancing player watches Dippy's lean and how fast it changes, and
        /// tips the phone against them.
        /// </summary>
        bool? Sway(int difficulty, bool balance, float maxSeconds)
        {
            PirateDippySceneController game = Play<PirateDippySceneController>("PirateDippyScene", difficulty);
            float last = float.NaN;
            return RoundResult(maxSeconds, () =>
            {
                // The Z angle is mapped from 0–360 to -180–180 and divided by 60. For example,
                // 345° becomes -15, which gives a lean of -0.25.
                float z = game.Dippy.transform.rotation.eulerAngles.z, lean = (z > 180f ? z - 360f : z) / 60f;
                // swing is the change in lean since the last frame, scaled by 600. It is zero on
                // the first frame, while last is still NaN.
                float swing = float.IsNaN(last) ? 0f : (lean - last) * 600f;
                last = lean;
                // The tilt's x is 0.05 × (swing + 5 × lean). A steady lean of 0.2 gives 0.05.
                if (balance) Engine.Tilt(new Vector3(0.05f * (swing + 5f * lean), 0f, -1f));
            });
        }

        [Fact]
        public void KeptUprightDippyLastsTheTimeAndWins()
        {
            Assert.True(Sway(5, true, 10f));
            // A win at difficulty 5 must come late, with the timer at 8 s or more.
            Assert.True(TimerBarController.Instance.CurrentTime >= 8f);
        }

        [Fact]
        public void KeptUprightAtEaseDippyReachesTheShoreBeforeTheTime()
        {
            // At difficulty 0, a balanced Dippy must win within 3.5 s.
            Assert.True(Sway(0, true, 3.5f));
        }

        [Fact]
        public void LeftToLeanDippyFallsAndLoses()
        {
            Assert.False(Sway(5, false, 10f));
        }
    }

    public class PirateStupeTests : MiniGameTest
    {
        /// <summary>Watches the aiming dots until the arc they draw ends as asked, then taps to fire, and lets Stupe fly.</summary>
        bool? Fire(Func<Vector3, Collider2D, bool> arcEnd)
        {
            PirateStupeSceneController game = Play<PirateStupeSceneController>("PirateStupeScene");
            Transform dots = game.DotParent;
            // The arc's end is the last child of DotParent. arcEnd is tested against it every
            // frame, for up to 6 s.
            Assert.True(Engine.RunUntil(() => arcEnd(dots.GetChild(dots.childCount - 1).position, game.BoatCollider), 6f));
            // A shot is a pointer press on the controller's own object.
            Engine.PointerDown(game.gameObject, new Vector2(480f, 320f));
            return RoundResult(4f);
        }

        [Fact]
        public void FiringWhenTheArcEndsOnTheBoatWins()
        {
            Assert.True(Fire((end, boat) => boat.OverlapPoint(end)));
        }

        [Fact]
        public void FiringShortOfTheBoatDropsStupeInTheSeaAndLoses()
        {
            // An arc ending at x below 1 counts as short of the boat.
            Assert.False(Fire((end, boat) => end.x < 1f));
        }
    }

    public class NinnyHalloweenTests : MiniGameTest
    {
        /// <summary>Reads the potions off the clipboard, then knocks over the ones picked from that order, each once the last has fallen.</summary>
        bool? Knock(Func<int[], IEnumerable<int>> pick)
        {
            NinnyHalloweenController game = Play<NinnyHalloweenController>("NinnyHalloweenScene", 5);
            Assert.True(Engine.RunUntil(() => game.GameplayContainer.activeInHierarchy, 5f));
            // Each visible slot's sprite is looked up in ClipSymbols, giving the potion indexes in
            // clipboard order. A sprite that is not found yields -1, and Single below would then
            // throw.
            int[] order = game.ClipSlots.Where(s => s.gameObject.activeSelf).Select(s => Array.IndexOf(game.ClipSymbols, s.sprite)).ToArray();
            Assert.Equal(5, order.Length);
            NinnyHalloweenButton[] potions = Object.FindObjectsOfType<NinnyHalloweenButton>();
            // pick chooses which indexes are knocked over and in what order; the win test passes
            // the clipboard order unchanged.
            foreach (int index in pick(order))
            {
                Transform potion = potions.Single(p => p.Index == index).transform;
                Engine.Click(potion.gameObject);
                // The next click waits until this potion has fallen below y = -2.6, or fails after
                // 2 s.
                Assert.True(Engine.RunUntil(() => potion.position.y < -2.6f, 2f));
                Engine.Frame();
            }
            return RoundResult();
        }

        [Fact]
        public void KnockingThePotionsOverInTheClipboardsOrderWins()
        {
            Assert.True(Knock(order => order));
        }

        [Fact]
        public void KnockingAPotionOutOfOrderLoses()
        {
            // Knocking only the second listed potion skips the first, and that must lose.
            Assert.False(Knock(order => new[] { order[1] }));
        }
    }

    public class DimwitHalloweenTests : MiniGameTest
    {
        [Fact]
        public void HammeringEveryNailOnTheBoardsInWins()
        {
            Play<DimwitHalloweenController>("DimwitHalloweenScene", 2);
            DimwitHalloweenNail[] nails = Object.FindObjectsOfType<DimwitHalloweenNail>();
            Assert.Equal(4, nails.Length);
            // Each pass taps all four nails once. Before each pass the round must still be
            // undecided, so two hits per nail are not enough to win.
            for (int tap = 0; tap < 3; tap++)
            {
                Assert.Null(RoundResult(0.1f));
                foreach (DimwitHalloweenNail nail in nails) Engine.Click(nail.gameObject);
            }
            Assert.True(RoundResult());
        }

        [Fact]
        public void ANailLeftShortOfTheBoardWhenTheTimeRunsOutLoses()
        {
            Play<DimwitHalloweenController>("DimwitHalloweenScene", 2);
            DimwitHalloweenNail[] nails = Object.FindObjectsOfType<DimwitHalloweenNail>();
            for (int tap = 0; tap < 3; tap++)
            {
                // On the third pass, Skip(1) leaves the first nail with two hits, while the other
                // nails get three.
                foreach (DimwitHalloweenNail nail in nails.Skip(tap == 2 ? 1 : 0)) Engine.Click(nail.gameObject);
            }
            Assert.False(RoundResult(10f));
        }
    }

    public class HaplessHalloweenTests : MiniGameTest
    {
        [Fact]
        public void SlidingThePumpkinUnderEveryCandyLastsTheTimeAndWins()
        {
            Play<HaplessHalloweenController>("HaplessHalloweenScene");
            Transform pumpkin = Object.FindObjectOfType<HaplessHalloweenPumpkin>().transform;
            // The player slides the pumpkin under the lowest candy.
            Assert.True(RoundResult(10f, () =>
            {
                // The lowest candy by y is the one to catch next. When none is left, the callback
                // does nothing.
                HaplessHalloweenCandy next = Object.FindObjectsOfType<HaplessHalloweenCandy>().OrderBy(c => c.transform.position.y).FirstOrDefault();
                // Within 0.1 in x the pumpkin is already underneath, so no drag is made that
                // frame.
                if (next == null || Mathf.Abs(next.transform.position.x - pumpkin.position.x) < 0.1f) return;
                // The drag keeps the pumpkin's y and moves it only in x, to the candy's x.
                Engine.Drag(pumpkin.gameObject, Engine.ScreenOf(pumpkin.position), Engine.ScreenOf(new Vector3(next.transform.position.x, pumpkin.position.y)), 3);
            }));
        }

        [Fact]
        public void ACandyFallingPastThePumpkinLoses()
        {
            Play<HaplessHalloweenController>("HaplessHalloweenScene");
            // With no input at all, the round must be lost within 6 s.
            Assert.False(RoundResult(6f));
        }
    }

    public class DoofusHolidayTests : MiniGameTest
    {
        [Fact]
        public void TiltingTheBallAlongTheTrailGrowsItToTheGoalAndWins()
        {
            DoofusHolidayController game = Play<DoofusHolidayController>("DoofusHoliday2017Scene", 5);
            // At difficulty 5, exactly two rocks are expected to be active.
            Assert.Equal(2, game.Rocks.Count(r => r.activeSelf));
            // Held flat while the ball takes the resting pose, then tipped to the right.
            Engine.Seconds(0.2f);
            Engine.Tilt(new Vector3(0.3f, 0f, -1f));
            Assert.True(RoundResult());
            // Reaching the goal must have grown the ball to a scale of at least 1.279.
            Assert.True(Object.FindObjectOfType<DoofusHolidayBall>().transform.localScale.x >= 1.279f);
        }

        [Fact]
        public void TiltingTheBallAwayFromTheTrailLetsTheTimeRunOutAndLoses()
        {
            Play<DoofusHolidayController>("DoofusHoliday2017Scene", 5);
            Engine.Seconds(0.2f);
            Engine.Tilt(new Vector3(-0.3f, 0f, -1f));
            Assert.False(RoundResult(10f));
            // Tilted away from the trail, the ball never grows, and its scale stays exactly 1.
            Assert.Equal(1f, Object.FindObjectOfType<DoofusHolidayBall>().transform.localScale.x);
        }
    }
}
