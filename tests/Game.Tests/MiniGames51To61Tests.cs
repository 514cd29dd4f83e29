/*
 * Plays the seasonal mini-games one round at a time through MiniGameTest. Two classes derive from
 * RunWorld instead; they chain games into a run and count lives. The steering tests run a closed
 * loop inside Engine.RunUntil: each frame they read an angle or offset from the scene, turn it
 * into a tilt, and stop once GameOver is set. Angles taken from eulerAngles are mapped from 0–360
 * to -180–180 before use. The drag helpers pair MouseDown/MouseMove/MouseUp with
 * PointerDown/PointerUp on the dragged object, so both input paths see the same gesture.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SantaHoliday2017Tests : MiniGameTest
	{
		[Fact]
		public void ATapWhileSantaShinesWins()
		{
			SantaHoliday2017Controller game = Play<SantaHoliday2017Controller>("SantaHoliday2017Scene");
			// The shine is detected as the material's _TextureFade rising above zero; the single
			// tap comes only after that.
			Assert.True(Engine.RunUntil(() => game.SantaMat.GetFloatInternal("_TextureFade") > 0f, 5f));
			Engine.PointerDown(game.gameObject, new Vector2(480, 320));
			Assert.True(RoundResult());
		}

		[Fact]
		public void ATapBeforeTheShineLoses()
		{
			SantaHoliday2017Controller game = Play<SantaHoliday2017Controller>("SantaHoliday2017Scene");
			Engine.PointerDown(game.gameObject, new Vector2(480, 320));
			// A tap at the very start, before any shine, must lose.
			Assert.False(RoundResult());
		}
	}

	public class BoneheadValentineTests : MiniGameTest
	{
		[Fact]
		public void HoldingTheBrakePastTheStopSignStopsTheCarAndWins()
		{
			BoneheadValentineController game = Play<BoneheadValentineController>("BoneheadValentinesScene", 5);
			Rigidbody2D car = game.Player.GetComponent<Rigidbody2D>();
			// The brake is pressed only once the car's x has passed the stop sign's x.
			Assert.True(Engine.RunUntil(() => car.transform.position.x > game.StopSign.position.x, 10f));
			Engine.MouseDown(new Vector2(480, 320));
			Assert.True(Engine.RunUntil(() => game.GameOver, 10f));
			// The stopped car must be short of x = 29.5.
			Assert.True(car.transform.position.x < 30f - 0.5f);
			Assert.True(RoundResult());
		}

		[Fact]
		public void ABrakeBeforeTheSignDoesNotHoldAndTheCarGoesOverTheEdge()
		{
			BoneheadValentineController game = Play<BoneheadValentineController>("BoneheadValentinesScene");
			Rigidbody2D car = game.Player.GetComponent<Rigidbody2D>();
			// The brake goes on as soon as the car moves right, before the sign. The round must
			// still end, and it must be lost.
			Assert.True(Engine.RunUntil(() => car.velocity.x > 0f, 10f));
			Engine.MouseDown(new Vector2(480, 320));
			Assert.True(Engine.RunUntil(() => game.GameOver, 10f));
			Assert.False(RoundResult());
		}
	}

	public class CalamityValentinesTests : MiniGameTest
	{
		[Fact]
		public void PaintingEverySegmentOfTheHeartWins()
		{
			CalamityValentinesController game = Play<CalamityValentinesController>("CalamityValentinesScene", 5);
			foreach (HeartLineSegment line in game.LineSegments)
			{
				// A blob comes each half second of dragging, where the finger is then.
				Vector3 at = line.transform.position;
				Engine.Drag(game.gameObject, Engine.ScreenOf(at - Vector3.right * 0.5f), Engine.ScreenOf(at + Vector3.right * 0.5f), 40);
			}
			// After every segment is painted, the paint holder must have exactly four children.
			Assert.Equal(4, game.PaintHolder.childCount);
			Assert.True(RoundResult());
		}
	}

	public class MishapValentinesTests : MiniGameTest
	{
		static MishapValentinesHolder HolderOf(MishapValentinesController game, MishapValentinesChocolate chocolate, bool match)
		{
			// Returns the first holder whose category test equals match: true picks the
			// chocolate's own holder, and false picks any other. First throws if no holder
			// qualifies.
			return game.Holders.Select(h => h.GetComponent<MishapValentinesHolder>()).First(h => (h.Category == chocolate.Category) == match);
		}

		bool Carry(MishapValentinesChocolate chocolate, MishapValentinesHolder holder)
		{
			Vector2 from = Engine.ScreenOf(chocolate.transform.position), to = Engine.ScreenOf(holder.transform.position);
			Engine.MouseDown(from);
			Engine.PointerDown(chocolate.gameObject, from);
			Engine.MouseMove(to);
			// Waits up to 2 s for the chocolate to be destroyed or to come within 0.2 of the
			// holder. Unity's == null comparison also covers a destroyed chocolate.
			bool there = Engine.RunUntil(() => chocolate == null || Vector2.Distance(chocolate.transform.position, holder.transform.position) < 0.2f, 2f);
			Engine.MouseUp();
			// PointerUp is skipped once the chocolate is gone, since it has no object left to
			// receive it.
			if (chocolate != null) Engine.PointerUp(chocolate.gameObject, to);
			return there;
		}

		[Fact]
		public void DraggingEachChocolateIntoItsHolderWins()
		{
			MishapValentinesController game = Play<MishapValentinesController>("MishapValentinesScene", 5);
			Engine.Frame(); // the first frame the player sees: the chocolates' Start finds their controller
			MishapValentinesChocolate[] chocolates = UnityEngine.Object.FindObjectsOfType<MishapValentinesChocolate>();
			Assert.Equal(6, chocolates.Length);
			foreach (MishapValentinesChocolate chocolate in chocolates)
			{
				MishapValentinesHolder holder = HolderOf(game, chocolate, true);
				Assert.True(Carry(chocolate, holder));
				// Each correct drop must leave its holder active.
				Assert.True(holder.IsActive);
			}
			Assert.True(RoundResult());
		}

		[Fact]
		public void AChocolateDroppedOnTheWrongHolderGoesBackAndTheTimeRunsOut()
		{
			MishapValentinesController game = Play<MishapValentinesController>("MishapValentinesScene");
			Engine.Frame(); // the first frame the player sees: the chocolates' Start finds their controller
			MishapValentinesChocolate chocolate = UnityEngine.Object.FindObjectOfType<MishapValentinesChocolate>();
			Vector3 start = chocolate.transform.position;
			Assert.True(Carry(chocolate, HolderOf(game, chocolate, false)));
			// A wrong drop must return the chocolate exactly to its start within 2 s and leave the
			// score at 0.
			Assert.True(Engine.RunUntil(() => chocolate.transform.position == start, 2f));
			Assert.Equal(0, game.Score);
			Assert.False(RoundResult());
		}
	}

	public class StumbleAustralianSummerTests : MiniGameTest
	{
		/// <summary>The lean the player sees, from -30 to 30 degrees.</summary>
		internal static float Lean(StumbleAustralianSummerController game)
		{
			// Maps 0–360 to -180–180, so 350° reads as -10.
			float z = game.transform.Find("Stumble").eulerAngles.z;
			return z > 180f ? z - 360f : z;
		}

		[Fact]
		public void TiltingAgainstTheLeanKeepsHimUpUntilTheTimeRunsOut()
		{
			// The tilt is set level before Play, so the round starts untilted.
			Engine.Tilt(new Vector3(0, 0, -1));
			StumbleAustralianSummerController game = Play<StumbleAustralianSummerController>("StumbleAustralianSummer2018", 5);
			float last = Lean(game);
			Assert.True(Engine.RunUntil(() =>
			{
				// turning is the lean's rate in degrees per second, taken from the last frame's
				// value.
				float lean = Lean(game), turning = (lean - last) / Time.deltaTime;
				last = lean;
				// The tilt's x is 0.0005 × lean + 0.002 × turning. A 10° lean turning at 5°/s
				// gives 0.015.
				Engine.Tilt(new Vector3(0.0005f * lean + 0.002f * turning, 0, -1));
				return game.GameOver;
			}, 8f));
			// The round must end with the lean still inside ±30°.
			Assert.True(Math.Abs(Lean(game)) < 30f);
			Assert.True(RoundResult());
		}
	}

	/// <summary>A normal run of Stumble's games: each lost round costs one life and the next game loads.</summary>
	public class StumbleAustralianSummerRunTests : RunWorld
	{
		public StumbleAustralianSummerRunTests() : base("StumbleAustralianSummer2018") { }

		/// <summary>Tilts with the lean until he falls in, then holds the phone level again.</summary>
		static void TipIntoTheWater(MiniGame game)
		{
			StumbleAustralianSummerController stumble = (StumbleAustralianSummerController)game;
			// Waits up to 1 s for any lean, so that its sign is known.
			Assert.True(Engine.RunUntil(() => StumbleAustralianSummerTests.Lean(stumble) != 0f, 1f));
			// A lean of +3 gives a tilt x of -0.5, and a negative lean gives +0.5.
			Engine.Tilt(new Vector3(-Math.Sign(StumbleAustralianSummerTests.Lean(stumble)) * 0.5f, 0, -1));
			Assert.True(Engine.RunUntil(() => game.GameOver, 3f));
			// The tilt is set level again, so the next game in the run starts untilted.
			Engine.Tilt(new Vector3(0, 0, -1));
		}

		[Fact]
		public void EachFallIntoTheWaterCostsOneLifeAndTheNextGameLoads()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			MiniGame game = StartRun();
			// After the first fall LivesLeft must be 2, and after the second it must be 1.
			for (int lives = 2; lives > 0; lives--)
			{
				TipIntoTheWater(game);
				game = Next(game);
				Assert.False(Run.DidWin);
				Assert.Equal(lives, Run.LivesLeft);
			}
			// The last fall ends the run: its scene stays under the score screen and takes no more lives.
			TipIntoTheWater(game);
			// The third fall must bring up the score screen. The extra 3 s then show that no
			// further life is taken.
			Assert.True(Engine.RunUntil(() => ScoreScreenController.Instance.IsVisible, 5f));
			Engine.Seconds(3f);
			Assert.Equal(0, Run.LivesLeft);
		}
	}

	public class DummkopfAustralianSummerTests : MiniGameTest
	{
		/// <summary>The smoke the player sees rises from 2 to 10 as the burger cooks towards burning.</summary>
		static float Smoke(DummkopfAustralianSummerBurger burger)
		{
			// Reads the maximum rate-over-time of the burger's smoke particle emission.
			return burger.transform.Find("smokeParticleSystem").GetComponent<ParticleSystem>().emission.rateOverTime.constantMax;
		}

		[Fact]
		public void FlippingEachBurgerWhenItSmokesHardKeepsThemUntilTheTimeRunsOut()
		{
			DummkopfAustralianSummerController game = Play<DummkopfAustralianSummerController>("DummkopfAustralianSummer2018", 5);
			DummkopfAustralianSummerBurger[] burgers = UnityEngine.Object.FindObjectsOfType<DummkopfAustralianSummerBurger>();
			Assert.Equal(3, burgers.Length);
			int flips = 0;
			Assert.True(Engine.RunUntil(() =>
			{
				// Every burger smoking above 7 is pressed that frame, and each press is counted.
				foreach (DummkopfAustralianSummerBurger burger in burgers.Where(b => Smoke(b) > 7f))
				{
					Engine.PointerDown(burger.gameObject, Engine.ScreenOf(burger.transform.position));
					flips++;
				}
				return game.GameOver;
			}, 8f));
			// Each of the three burgers needs at least one flip, so fewer than three presses fail
			// the test.
			Assert.True(flips >= 3);
			Assert.True(RoundResult());
		}
	}

	/// <summary>A normal run of Dummkopf's games: each round lost costs one life, the first and those after it, and the next game loads.</summary>
	public class DummkopfAustralianSummerRunTests : RunWorld
	{
		public DummkopfAustralianSummerRunTests() : base("DummkopfAustralianSummer2018") { }

		[Fact]
		public void AnUnflippedBurgerBurnsAndCostsOneLife()
		{
			MiniGame game = StartRun();
			for (int lives = 2; lives > 0; lives--)
			{
				// With no input, each game must end on its own within 5 s.
				Assert.True(Engine.RunUntil(() => game.GameOver, 5f));
				game = Next(game);
				Assert.False(Run.DidWin);
				Assert.Equal(lives, Run.LivesLeft);
			}
		}
	}

	public class DoomedAustralianSummer2018Tests : MiniGameTest
	{
		DoomedAustralianSummer2018Ball NextBall()
		{
			DoomedAustralianSummer2018Ball ball = null;
			// The assignment inside the predicate keeps the ball found, polling for up to 3 s.
			Assert.True(Engine.RunUntil(() => (ball = UnityEngine.Object.FindObjectOfType<DoomedAustralianSummer2018Ball>()) != null, 3f));
			return ball;
		}

		[Fact]
		public void RunningUnderEachBallKeepsThemAllUp()
		{
			DoomedAustralianSummer2018Controller game = Play<DoomedAustralianSummer2018Controller>("DoomedAustralianSummer2018", 5);
			for (int i = 0; i < 3; i++)
			{
				DoomedAustralianSummer2018Ball ball = NextBall();
				// The press goes at the ball's x, at a world height of -1.8.
				Vector2 under = Engine.ScreenOf(new Vector3(ball.transform.position.x, -1.8f, 0));
				Engine.PointerDown(game.gameObject, under);
				// Headed, the ball flies off past the far side.
				Assert.True(Engine.RunUntil(() => ball == null || game.GameOver, 4f));
				// The pointer is released before the next ball is fetched.
				Engine.PointerUp(game.gameObject, under);
			}
			Assert.True(RoundResult());
		}

		[Fact]
		public void ABallThatLandsLoses()
		{
			DoomedAustralianSummer2018Controller game = Play<DoomedAustralianSummer2018Controller>("DoomedAustralianSummer2018", 5);
			DoomedAustralianSummer2018Ball ball = NextBall();
			// The press goes at x = -5 or 5, on the opposite side from the ball.
			Engine.PointerDown(game.gameObject, Engine.ScreenOf(new Vector3(ball.transform.position.x > 0 ? -5 : 5, -1.8f, 0)));
			Assert.True(Engine.RunUntil(() => game.GameOver, 4f));
			Assert.False(RoundResult());
		}
	}

	public class BotchEasterTests : MiniGameTest
	{
		/// <summary>The obscurities slide in; the title animation's event at its end is the last ready call.</summary>
		static BotchEasterObscurityScript[] Ready(BotchEasterController game)
		{
			// CanPlay must start false and turn true within 3 s.
			Assert.False(game.CanPlay);
			Assert.True(Engine.RunUntil(() => game.CanPlay, 3f));
			return UnityEngine.Object.FindObjectsOfType<BotchEasterObscurityScript>();
		}

		[Fact]
		public void DraggingEverythingOffTheBunnyWins()
		{
			BotchEasterController game = Play<BotchEasterController>("BotchEasterScene", 5);
			BotchEasterObscurityScript[] obscurities = Ready(game);
			Assert.Equal(3, obscurities.Length);
			// Every obscurity must start out touching the bunny.
			Assert.All(obscurities, o => Assert.True(game.Bunny.TouchingObscurity(o.GetComponent<Collider2D>())));
			foreach (BotchEasterObscurityScript obscurity in obscurities)
			{
				Vector3 at = obscurity.transform.position;
				// Each obscurity is dragged 3 units further along its line away from the bunny's
				// centre.
				Engine.Drag(obscurity.gameObject, Engine.ScreenOf(at), Engine.ScreenOf(at + (at - game.Bunny.transform.position).normalized * 3f));
			}
			Assert.True(RoundResult());
		}

		[Fact]
		public void TheBunnyStillCoveredWhenTheTimeRunsOutLoses()
		{
			BotchEasterController game = Play<BotchEasterController>("BotchEasterScene");
			BotchEasterObscurityScript obscurity = Ready(game)[0];
			Engine.Drag(obscurity.gameObject, Engine.ScreenOf(obscurity.transform.position), Engine.ScreenOf(new Vector3(4, 3, 0)));
			Assert.False(RoundResult());
		}

		[Fact]
		public void UncoveringTheBunnyJustBeforeTheTimeRunsOutWinsOnce()
		{
			BotchEasterController game = Play<BotchEasterController>("BotchEasterScene", 5);
			BotchEasterObscurityScript[] obscurities = Ready(game);
			// Waits until less than 0.4 s of TimeLimit remains, then uncovers the bunny with drags
			// that pass 1 as their last argument.
			Assert.True(Engine.RunUntil(() => TimerBarController.Instance.CurrentTime > game.TimeLimit - 0.4f, 7f));
			foreach (BotchEasterObscurityScript obscurity in obscurities)
			{
				Vector3 at = obscurity.transform.position;
				Engine.Drag(obscurity.gameObject, Engine.ScreenOf(at), Engine.ScreenOf(at + (at - game.Bunny.transform.position).normalized * 3f), 1);
			}
			Assert.True(RoundResult());
			// After the win is read, the round is advanced with NextRound.
			NextRound(game);
		}
	}

	public class LaxEasterTests : MiniGameTest
	{
		void Carry(LaxEasterEggScript egg, LaxEasterBasketScript basket)
		{
			Vector2 from = Engine.ScreenOf(egg.transform.position), to = Engine.ScreenOf(basket.transform.position);
			Engine.MouseDown(from);
			Engine.PointerDown(egg.gameObject, from);
			Engine.MouseMove(to);
			// The drag must make the egg stop being alive within 1 s.
			Assert.True(Engine.RunUntil(() => !egg.IsAlive, 1f));
			Engine.MouseUp();
			Engine.PointerUp(egg.gameObject, to);
		}

		[Fact]
		public void DraggingEveryGoodEggIntoTheBasketWins()
		{
			LaxEasterController game = Play<LaxEasterController>("LaxEasterScene", 5);
			LaxEasterEggScript[] eggs = UnityEngine.Object.FindObjectsOfType<LaxEasterEggScript>();
			// Nine eggs are expected, and five of them must be good, as the count after the loop
			// checks.
			Assert.Equal(9, eggs.Length);
			foreach (LaxEasterEggScript egg in eggs.Where(e => e.Type == LaxEasterEggScript.EggType.Good)) Carry(egg, game.Basket);
			Assert.Equal(5, game.Basket.EggsCollected);
			Assert.True(RoundResult());
		}

		[Fact]
		public void ABadEggInTheBasketLoses()
		{
			LaxEasterController game = Play<LaxEasterController>("LaxEasterScene");
			Carry(UnityEngine.Object.FindObjectsOfType<LaxEasterEggScript>().First(e => e.Type == LaxEasterEggScript.EggType.Bad), game.Basket);
			// A bad egg must set BadEgged and end the round within 1 s.
			Assert.True(game.Basket.BadEgged);
			Assert.True(Engine.RunUntil(() => game.GameOver, 1f));
			Assert.False(RoundResult());
		}
	}

	public class NumptyEaster2018Tests : MiniGameTest
	{
		[Fact]
		public void TiltingToKeepTheSpoonUnderTheEggLastsTheRace()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			NumptyEaster2018Controller game = Play<NumptyEaster2018Controller>("NumptyEaster2018Scene", 5);
			Rigidbody2D spoon = game.Spoon.GetComponent<Rigidbody2D>();
			Assert.True(Engine.RunUntil(() =>
			{
				if (game.GameOver) return true;
				// off is how far the egg's x is ahead of the spoon's x.
				float off = game.Egg.transform.position.x - spoon.transform.position.x;
				// The tilt's x is 0.09 × (off − spoon velocity x). An offset of 0.5 with the spoon
				// at rest gives 0.045.
				Engine.Tilt(new Vector3(0.09f * off - 0.09f * spoon.velocity.x, 0, -1));
				return false;
			}, 8f));
			// The egg must still be above y = -1 when the round ends.
			Assert.True(game.Egg.transform.position.y > -1f);
			Assert.True(RoundResult());
		}

		[Fact]
		public void TiltingTheSpoonFromUnderTheEggDropsItAndLoses()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			NumptyEaster2018Controller game = Play<NumptyEaster2018Controller>("NumptyEaster2018Scene");
			Engine.Tilt(new Vector3(0.5f, 0, -1));
			Assert.True(Engine.RunUntil(() => game.GameOver, 3f));
			Assert.False(RoundResult());
		}
	}

	public class DunceHoliday2017Tests : MiniGameTest
	{
		/// <summary>The ladder's lean the player sees, in degrees.</summary>
		static float Lean(DunceHoliday2017Controller game)
		{
			float z = game.Ladder.transform.eulerAngles.z;
			return z > 180f ? z - 360f : z;
		}

		[Fact]
		public void TiltingBackAgainstTheLeanHoldsTheLadderUntilTheTimeRunsOut()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			DunceHoliday2017Controller game = Play<DunceHoliday2017Controller>("DunceHoliday2017Scene", 5);
			// most keeps the largest absolute lean seen during the round.
			float last = 0f, most = 0f;
			int frame = 0;
			Assert.True(Engine.RunUntil(() =>
			{
				// turning is the lean's change since the last frame, in degrees per second.
				float lean = Lean(game), turning = (lean - last) / Time.deltaTime;
				last = lean;
				most = Math.Max(most, Math.Abs(lean));
				// A nudge one way first, then the lean is steered back.
				Engine.Tilt(new Vector3(frame++ < 60 ? -0.2f : 0.25f * lean + 0.17f * turning, 0, -1));
				return game.GameOver;
			}, 8f));
			// The lean must have gone past 1°, so the opening nudge really did disturb the ladder.
			Assert.True(most > 1f);
			Assert.True(RoundResult());
		}

		[Fact]
		public void TiltingTooFarTipsTheLadderOver()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			DunceHoliday2017Controller game = Play<DunceHoliday2017Controller>("DunceHoliday2017Scene");
			// A steady tilt of 0.3 must tip the ladder over within 3 s.
			Engine.Tilt(new Vector3(0.3f, 0, -1));
			Assert.True(Engine.RunUntil(() => game.GameOver, 3f));
			Assert.False(RoundResult());
		}
	}
}
