// Part of the scene table stand-in (SceneTable.cs): the playlist screen of the Persistent scene:
// one entry per game of the pool (its name, a price, the pool's order), the toggle of the prefab
// it spawns per entry, the games a new player has, its play button, and the screen and its popups
// closed until opened.
using System.Linq;

namespace UnityEngine
{
    internal static partial class SceneTable
    {
        /// <summary>The games a new player has unlocked for playlists: the pool's first eight.</summary>
        static void DefaultPlaylist(GameSaveManager save)
        {
            save.DefaultPlaylistGames = GameSequenceController.Scenes.Take(8).ToList();
        }

        /// <summary>The playlist screen: an entry per game of the pool at 250 coins, closed.</summary>
        static void PlaylistScreen(PlaylistController playlist)
        {
            playlist.GameScenes = GameSequenceController.Scenes.Select((s, i) =>
                new PlaylistSceneDefinition { Title = s, SubTitle = string.Empty, SceneName = s, Price = 250, Order = i }).ToList();
            playlist.SpawnPrefab.AddComponent<PlaylistToggle>();
            playlist.PlayButton.onClick.AddListener(playlist.Play);
            Hidden(playlist.Container, playlist.BuyPopup.gameObject, playlist.ErrorPopup);
        }
    }
}
