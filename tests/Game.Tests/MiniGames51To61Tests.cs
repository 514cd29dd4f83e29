using System;
using System.Collections.Generic;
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

		readonly HashSet<(Collider2D, Collider2D)> _Met = new HashSet<(Collider2D, Collider2D)>();

		/// <summary>
		/// As the physics engine does each step: OnTriggerEnter2D to both objects of each pair of
		/// colliders, one of them a trigger, that have come to touch.
		/// </summary>
		protected void Contacts()
		{
			Collider2D[] all = UnityEngine.Object.FindObjectsOfType<Collider2D>();
			for (int i = 0; i < all.Length; i++)
			{
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider2D a = all[i], b = all[j];
					if ((a.isTrigger || b.isTrigger) && a.IsTouching(b) && _Met.Add((a, b)) && !_Met.Contains((b, a)))
					{
						Engine.Send(a.gameObject, "OnTriggerEnter2D", b);
						Engine.Send(b.gameObject, "OnTriggerEnter2D", a);
					}
				}
			}
		}

		/// <summary>Moves the body by its velocity each frame, as the physics engine would, until the condition holds.</summary>
		protected bool Move(Rigidbody2D body, Func<bool> until, float maxSeconds = 10f)
		{
			return Engine.RunUntil(() =>
			{
				if (until()) return true;
				body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
				Contacts();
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

	public class CalamityValentinesTests : MiniGames51To61Test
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
				Contacts();
			}
			Assert.Equal(4, game.PaintHolder.childCount);
			Assert.True(Result());
		}
	}
}
