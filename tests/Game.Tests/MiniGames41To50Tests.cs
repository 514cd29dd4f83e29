using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// MiniGameTest.RoundResult reads DidWin, which the run's start has already set (Initialize
    /// starts the first game through NextGame(true)), so it answers true before the round ends.
    /// The round's own result is the next win or fail that NextGame records.
    /// </summary>
    public abstract class RoundTest : MiniGameTest
    {
        protected static bool? Result(float maxSeconds = 20f)
        {
            string[] results = null;
            bool ended = Engine.RunUntil(() => (results = Analytics.Events.Select(e => e.Key)
                .Where(k => k == "UserWinGame" || k == "UserFailGame").ToArray()).Length > 1, maxSeconds);
            if (!ended) return null;
            return results[1] == "UserWinGame";
        }
    }

    public class WireSceneTests : RoundTest
    {
        static void DragTo(GameObject end, Vector3 target)
        {
            Engine.Drag(end, Engine.ScreenOf(end.transform.position), Engine.ScreenOf(target));
        }

        [Fact]
        public void JoiningEveryPairFromEitherEndWins()
        {
            Play<WireSceneController>("WireScene", 5);
            WireBehaviour[] tops = Object.FindObjectsOfType<WireBehaviour>();
            Assert.Equal(4, tops.Length);
            Assert.Equal(4, Object.FindObjectsOfType<WireBottomBehaviour>().Length);
            DragTo(tops[0].gameObject, tops[0].Bottom.transform.position);
            DragTo(tops[1].gameObject, tops[1].Bottom.transform.position);
            DragTo(tops[2].Bottom, tops[2].transform.position);
            Assert.Null(Result(1f));
            DragTo(tops[3].Bottom, tops[3].transform.position);
            Assert.True(Result());
        }

        [Fact]
        public void ATopDraggedOntoAnotherWiresBottomLoses()
        {
            Play<WireSceneController>("WireScene", 0);
            WireBehaviour top = Object.FindObjectsOfType<WireBehaviour>()[0];
            WireBottomBehaviour other = Object.FindObjectsOfType<WireBottomBehaviour>().Single(b => b.gameObject != top.Bottom);
            DragTo(top.gameObject, other.transform.position);
            Assert.False(Result(3f)); // before the 5.5 s timer
        }
    }
}
