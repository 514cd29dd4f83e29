// Part of the scene table stand-in (SceneTable.cs): what a run's screens hold beyond their blanks:
// the score screen's game-over panels (UI rects); in the Persistent scene the hidden "faster" cues,
// the looping music, and the pause menu and the extra-life offer (closed) with their buttons wired
// to their handlers as the scene's buttons are.
namespace UnityEngine
{
    internal static partial class SceneTable
    {
        /// <summary>The score screen: its game-over panels are UI rects that slide in.</summary>
        static void ScoreScreenPanels(ScoreScreenController score)
        {
            score.RegularGOContainer.AddComponent<RectTransform>();
            score.CharacterGOContainer.AddComponent<RectTransform>();
        }

        /// <summary>The "faster" cues wait hidden until a run shows one.</summary>
        static void FastersHidden(GameSequenceController run)
        {
            foreach (Animation faster in run.Fasters) faster.gameObject.SetActive(false);
        }

        /// <summary>The music's source loops its clip.</summary>
        static void MusicLoops(SFXController sfx)
        {
            sfx.Music.loop = true;
        }

        /// <summary>The pause menu, closed; the pause button and the menu's continue and quit buttons.</summary>
        static void PauseButtons(PauseController pause)
        {
            pause.PauseContainer.SetActive(false);
            pause.PauseButton.AddComponent<UI.Button>().onClick.AddListener(pause.OnPausePressed);
            pause.ContinueButton.onClick.AddListener(pause.Hide);
            pause.QuitButton.onClick.AddListener(pause.OnQuitPressed);
        }

        /// <summary>The extra-life offer: its one watch button (the video button) and "no thanks".</summary>
        static void ExtraLifeButtons(ExtraLifeController extraLife)
        {
            extraLife.Container.SetActive(false);
            extraLife.WatchVideoButton = extraLife.WatchButton.gameObject;
            extraLife.WatchButton.onClick.AddListener(extraLife.OnWatchAd);
            extraLife.NoThanksButton.onClick.AddListener(extraLife.Hide);
        }
    }
}
