/*
 * Closes the what's-new panel and then opens the playlist.
 */
using JalraTra.Core.Common;

public class WhatsNewPlaylist : WhatsNewController {
	public override void TakeMeThere()
	{
		base.TakeMeThere();

		PlaylistController.Instance.Open();
	}
}
