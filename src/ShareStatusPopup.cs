/*
 * Sets the header and body texts and opens the linked Popup. Close shuts it through the same
 * Popup, so the usual stack and backdrop handling applies.
 */
using JalraTra.Core.Common;
using TMPro;

public class ShareStatusPopup : Singleton<ShareStatusPopup> {
    public Popup Popup;
    public TextMeshProUGUI HeaderText;
    public TextMeshProUGUI BodyText;

    public void OpenPopup(string headline, string body) {
        HeaderText.text = headline;
        BodyText.text = body;

        Popup.OpenPopup();
    }

    public void Close() {
        Popup.ClosePopup();
    }
}
