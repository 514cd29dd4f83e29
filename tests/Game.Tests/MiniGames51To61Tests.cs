using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
	/// <summary>Playing mini-games 51 to 61: the round's start and result, and the physics engine's part.</summary>
	public abstract class MiniGames51To61Test : MiniGameTest
	{
		/// <summary>
		/// Play, then the frames until the round's pause button shows and one more, the first the
		/// player sees: Play returns as soon as the controller exists, before its Start has run.
		/// </summary>
		protected T Begin<T>(string scene, int difficulty = 0) where T : MiniGame
		{
			T game = Play<T>(scene, difficulty);
			Assert.True(Engine.RunUntil(() => PauseController.Instance.PauseButton.activeSelf, 10f));
			Engine.Frame();
			return game;
		}

		/// <summary>
		/// The round's result as NextGame records it for the scene (true won, false lost, null
		/// none): RoundResult reads DidWin, which the run's own first NextGame(true) has set already.
		/// </summary>
		protected static bool? Result(float maxSeconds = 20f)
		{
			string scene = GameSequenceController.Instance.CurrentGame;
			Func<string> result = () => Analytics.Events.Where(e => (e.Key == "UserWinGame" || e.Key == "UserFailGame")
				&& (string)e.Value["game"] == scene).Select(e => e.Key).FirstOrDefault();
			if (!Engine.RunUntil(() => result() != null, maxSeconds)) return null;
			return result() == "UserWinGame";
		}

		readonly HashSet<(Collider2D, Collider2D)> _Met = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>
		/// As the physics engine does each step, to both objects of each pair of colliders, one of
		/// them a trigger: OnTriggerEnter2D when they come to touch, OnTriggerStay2D while they
		/// touch, OnTriggerExit2D when they part.
		/// </summary>
		protected void Contacts()
		{
			Collider2D[] all = UnityEngine.Object.FindObjectsOfType<Collider2D>();
			foreach ((Collider2D, Collider2D) gone in _Met.Where(p => !p.Item1.IsTouching(p.Item2)).ToList())
			{
				_Met.Remove(gone);
				Touch(gone.Item1, gone.Item2, "OnTriggerExit2D");
			}
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider2D a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || !a.IsTouching(b)) continue;
					bool stay = _Met.Contains((a, b)) || _Met.Contains((b, a));
					_Met.Add((a, b));
					Touch(a, b, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
				}
			}
		}

		static void Touch(Collider2D a, Collider2D b, string message)
		{
			if (a == null || b == null) return;
			Engine.Send(a.gameObject, message, b);
			Engine.Send(b.gameObject, message, a);
		}

		/// <summary>Runs frames, with the contacts of each step, until the condition holds.</summary>
		protected bool Run(Func<bool> until, float maxSeconds = 10f, bool gravity = false, Action step = null)
		{
			return Engine.RunUntil(() =>
			{
				if (until()) return true;
				if (step != null) step();
				Fly(gravity);
				Contacts();
				return false;
			}, maxSeconds);
		}

		/// <summary>Moves each body that is not kinematic by its velocity, falling where gravity is asked, as the physics engine would.</summary>
		static void Fly(bool gravity)
		{
			foreach (Rigidbody2D body in UnityEngine.Object.FindObjectsOfType<Rigidbody2D>().Where(b => !b.isKinematic))
			{
				if (gravity) body.velocity += Physics2D.gravity * Time.deltaTime;
				body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
			}
		}
	}

	public class SantaHoliday2017Tests : MiniGames51To61Test
	{
		[Fact]
		public void ATapWhileSantaShinesWins()
		{
			SantaHoliday2017Controller game = Begin<SantaHoliday2017Controller>("SantaHoliday2017Scene");
			Assert.True(Engine.RunUntil(() => game.SantaMat.GetFloatInternal("_TextureFade") > 0f, 5f));
			Engine.PointerDown(game.gameObject, new Vector2(480, 320));
			Assert.True(Result());
		}

		[Fact]
		public void ATapBeforeTheShineLoses()
		{
			SantaHoliday2017Controller game = Begin<SantaHoliday2017Controller>("SantaHoliday2017Scene");
			Engine.PointerDown(game.gameObject, new Vector2(480, 320));
			Assert.False(Result());
		}
	}

	public class BoneheadValentineTests : MiniGames51To61Test
	{
		[Fact]
		public void HoldingTheBrakePastTheStopSignStopsTheCarAndWins()
		{
			BoneheadValentineController game = Begin<BoneheadValentineController>("BoneheadValentinesScene", 5);
			Rigidbody2D car = game.Player.GetComponent<Rigidbody2D>();
			Assert.True(Run(() => car.transform.position.x > game.StopSign.position.x));
			Engine.MouseDown(new Vector2(480, 320));
			Assert.True(Run(() => game.GameOver));
			Assert.True(car.transform.position.x < 30f - 0.5f);
			Assert.True(Result());
		}

		[Fact]
		public void ABrakeBeforeTheSignDoesNotHoldAndTheCarGoesOverTheEdge()
		{
			BoneheadValentineController game = Begin<BoneheadValentineController>("BoneheadValentinesScene");
			Rigidbody2D car = game.Player.GetComponent<Rigidbody2D>();
			Assert.True(Run(() => car.velocity.x > 0f));
			Engine.MouseDown(new Vector2(480, 320));
			Assert.True(Run(() => game.GameOver));
			Assert.False(Result());
		}
	}

	public class CalamityValentinesTests : MiniGames51To61Test
	{
		[Fact]
		public void PaintingEverySegmentOfTheHeartWins()
		{
			CalamityValentinesController game = Begin<CalamityValentinesController>("CalamityValentinesScene", 5);
			foreach (HeartLineSegment line in game.LineSegments)
			{
				// A blob comes each half second of dragging, where the finger is then.
				Vector3 at = line.transform.position;
				Engine.Drag(game.gameObject, Engine.ScreenOf(at - Vector3.right * 0.5f), Engine.ScreenOf(at + Vector3.right * 0.5f), 40);
				Contacts();
			}
			Assert.Equal(4, game.PaintHolder.childCount);
			Assert.True(Result());
		}
	}

	public class MishapValentinesTests : MiniGames51To61Test
	{
		static MishapValentinesHolder HolderOf(MishapValentinesController game, MishapValentinesChocolate chocolate, bool match)
		{
			return game.Holders.Select(h => h.GetComponent<MishapValentinesHolder>()).First(h => (h.Category == chocolate.Category) == match);
		}

		bool Carry(MishapValentinesChocolate chocolate, MishapValentinesHolder holder)
		{
			Vector2 from = Engine.ScreenOf(chocolate.transform.position), to = Engine.ScreenOf(holder.transform.position);
			Engine.MouseDown(from);
			Engine.PointerDown(chocolate.gameObject, from);
			Engine.MouseMove(to);
			bool there = Run(() => chocolate == null || Vector2.Distance(chocolate.transform.position, holder.transform.position) < 0.2f, 2f);
			Engine.MouseUp();
			if (chocolate != null) Engine.PointerUp(chocolate.gameObject, to);
			return there;
		}

		[Fact]
		public void DraggingEachChocolateIntoItsHolderWins()
		{
			MishapValentinesController game = Begin<MishapValentinesController>("MishapValentinesScene", 5);
			MishapValentinesChocolate[] chocolates = UnityEngine.Object.FindObjectsOfType<MishapValentinesChocolate>();
			Assert.Equal(6, chocolates.Length);
			foreach (MishapValentinesChocolate chocolate in chocolates)
			{
				MishapValentinesHolder holder = HolderOf(game, chocolate, true);
				Assert.True(Carry(chocolate, holder));
				Assert.True(holder.IsActive);
			}
			Assert.True(Result());
		}

		[Fact]
		public void AChocolateDroppedOnTheWrongHolderGoesBackAndTheTimeRunsOut()
		{
			MishapValentinesController game = Begin<MishapValentinesController>("MishapValentinesScene");
			MishapValentinesChocolate chocolate = UnityEngine.Object.FindObjectOfType<MishapValentinesChocolate>();
			Vector3 start = chocolate.transform.position;
			Assert.True(Carry(chocolate, HolderOf(game, chocolate, false)));
			Assert.True(Run(() => chocolate.transform.position == start, 2f));
			Assert.Equal(0, game.Score);
			Assert.False(Result());
		}
	}

	public class StumbleAustralianSummerTests : MiniGames51To61Test
	{
		/// <summary>The lean the player sees, from -30 to 30 degrees.</summary>
		static float Lean(StumbleAustralianSummerController game)
		{
			float z = game.transform.Find("Stumble").eulerAngles.z;
			return z > 180f ? z - 360f : z;
		}

		[Fact]
		public void TiltingAgainstTheLeanKeepsHimUpUntilTheTimeRunsOut()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			StumbleAustralianSummerController game = Begin<StumbleAustralianSummerController>("StumbleAustralianSummer2018", 5);
			float last = Lean(game);
			Assert.True(Engine.RunUntil(() =>
			{
				float lean = Lean(game), turning = (lean - last) / Time.deltaTime;
				last = lean;
				Engine.Tilt(new Vector3(0.0005f * lean + 0.002f * turning, 0, -1));
				return game.GameOver;
			}, 8f));
			Assert.True(Math.Abs(Lean(game)) < 30f);
			Assert.True(Result());
		}

		[Fact]
		public void TiltingWithTheLeanTipsHimIntoTheWater()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			StumbleAustralianSummerController game = Begin<StumbleAustralianSummerController>("StumbleAustralianSummer2018");
			Engine.Tilt(new Vector3(-Math.Sign(Lean(game)) * 0.5f, 0, -1));
			Assert.True(Engine.RunUntil(() => game.GameOver, 3f));
			Assert.False(Result());
			Engine.Seconds(3f);
			Assert.Equal(1, Analytics.Events.Count(e => e.Key == "UserFailGame"));
		}
	}

	public class DummkopfAustralianSummerTests : MiniGames51To61Test
	{
		/// <summary>The smoke the player sees rises from 2 to 10 as the burger cooks towards burning.</summary>
		static float Smoke(DummkopfAustralianSummerBurger burger)
		{
			return burger.transform.Find("smokeParticleSystem").GetComponent<ParticleSystem>().emission.rateOverTime.constantMax;
		}

		[Fact]
		public void FlippingEachBurgerWhenItSmokesHardKeepsThemUntilTheTimeRunsOut()
		{
			DummkopfAustralianSummerController game = Begin<DummkopfAustralianSummerController>("DummkopfAustralianSummer2018", 5);
			DummkopfAustralianSummerBurger[] burgers = UnityEngine.Object.FindObjectsOfType<DummkopfAustralianSummerBurger>();
			Assert.Equal(3, burgers.Length);
			int flips = 0;
			Assert.True(Engine.RunUntil(() =>
			{
				foreach (DummkopfAustralianSummerBurger burger in burgers.Where(b => Smoke(b) > 7f))
				{
					Engine.PointerDown(burger.gameObject, Engine.ScreenOf(burger.transform.position));
					flips++;
				}
				return game.GameOver;
			}, 8f));
			Assert.True(flips >= 3);
			Assert.True(Result());
		}

		[Fact]
		public void AnUnflippedBurgerBurnsAndLoses()
		{
			DummkopfAustralianSummerController game = Begin<DummkopfAustralianSummerController>("DummkopfAustralianSummer2018");
			Assert.True(Engine.RunUntil(() => game.GameOver, 5f));
			Assert.False(Result());
		}
	}

	public class DoomedAustralianSummer2018Tests : MiniGames51To61Test
	{
		DoomedAustralianSummer2018Ball NextBall()
		{
			DoomedAustralianSummer2018Ball ball = null;
			Assert.True(Run(() => (ball = UnityEngine.Object.FindObjectOfType<DoomedAustralianSummer2018Ball>()) != null, 3f, true));
			return ball;
		}

		[Fact]
		public void RunningUnderEachBallKeepsThemAllUp()
		{
			DoomedAustralianSummer2018Controller game = Begin<DoomedAustralianSummer2018Controller>("DoomedAustralianSummer2018", 5);
			for (int i = 0; i < 3; i++)
			{
				DoomedAustralianSummer2018Ball ball = NextBall();
				Vector2 under = Engine.ScreenOf(new Vector3(ball.transform.position.x, -1.8f, 0));
				Engine.PointerDown(game.gameObject, under);
				// Headed, the ball flies off past the far side.
				Assert.True(Run(() => ball == null || game.GameOver, 4f, true));
				Engine.PointerUp(game.gameObject, under);
			}
			Assert.True(Result());
		}

		[Fact]
		public void ABallThatLandsLoses()
		{
			DoomedAustralianSummer2018Controller game = Begin<DoomedAustralianSummer2018Controller>("DoomedAustralianSummer2018", 5);
			DoomedAustralianSummer2018Ball ball = NextBall();
			Engine.PointerDown(game.gameObject, Engine.ScreenOf(new Vector3(ball.transform.position.x > 0 ? -5 : 5, -1.8f, 0)));
			Assert.True(Run(() => game.GameOver, 4f, true));
			Assert.False(Result());
		}
	}

	public class BotchEasterTests : MiniGames51To61Test
	{
		/// <summary>The obscurities slide in; the title animation's event at its end is the last ready call.</summary>
		static BotchEasterObscurityScript[] Ready(BotchEasterController game)
		{
			Assert.True(game.TitleAnim.isPlaying);
			Assert.True(Engine.RunUntil(() => !game.TitleAnim.isPlaying, 3f));
			game.GameStart();
			Assert.True(Engine.RunUntil(() => game.CanPlay, 3f));
			return UnityEngine.Object.FindObjectsOfType<BotchEasterObscurityScript>();
		}

		[Fact]
		public void DraggingEverythingOffTheBunnyWins()
		{
			BotchEasterController game = Begin<BotchEasterController>("BotchEasterScene", 5);
			BotchEasterObscurityScript[] obscurities = Ready(game);
			Assert.Equal(3, obscurities.Length);
			Assert.All(obscurities, o => Assert.True(game.Bunny.TouchingObscurity(o.GetComponent<Collider2D>())));
			foreach (BotchEasterObscurityScript obscurity in obscurities)
			{
				Vector3 at = obscurity.transform.position;
				Engine.Drag(obscurity.gameObject, Engine.ScreenOf(at), Engine.ScreenOf(at + (at - game.Bunny.transform.position).normalized * 3f));
			}
			Assert.True(Result());
		}

		[Fact]
		public void TheBunnyStillCoveredWhenTheTimeRunsOutLoses()
		{
			BotchEasterController game = Begin<BotchEasterController>("BotchEasterScene");
			BotchEasterObscurityScript obscurity = Ready(game)[0];
			Engine.Drag(obscurity.gameObject, Engine.ScreenOf(obscurity.transform.position), Engine.ScreenOf(new Vector3(4, 3, 0)));
			Assert.False(Result());
		}
	}

	public class LaxEasterTests : MiniGames51To61Test
	{
		void Carry(LaxEasterEggScript egg, LaxEasterBasketScript basket)
		{
			Vector2 from = Engine.ScreenOf(egg.transform.position), to = Engine.ScreenOf(basket.transform.position);
			Engine.MouseDown(from);
			Engine.PointerDown(egg.gameObject, from);
			Engine.MouseMove(to);
			Assert.True(Run(() => !egg.IsAlive, 1f));
			Engine.MouseUp();
			Engine.PointerUp(egg.gameObject, to);
		}

		[Fact]
		public void DraggingEveryGoodEggIntoTheBasketWins()
		{
			LaxEasterController game = Begin<LaxEasterController>("LaxEasterScene", 5);
			LaxEasterEggScript[] eggs = UnityEngine.Object.FindObjectsOfType<LaxEasterEggScript>();
			Assert.Equal(9, eggs.Length);
			foreach (LaxEasterEggScript egg in eggs.Where(e => e.Type == LaxEasterEggScript.EggType.Good)) Carry(egg, game.Basket);
			Assert.Equal(5, game.Basket.EggsCollected);
			Assert.True(Result());
		}

		[Fact]
		public void ABadEggInTheBasketLoses()
		{
			LaxEasterController game = Begin<LaxEasterController>("LaxEasterScene");
			Carry(UnityEngine.Object.FindObjectsOfType<LaxEasterEggScript>().First(e => e.Type == LaxEasterEggScript.EggType.Bad), game.Basket);
			Assert.True(game.Basket.BadEgged);
			Assert.True(Engine.RunUntil(() => game.GameOver, 1f));
			Assert.False(Result());
		}
	}

	public class NumptyEaster2018Tests : MiniGames51To61Test
	{
		/// <summary>The egg falls, as physics would have it, while nothing holds it up.</summary>
		static Action Gravity(NumptyEaster2018Controller game)
		{
			Rigidbody2D egg = game.Egg.GetComponent<Rigidbody2D>();
			Collider2D spoon = game.Spoon.GetComponent<Collider2D>();
			return () =>
			{
				if (!spoon.IsTouching(egg.GetComponent<Collider2D>())) egg.velocity += Physics2D.gravity * Time.deltaTime;
			};
		}

		[Fact]
		public void TiltingToKeepTheSpoonUnderTheEggLastsTheRace()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			NumptyEaster2018Controller game = Begin<NumptyEaster2018Controller>("NumptyEaster2018Scene", 5);
			Rigidbody2D spoon = game.Spoon.GetComponent<Rigidbody2D>();
			Action fall = Gravity(game);
			Assert.True(Run(() => game.GameOver, 8f, false, () =>
			{
				fall();
				float off = game.Egg.transform.position.x - spoon.transform.position.x;
				Engine.Tilt(new Vector3(0.09f * off - 0.09f * spoon.velocity.x, 0, -1));
			}));
			Assert.True(game.Egg.transform.position.y > -1f);
			Assert.True(Result());
		}

		[Fact]
		public void TiltingTheSpoonFromUnderTheEggDropsItAndLoses()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			NumptyEaster2018Controller game = Begin<NumptyEaster2018Controller>("NumptyEaster2018Scene");
			Engine.Tilt(new Vector3(0.5f, 0, -1));
			Assert.True(Run(() => game.GameOver, 3f, false, Gravity(game)));
			Assert.False(Result());
		}
	}

	public class DunceHoliday2017Tests : MiniGames51To61Test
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
			DunceHoliday2017Controller game = Begin<DunceHoliday2017Controller>("DunceHoliday2017Scene", 5);
			float last = 0f, most = 0f;
			int frame = 0;
			Assert.True(Engine.RunUntil(() =>
			{
				float lean = Lean(game), turning = (lean - last) / Time.deltaTime;
				last = lean;
				most = Math.Max(most, Math.Abs(lean));
				// A nudge one way first, then the lean is steered back.
				Engine.Tilt(new Vector3(frame++ < 60 ? -0.2f : 0.25f * lean + 0.17f * turning, 0, -1));
				return game.GameOver;
			}, 8f));
			Assert.True(most > 1f);
			Assert.True(Result());
		}

		[Fact]
		public void TiltingTooFarTipsTheLadderOver()
		{
			Engine.Tilt(new Vector3(0, 0, -1));
			DunceHoliday2017Controller game = Begin<DunceHoliday2017Controller>("DunceHoliday2017Scene");
			Engine.Tilt(new Vector3(0.3f, 0, -1));
			Assert.True(Engine.RunUntil(() => game.GameOver, 3f));
			Assert.False(Result());
		}
	}
}
