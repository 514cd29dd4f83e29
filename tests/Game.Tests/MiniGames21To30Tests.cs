using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HotdogTests : MiniGameTest
    {
        bool? PaintFromLeftTo(float x)
        {
            HotdogSceneController game = Play<HotdogSceneController>("HotdogScene");
            Engine.Drag(game.gameObject, Engine.ScreenOf(new Vector3(-3.5f, 0f)), Engine.ScreenOf(new Vector3(x, 0f)), 240);
            foreach (Transform blob in game.PaintHolder) PhysicsPlay.Enter(blob.GetComponent<Collider2D>());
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
            Transform a = game.Dots[from].transform, b = game.Dots[to].transform;
            Engine.Drag(a.gameObject, Engine.ScreenOf(new Vector3(a.position.x, a.position.y)), Engine.ScreenOf(new Vector3(b.position.x, b.position.y)));
        }

        [Fact]
        public void StitchingEveryDotInTurnWins()
        {
            KidneySceneController game = Play<KidneySceneController>("KidneyScene");
            for (int i = 1; i < game.Dots.Length; i++) Stitch(game, i - 1, i);
            Assert.True(RoundResult());
        }

        [Fact]
        public void StitchesThatSkipADotDoNotCountAndTheTimeRunsOut()
        {
            KidneySceneController game = Play<KidneySceneController>("KidneyScene");
            Stitch(game, 0, 2);
            for (int i = 3; i < game.Dots.Length; i++) Stitch(game, i - 1, i);
            Assert.False(RoundResult());
        }
    }

    public class Lax2Tests : MiniGameTest
    {
        bool? TapWhenTheHandIsOverFood(bool rotten)
        {
            Lax2SceneController game = Play<Lax2SceneController>("Lax2Scene");
            Lax2FoodItem[] food = game.FoodSlots[0].Slots.Select(s => s.GetComponent<Lax2FoodItem>()).ToArray();
            Assert.Contains(food, f => f.Rotten);
            Assert.True(Engine.RunUntil(() => food.Any(f => f.Rotten == rotten && Mathf.Abs(game.Hand.position.x - f.transform.position.x) < 0.4f), 5f));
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
    }

    public class MooseTests : MiniGameTest
    {
        [Fact]
        public void ATouchOnTheHoleCoversItAndWins()
        {
            Play<MooseSceneController>("MooseScene");
            MooseHoleBehaviour hole = null;
            Assert.True(Engine.RunUntil(() => (hole = Object.FindObjectOfType<MooseHoleBehaviour>()) != null, 2f));
            Engine.MouseDown(Engine.ScreenOf(hole.transform.position));
            Assert.True(RoundResult());
        }

        [Fact]
        public void EveryHoleMustBeHeldCoveredAtOnce()
        {
            MooseSceneController game = Play<MooseSceneController>("MooseScene", 1);
            MooseHoleBehaviour[] holes = null;
            Assert.True(Engine.RunUntil(() => (holes = Object.FindObjectsOfType<MooseHoleBehaviour>()).Length == 3, 3f));
            Engine.Frame();
            foreach (MooseHoleBehaviour hole in holes) Engine.PointerDown(hole.gameObject, Engine.ScreenOf(hole.transform.position));
            Engine.PointerUp(holes[0].gameObject, Engine.ScreenOf(holes[0].transform.position));
            Engine.Frames(10);
            Assert.False(game.GameOver);
            Engine.PointerDown(holes[0].gameObject, Engine.ScreenOf(holes[0].transform.position));
            Assert.True(RoundResult());
        }
    }

    public class Ninny2Tests : MiniGameTest
    {
        bool? PressAButton(bool correct)
        {
            Ninny2Controller game = Play<Ninny2Controller>("Ninny2Scene");
            Assert.True(Engine.RunUntil(() => game.GameplayContainer.activeInHierarchy, 5f));
            Engine.Frame();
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
                foreach (Numskull2Asteroid a in Object.FindObjectsOfType<Numskull2Asteroid>().Where(a => a.GetComponent<Collider2D>().enabled))
                {
                    Engine.PointerDown(a.gameObject, Engine.ScreenOf(a.transform.position));
                    popped++;
                }
                return ScoreScreenController.Instance.IsVisible;
            }, 8f));
            Assert.InRange(popped, 4, 100);
            Assert.True(RoundResult(0f));
        }

        [Fact]
        public void AnAsteroidThatReachesNumskullLoses()
        {
            Numskull2Controller game = Play<Numskull2Controller>("Numskull2Scene");
            Numskull2Asteroid asteroid = Object.FindObjectOfType<Numskull2Asteroid>();
            asteroid.transform.position = game.Numskull.position + Vector3.right * 0.5f;
            PhysicsPlay.Enter(asteroid.GetComponent<Collider2D>());
            Assert.False(RoundResult());
        }
    }

    public class Numpty2Tests : MiniGameTest
    {
        /// <summary>
        /// Moves Numpty along its thrown arc, as gravity would (the stand-in has no dynamics), until
        /// it comes down on something, while the player's finger drags the trampoline under it or
        /// away from it; then the trigger message of that meeting.
        /// </summary>
        static void Flight(Numpty2SceneController game, bool follow)
        {
            Numpty2Behavior numpty = Object.FindObjectOfType<Numpty2Behavior>();
            Rigidbody2D body = numpty.GetComponent<Rigidbody2D>();
            Collider2D col = numpty.GetComponent<Collider2D>();
            Assert.True(Engine.RunUntil(() => body.velocity.y > 0f, 3f));
            Vector2 press = Engine.ScreenOf(game.Trampoline.position);
            float start = game.Trampoline.position.x;
            Engine.MouseDown(press);
            Assert.True(Engine.RunUntil(() =>
            {
                body.velocity += Physics2D.gravity * Time.deltaTime;
                numpty.transform.position += (Vector3)(body.velocity * Time.deltaTime);
                float x = follow ? numpty.transform.position.x : (body.velocity.x > 0f ? -4f : 4f);
                Engine.MouseMove(press + new Vector2(Engine.ScreenOf(new Vector3(x, 0f)).x - Engine.ScreenOf(new Vector3(start, 0f)).x, 0f));
                return body.velocity.y < 0f && Object.FindObjectsOfType<Collider2D>().Any(c => c != col && c.IsTouching(col));
            }, 5f));
            Engine.MouseUp();
            PhysicsPlay.Enter(col);
        }

        [Fact]
        public void KeepingTheTrampolineUnderNumptyWins()
        {
            Numpty2SceneController game = Play<Numpty2SceneController>("Numpty2Scene");
            Flight(game, true);
            Flight(game, true);
            Assert.True(RoundResult());
        }

        [Fact]
        public void NumptyHittingTheGroundLoses()
        {
            Numpty2SceneController game = Play<Numpty2SceneController>("Numpty2Scene");
            Flight(game, true);
            Flight(game, false);
            Assert.False(RoundResult());
        }
    }

    public class PillTests : MiniGameTest
    {
        bool? TakeABottle(bool inDate)
        {
            PillSceneController game = Play<PillSceneController>("PillScene");
            int year = int.Parse(game.CalendarText.text);
            PillBottle bottle = Object.FindObjectsOfType<PillBottle>().First(b => int.Parse(b.Text.text) > year == inDate);
            Engine.Send(bottle.gameObject, "OnMouseDown");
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
            Engine.Drag(cup.gameObject, Engine.ScreenOf(new Vector3(cup.transform.position.x, 0f)), Engine.ScreenOf(new Vector3(x, 0f)), 30);
        }

        /// <summary>Holds the cup under the pour until it is filled to the share given, or until the round ends.</summary>
        Pillock2SceneController Fill(float share)
        {
            Pillock2SceneController game = Play<Pillock2SceneController>("Pillock2Scene", 5);
            Pillock2Cup cup = Object.FindObjectOfType<Pillock2Cup>();
            Assert.True(Engine.RunUntil(() => game.BottleAnim.AnimationName == "Pour_Loop", 3f));
            DragCup(cup, 0f);
            Engine.RunUntil(() => game.FillPercentage >= share || game.GameOver, 5f);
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
                PiranhaBehaviour fish = Object.FindObjectsOfType<PiranhaBehaviour>().FirstOrDefault(f => f.Animation.AnimationName == "piranha_lunging" && !flicked.Contains(f));
                if (fish == null) Engine.MouseUp();
                else
                {
                    Engine.MouseDown(Engine.ScreenOf(fish.transform.position));
                    flicked.Add(fish);
                }
                return ScoreScreenController.Instance.IsVisible;
            }, 14f));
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
