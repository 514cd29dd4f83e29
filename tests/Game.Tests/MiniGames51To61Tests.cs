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
}
