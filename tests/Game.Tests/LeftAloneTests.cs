using System.Linq;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each mini-game left untouched in a playlist of one ends with a result, at the lowest and the
    /// highest difficulty, so that no run that draws it hangs: the engine's physics, the scenes and
    /// the placeholder animations carry the round to its end on their own.
    /// </summary>
    public class LeftAloneTests : MiniGameTest
    {
        public static TheoryData<string, int> Games()
        {
            TheoryData<string, int> games = new TheoryData<string, int>();
            foreach (string scene in GameSequenceController.Scenes.Append("DunceHoliday2017Scene"))
            {
                games.Add(scene, 0);
                games.Add(scene, 5);
            }
            return games;
        }

        [Theory, MemberData(nameof(Games))]
        public void AGameLeftAloneEndsWithinAMinute(string scene, int difficulty)
        {
            Play<MiniGame>(scene, difficulty);
            Assert.NotNull(RoundResult(60f));
        }
    }
}
