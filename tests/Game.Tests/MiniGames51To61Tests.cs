using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// RoundResult reads DidWin, which the run's own first NextGame(true) has already set; this
	/// waits for the result NextGame records for the round of the scene itself.
	/// </summary>
	public abstract class MiniGames51To61Test : MiniGameTest
	{
		protected static bool? Result(float maxSeconds = 20f)
		{
			string scene = GameSequenceController.Instance.CurrentGame;
			Func<string> result = () => Analytics.Events.Where(e => (e.Key == "UserWinGame" || e.Key == "UserFailGame")
				&& (string)e.Value["game"] == scene).Select(e => e.Key).FirstOrDefault();
			if (!Engine.RunUntil(() => result() != null, maxSeconds)) return null;
			return result() == "UserWinGame";
		}

		/// <summary>
		/// Moves the body by its velocity each frame, as the physics engine would, sending
		/// OnTriggerEnter2D to it for each trigger its collider comes to touch, until the condition holds.
		/// </summary>
		protected static bool Move(Rigidbody2D body, Func<bool> until, float maxSeconds = 10f)
		{
			Collider2D own = body.GetComponent<Collider2D>();
			var touching = new System.Collections.Generic.HashSet<Collider2D>();
			return Engine.RunUntil(() =>
			{
				if (until()) return true;
				body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
				foreach (Collider2D c in UnityEngine.Object.FindObjectsOfType<Collider2D>())
				{
					if (c != own && c.isTrigger && own.IsTouching(c) && touching.Add(c)) Engine.Send(body.gameObject, "OnTriggerEnter2D", c);
				}
				return false;
			}, maxSeconds);
		}
	}

	public class SantaHoliday2017Tests : MiniGames51To61Test
	{
		[Fact]
		public void ATapWhileSantaShinesWins()
		{
			SantaHoliday2017Controller game = Play<SantaHoliday2017Controller>("SantaHoliday2017Scene", 5);
			Assert.True(Engine.RunUntil(() => game.SantaMat.GetFloatInternal("_TextureFade") > 0f, 5f));
			Engine.PointerDown(game.gameObject, new Vector2(480, 320));
			Assert.True(Result());
		}

		[Fact]
		public void ATapBeforeTheShineLoses()
		{
			SantaHoliday2017Controller game = Play<SantaHoliday2017Controller>("SantaHoliday2017Scene");
			Engine.PointerDown(game.gameObject, new Vector2(480, 320));
			Assert.False(Result());
		}
	}

	public class BoneheadValentineTests : MiniGames51To61Test
	{
		[Fact]
		public void HoldingTheBrakePastTheStopSignStopsTheCarAndWins()
		{
			BoneheadValentineController game = Play<BoneheadValentineController>("BoneheadValentinesScene", 5);
			Rigidbody2D car = game.Player.GetComponent<Rigidbody2D>();
			Assert.True(Move(car, () => car.transform.position.x > game.StopSign.position.x));
			Engine.MouseDown(new Vector2(480, 320));
			Assert.True(Move(car, () => game.GameOver));
			Assert.True(car.transform.position.x < 30f - 0.5f);
			Assert.True(Result());
		}

		[Fact]
		public void ABrakeBeforeTheSignDoesNotHoldAndTheCarGoesOverTheEdge()
		{
			BoneheadValentineController game = Play<BoneheadValentineController>("BoneheadValentinesScene");
			Rigidbody2D car = game.Player.GetComponent<Rigidbody2D>();
			Assert.True(Move(car, () => car.velocity.x > 0f));
			Engine.MouseDown(new Vector2(480, 320));
			Assert.True(Move(car, () => game.GameOver));
			Assert.False(Result());
		}
	}
}
