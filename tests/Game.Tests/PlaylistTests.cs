/*
 * Tests the playlist editor and the runs it starts, on top of RoundWorld, whose Round helper waits
 * for each next mini game and ends it. Toggles are addressed by index. Chosen maps the same
 * indices through GameSequenceController.Scenes to sorted scene names, so a test can compare the
 * games it tapped with those a run played or saved, whatever the order. The tests cover opening
 * the list from the score screen, buying a locked game with coins, the limits of four and eight
 * games, a purchase the purse cannot pay for, and the choice surviving a relaunch.
 */
using System.Collections.Generic;
using System.Linq;
using JalraTra.Core.SceneManagement;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>A world where runs are started from a screen and their rounds won or lost as they end.</summary>
    public abstract class RoundWorld : HubWorld
    {
        /// <summary>
        /// The game last returned by Round, kept so the next call waits for a different MiniGame
        /// instead of the one just ended.
        /// </summary>
        MiniGame _Last;

        /// <summary>Waits for the run's next game to play, then ends its round; the scene it played.</summary>
        protected string Round(bool win)
        {
            MiniGame game = null;
            // The lambda stores each found MiniGame in game so it can be used after the wait. A
            // game counts only once it has started and is not paused, and the wait fails the test
            // after 20 seconds.
            Assert.True(Engine.RunUntil(() => (game = Object.FindObjectOfType<MiniGame>()) != null && game != _Last && game._Started && !game.Paused, 20f), "no next game");
            _Last = game;
            // The scene name is read before Win or Fail are called, so it names the game of this
            // round.
            string scene = GameSequenceController.Instance.CurrentGame;
            if (win) game.Win(); else game.Fail();
            return scene;
        }
    }

    /// <summary>The playlist: games bought with coins, 4 to 8 chosen and kept, a run of just those.</summary>
    public class PlaylistTests : RoundWorld
    {
        static PlaylistController Playlist { get { return PlaylistController.Instance; } }

        static void Tap(params int[] toggles)
        {
            foreach (int i in toggles) Engine.Click(Playlist.Toggles[i].gameObject);
        }

        static string[] Chosen(params int[] toggles)
        {
            // Sorted so that arrays of scene names compare equal whatever order the games were
            // tapped or played in.
            return toggles.Select(i => GameSequenceController.Scenes[i]).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void PracticeOpensTheList_ALockedGameIsBoughtAndChosen_PlayRunsTheChosenGames()
        {
            SceneLoader.Instance.LoadScene("ScoreScreen");
            Loaded("ScoreScreen");
            ScoreScreenController.Instance.OnPractice();
            Assert.True(Playlist.IsOpen);
            Assert.Equal(60, Playlist.Toggles.Count);
            // Of the 60 toggles only 8 are active at first; toggle 8 is a locked game priced at
            // 250 coins.
            Assert.Equal(8, Playlist.Toggles.Count(t => t.Toggle.gameObject.activeSelf));
            Assert.Equal("250", Playlist.Toggles[8].CoinText.text);

            GameSaveManager.Instance.AwardMoney(250);
            // With exactly 250 coins, tapping the locked toggle opens the buy popup. Buying spends
            // all of it, unlocks the game and selects it, and three more taps bring the counter to
            // 4 of 8.
            Tap(8);
            Assert.True(Playlist.BuyPopup.gameObject.activeSelf);
            Playlist.OnBuyPressed();
            Assert.Equal(0, GameSaveManager.Instance.Money);
            Assert.True(Playlist.Toggles[8].Toggle.isOn && GameSaveManager.Instance.IsGameUnlocked("ButtonScene"));
            Tap(0, 1, 2);
            Assert.Equal("4/8", Playlist.ToggleCounter.text);

            Engine.Click(Playlist.PlayButton.gameObject);
            Assert.Contains(Round(true), Chosen(0, 1, 2, 8));
            Assert.False(Playlist.IsOpen);
            Assert.Equal(GameSequenceController.GameType.Playlist, GameSequenceController.Instance.CurrentGameType);
            // The chosen set is also what GameSaveManager reports as the available scenes for the
            // run.
            Assert.Equal(Chosen(0, 1, 2, 8), GameSaveManager.Instance.AvailableScenes.OrderBy(s => s).ToArray());
        }

        [Fact]
        public void PlayWantsFourGames_ANinthIsRefused_APurseTooShortBuysNothing()
        {
            Hub(1f).ShowPlaylistEditor();
            Tap(0);
            Assert.False(Playlist.PlayButton.interactable);
            // With only one game chosen Play stays disabled and its label shows 3; the full start
            // label appears once eight are chosen.
            Assert.Equal("3", Playlist.PlayButtonText.text);
            Tap(1, 2, 3, 4, 5, 6, 7);
            Assert.Equal("开始", Playlist.PlayButtonText.text);
            // With eight chosen the list is full, so an unchosen toggle such as 20 shows the
            // full-list text.
            Assert.Equal("Playlist Full", Playlist.Toggles[20].TapText.text);

            // A ninth game bought is paid for and unlocked but not chosen; freeing a place lets it in.
            GameSaveManager.Instance.AwardMoney(300);
            Tap(8);
            Playlist.OnBuyPressed();
            // 300 coins minus the 250 paid leaves 50. The bought game stays unselected because the
            // list is full; deselecting toggle 0 frees a place, and tapping toggle 8 again selects
            // it.
            Assert.Equal(50, GameSaveManager.Instance.Money);
            Assert.False(Playlist.Toggles[8].Toggle.isOn);
            Tap(0);
            Assert.Equal("点击选择", Playlist.Toggles[20].TapText.text);
            Tap(8);
            Assert.True(Playlist.Toggles[8].Toggle.isOn);

            Tap(9);
            Playlist.OnBuyPressed();
            // With 50 coins the purchase of toggle 9 fails: the error popup shows, the coins stay
            // at 50 and the game stays locked.
            Assert.True(Playlist.ErrorPopup.activeSelf);
            Assert.Equal(50, GameSaveManager.Instance.Money);
            Assert.False(GameSaveManager.Instance.IsGameUnlocked(GameSequenceController.Scenes[9]));
        }

        [Fact]
        public void TheChoiceAndPurchasesAreKeptAcrossLaunches_ARunDrawsOnlyFromThem()
        {
            Hub(1f).ShowPlaylistEditor();
            GameSaveManager.Instance.AwardMoney(250);
            Tap(10);
            Playlist.OnBuyPressed();
            Tap(3, 5, 6);
            // The editor is closed and a frame run before Relaunch; the next launch must show
            // exactly toggles 3, 5, 6 and 10 switched on.
            Playlist.Close();
            Engine.Frame();

            Relaunch();
            Hub(1f).ShowPlaylistEditor();
            Assert.Equal(new[] { 3, 5, 6, 10 }, Enumerable.Range(0, 60).Where(i => Playlist.Toggles[i].Toggle.isOn));
            Engine.Click(Playlist.PlayButton.gameObject);
            // Eight rounds are won in a row. Each group of four must contain every chosen game
            // once, so a run plays the whole playlist before repeating a game.
            List<string> played = Enumerable.Range(0, 8).Select(i => Round(true)).ToList();
            Assert.Equal(Chosen(3, 5, 6, 10), played.Take(4).OrderBy(s => s).ToArray());
            Assert.Equal(Chosen(3, 5, 6, 10), played.Skip(4).OrderBy(s => s).ToArray());
        }
    }
}
