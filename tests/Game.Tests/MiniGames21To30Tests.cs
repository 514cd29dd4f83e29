/*
 * Covers more mini-games in the same pattern: Play loads the scene, optionally at a difficulty
 * given as a second argument, Engine sends drags, clicks and pointer events, and RoundResult gives
 * the outcome once input is done. Most classes share one helper that plays a whole round with a
 * chosen behaviour and returns that outcome, so the winning and losing tests differ in a single
 * argument. Where something appears or changes only after the scene starts, Engine.RunUntil polls
 * a condition for up to a given number of seconds and returns whether it came true. The tests
 * assert that result before acting.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HotdogTests : MiniGameTest
    {
        /// <summary>
        /// Each call loads a fresh scene, so the two tests share nothing but the helper.
        /// </summary>
        bool? PaintFromLeftTo(float x)
        {
            HotdogSceneController game = Play<HotdogSceneController>("HotdogScene");
            // Paints along y = 0 from x = -3.5 in 240 steps; 3.5 is the far end the winning test
            // uses, and -1 stops well short of it.
            Engine.Drag(game.gameObject, Engine.ScreenOf(new Vector3(-3.5f, 0f)), Engine.ScreenOf(new Vector3(x, 0f)), 240);
            return RoundResult();
        }

        [Fact]
        public void PaintingTheWholeLineWins()
        {
            Assert.True(PaintFromLeftTo(3.5f));
        }

        [Fact]
        public void HalfTheLineLosesAtTheTimeout()
        {
            Assert.False(PaintFromLeftTo(-1f));
        }
    }

    public class KidneyTests : MiniGameTest
    {
        static void Stitch(KidneySceneController game, int from, int to)
        {
            // The dots' world x and y are used with z set to 0 before conversion to screen points.
            Transform a = game.Dots[from].transform, b = game.Dots[to].transform;
            Engine.Drag(a.gameObject, Engine.ScreenOf(new Vector3(a.position.x, a.position.y)), Engine.ScreenOf(new Vector3(b.position.x, b.position.y)));
        }

        [Fact]
        public void StitchingEveryDotInTurnWins()
        {
            KidneySceneController game = Play<KidneySceneController>("KidneyScene");
            // Stitches each dot to the next, 0→1, 1→2 and so on, one drag per pair.
            for (int i = 1; i < game.Dots.Length; i++) Stitch(game, i - 1, i);
            Assert.True(RoundResult());
        }

        [Fact]
        public void StitchesThatSkipADotDoNotCountAndTheTimeRunsOut()
        {
            KidneySceneController game = Play<KidneySceneController>("KidneyScene");
            // 0→2 skips dot 1, and every later stitch from 2→3 on is still made; the test expects
            // the round lost all the same.
            Stitch(game, 0, 2);
            for (int i = 3; i < game.Dots.Length; i++) Stitch(game, i - 1, i);
            Assert.False(RoundResult());
        }
    }

    public class Lax2Tests : MiniGameTest
    {
        bool? TapWhenTheHandIsOverFood(bool rotten, Lax2SceneController game = null)
        {
            // A caller may pass a running round to continue it; otherwise a new scene is loaded.
            game = game ?? Play<Lax2SceneController>("Lax2Scene");
            // Food components from the first slot group, in slot order; at least one must be
            // rotten.
            Lax2FoodItem[] food = game.FoodSlots[0].Slots.Select(s => s.GetComponent<Lax2FoodItem>()).ToArray();
            Assert.Contains(food, f => f.Rotten);
            // Waits up to 5 s for the hand to pass within 0.4 units horizontally of a food whose
            // Rotten flag matches; the assertion fails the test if the hand never gets there.
            Assert.True(Engine.RunUntil(() => food.Any(f => f.Rotten == rotten && Mathf.Abs(game.Hand.position.x - f.transform.position.x) < 0.4f), 5f));
            // The tap goes to the controller right after the wait, while the hand is still over
            // the chosen food.
            Engine.PointerDown(game.gameObject, Vector2.zero);
            return RoundResult();
        }

        [Fact]
        public void TakingGoodFoodWins()
        {
            Assert.True(TapWhenTheHandIsOverFood(false));
        }

        [Fact]
        public void TakingRottenFoodLoses()
        {
            Assert.False(TapWhenTheHandIsOverFood(true));
        }

        [Fact]
        public void EachRoundHasAsManyRottenFoodsAsItsDifficultyAsks()
        {
            // The rotten foods are drawn at random, so ten rounds at difficulty 5 (four rotten) are played.
            Lax2SceneController game = Play<Lax2SceneController>("Lax2Scene", 5);
            for (int round = 0; round < 10; round++)
            {
                // Each later pass moves to the next round of the same game and replaces game with
                // it.
                if (round > 0) game = NextRound(game);
                Assert.Equal(4, game.FoodSlots[5].Slots.Count(s => s.GetComponent<Lax2FoodItem>().Rotten));
                Assert.True(TapWhenTheHandIsOverFood(false, game));
            }
        }
    }

    public class MooseTests : MiniGameTest
    {
        [Fact]
        public void ATouchOnTheHoleCoversItAndWins()
        {
            Play<MooseSceneController>("MooseScene");
            MooseHoleBehaviour hole = null;
            // The hole appears after play begins; the lambda keeps the first one found so it can
            // be touched as soon as it exists, within 2 s.
            Assert.True(Engine.RunUntil(() => (hole = Object.FindObjectOfType<MooseHoleBehaviour>()) != null, 2f));
            Engine.MouseDown(Engine.ScreenOf(hole.transform.position));
            Assert.True(RoundResult());
        }

        [Fact]
        public void EveryHoleMustBeHeldCoveredAtOnce()
        {
            MooseSceneController game = Play<MooseSceneController>("MooseScene", 1);
            MooseHoleBehaviour[] holes = null;
            // At difficulty 1 the test waits until exactly three holes exist, then lets one more
            // frame pass before pressing.
            Assert.True(Engine.RunUntil(() => (holes = Object.FindObjectsOfType<MooseHoleBehaviour>()).Length == 3, 3f));
            Engine.Frame();
            foreach (MooseHoleBehaviour hole in holes) Engine.PointerDown(hole.gameObject, Engine.ScreenOf(hole.transform.position));
            // Lifting one of the three; 10 frames later the game must not have ended, so an
            // uncovered hole is neither a win nor a loss yet.
            Engine.PointerUp(holes[0].gameObject, Engine.ScreenOf(holes[0].transform.position));
            Engine.Frames(10);
            Assert.False(game.GameOver);
            // Covering that hole again while the other two are still held is what the test expects
            // to win.
            Engine.PointerDown(holes[0].gameObject, Engine.ScreenOf(holes[0].transform.position));
            Assert.True(RoundResult());
        }
    }

    public class Ninny2Tests : MiniGameTest
    {
        bool? PressAButton(bool correct)
        {
            Ninny2Controller game = Play<Ninny2Controller>("Ninny2Scene");
            // The buttons are used only once the gameplay container is active, plus one frame.
            Assert.True(Engine.RunUntil(() => game.GameplayContainer.activeInHierarchy, 5f));
            Engine.Frame();
            // First button whose index the controller judges correct or not, matching the
            // argument.
            Ninny2Button button = Object.FindObjectsOfType<Ninny2Button>().First(b => game.IsCorrectButton(b.Index) == correct);
            Engine.Click(button.gameObject);
            return RoundResult();
        }

        [Fact]
        public void PressingTheButtonOnTheClipboardWins()
        {
            Assert.True(PressAButton(true));
        }

        [Fact]
        public void PressingAnotherButtonLoses()
        {
            Assert.False(PressAButton(false));
        }

        [Fact]
        public void PressingTheNextButtonWhileThePreviousGoesDownStillCounts()
        {
            Ninny2Controller game = Play<Ninny2Controller>("Ninny2Scene", 1);
            Assert.True(Engine.RunUntil(() => game.GameplayContainer.activeInHierarchy, 5f));
            Engine.Frame();
            Ninny2Button[] buttons = Object.FindObjectsOfType<Ninny2Button>();
            // The clipboard's first two symbols, pressed one frame apart.
            for (int slot = 0; slot < 2; slot++)
            {
                // The button whose symbol sprite equals the clipboard slot's sprite; Single also
                // requires that exactly one button matches.
                Engine.Click(buttons.Single(b => game.ClipSymbols[b.Index] == game.ClipSlots[slot].sprite).gameObject);
                // Only one frame between the two clicks, so the second comes while the first
                // button is still going down.
                Engine.Frame();
            }
            Assert.True(RoundResult());
        }
    }

    public class Numskull2Tests : MiniGameTest
    {
        [Fact]
        public void PoppingEveryAsteroidUntilTheTimeRunsOutWins()
        {
            Play<Numskull2Controller>("Numskull2Scene");
            int popped = 0;
            Assert.True(Engine.RunUntil(() =>
            {
                // Every frame, each asteroid whose collider is enabled gets a press; the loop
                // stops when the score screen shows, within 8 s.
                foreach (Numskull2Asteroid a in Object.FindObjectsOfType<Numskull2Asteroid>().Where(a => a.GetComponent<Collider2D>().enabled))
                {
                    Engine.PointerDown(a.gameObject, Engine.ScreenOf(a.transform.position));
                    popped++;
                }
                return ScoreScreenController.Instance.IsVisible;
            }, 8f));
            // popped counts presses sent, not distinct asteroids, so an asteroid still enabled on
            // a later frame is counted again; the test wants at least four.
            Assert.InRange(popped, 4, 100);
            // The round is over by now, so a zero duration only reads the result.
            Assert.True(RoundResult(0f));
        }

        [Fact]
        public void AnAsteroidLeftToDriftIntoNumskullLoses()
        {
            Play<Numskull2Controller>("Numskull2Scene");
            Assert.False(RoundResult());
        }
    }

    public class Numpty2Tests : MiniGameTest
    {
        /// <summary>
        /// The player presses on the trampoline and, each frame, drags it under Numpty, or holds it
        /// at x = away.
        /// </summary>
        bool? Catch(int difficulty, float? away = null)
        {
            Numpty2SceneController game = Play<Numpty2SceneController>("Numpty2Scene", difficulty);
            Transform numpty = Object.FindObjectOfType<Numpty2Behavior>().transform;
            // Presses on the trampoline's screen position and keeps the mouse down; each later
            // frame only moves it.
            Engine.MouseDown(Engine.ScreenOf(game.Trampoline.position));
            Engine.Frame();
            // With away null the pointer follows Numpty's x; with a value it stays at that x. The
            // 30 s is an upper limit for the run.
            return RoundResult(30f, () => Engine.MouseMove(Engine.ScreenOf(new Vector3(away ?? numpty.position.x, 0f))));
        }

        [Fact]
        public void KeepingTheTrampolineUnderNumptyWins()
        {
            Assert.True(Catch(5));
        }

        [Fact]
        public void NumptyHittingTheGroundLoses()
        {
            // Difficulty 0 with the pointer held at x = 5.
            Assert.False(Catch(0, 5f));
        }
    }

    public class PillTests : MiniGameTest
    {
        bool? TakeABottle(bool inDate)
        {
            PillSceneController game = Play<PillSceneController>("PillScene");
            // The calendar text is read as an integer year; int.Parse throws if it is not one.
            int year = int.Parse(game.CalendarText.text);
            // A bottle is in date when its number is greater than the year; First picks the first
            // bottle on the wanted side and throws if there is none.
            PillBottle bottle = Object.FindObjectsOfType<PillBottle>().First(b => int.Parse(b.Text.text) > year == inDate);
            Engine.MouseDown(Engine.ScreenOf(bottle.transform.position));
            Engine.Frame();
            Engine.MouseUp();
            return RoundResult();
        }

        [Fact]
        public void TakingTheBottleInDateWins()
        {
            Assert.True(TakeABottle(true));
        }

        [Fact]
        public void TakingAnExpiredBottleLoses()
        {
            Assert.False(TakeABottle(false));
        }
    }

    public class Pillock2Tests : MiniGameTest
    {
        static void DragCup(Pillock2Cup cup, float x)
        {
            // Drags along y = 0 from the cup's current x to the given x in 30 steps.
            Engine.Drag(cup.gameObject, Engine.ScreenOf(new Vector3(cup.transform.position.x, 0f)), Engine.ScreenOf(new Vector3(x, 0f)), 30);
        }

        /// <summary>Holds the cup under the pour until it is filled to the share given, or until the round ends.</summary>
        Pillock2SceneController Fill(float share)
        {
            Pillock2SceneController game = Play<Pillock2SceneController>("Pillock2Scene", 5);
            Pillock2Cup cup = Object.FindObjectOfType<Pillock2Cup>();
            // The cup is moved only once the bottle plays its Pour_Loop animation.
            Assert.True(Engine.RunUntil(() => game.BottleAnim.AnimationName == "Pour_Loop", 3f));
            // x = 0 puts the cup under the pour.
            DragCup(cup, 0f);
            // Waits for the target fill or the end of the game, up to 5 s; a share of 1 is
            // expected to end the game first.
            Engine.RunUntil(() => game.FillPercentage >= share || game.GameOver, 5f);
            // Moves the cup out to x = 3 unless the game already ended.
            if (!game.GameOver) DragCup(cup, 3f);
            return game;
        }

        [Fact]
        public void FillingTheCupToTheLineWinsWhenTheTimeRunsOut()
        {
            Pillock2SceneController game = Fill(0.7f);
            Assert.False(game.GameOver);
            Assert.True(RoundResult());
        }

        [Fact]
        public void OverfillingTheCupLosesAtOnce()
        {
            Pillock2SceneController game = Fill(1f);
            // The test expects the game to have ended with the fill between 0.84 and 0.9, well
            // below a full cup.
            Assert.InRange(game.FillPercentage, 0.84f, 0.9f);
            Assert.False(RoundResult(2f));
        }
    }

    public class PiranhaTests : MiniGameTest
    {
        [Fact]
        public void FlickingEachPiranhaAsItRearsUpWins()
        {
            Play<PiranhaSceneController>("PiranhaScene");
            List<PiranhaBehaviour> flicked = new List<PiranhaBehaviour>();
            Assert.True(Engine.RunUntil(() =>
            {
                // A fish is taken once its animation is piranha_lunging; the list keeps any fish
                // from being pressed twice.
                PiranhaBehaviour fish = Object.FindObjectsOfType<PiranhaBehaviour>().FirstOrDefault(f => f.Animation.AnimationName == "piranha_lunging" && !flicked.Contains(f));
                // No new lunging fish this frame, so the mouse is released and the next press is a
                // fresh touch.
                if (fish == null) Engine.MouseUp();
                else
                {
                    Engine.MouseDown(Engine.ScreenOf(fish.transform.position));
                    flicked.Add(fish);
                }
                return ScoreScreenController.Instance.IsVisible;
            }, 14f));
            // Exactly three fish lunged and were flicked before the score screen appeared.
            Assert.Equal(3, flicked.Count);
            Assert.True(RoundResult(0f));
        }

        [Fact]
        public void APiranhaLeftAloneBitesAndLoses()
        {
            Play<PiranhaSceneController>("PiranhaScene");
            Assert.False(RoundResult(8f));
        }
    }
}
