/*
 * Shows a modal question popup with up to three labelled buttons and lets a coroutine wait until
 * one of them is pressed. Every public entry point ends in the five-argument OpenPopupAndWait.
 * That method calls Setup to lay out the buttons and texts, opens the PopupView, then polls
 * SelectedButton once per frame. The click handlers set SelectedButton, which ends the loop and
 * closes the view. Callers read SelectedButton after the coroutine finishes to learn the answer.
 */
using System.Collections;
using JalraTra.Core.Common;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BasicAnswerPopup : Singleton<BasicAnswerPopup> {
    
    /// <summary>
    /// None means no answer yet. The wait loop runs only while the value is None.
    /// </summary>
    public enum Button {
        None,
        Left,
        Center,
        Right
    }
    
    [SerializeField]
    private PopupView _PopupView;
    [SerializeField]
    private GameObject _RightButton;
    [SerializeField]
    private GameObject _CenterButton;
    [SerializeField]
    private GameObject _LeftButton;
    [SerializeField]
    private GameObject _OneButtonGroup;
    [SerializeField]
    private GameObject _TwoButtonGroup;
    [SerializeField]
    private TextMeshProUGUI _TitleText;
    [SerializeField]
    private TextMeshProUGUI _DescriptionText;
    [SerializeField]
    private TextMeshProUGUI _LeftButtonText;
    [SerializeField]
    private TextMeshProUGUI _RightButtonText;
    [SerializeField]
    private TextMeshProUGUI _CenterButtonText;

    /// <summary>
    /// Keeps the last answer after the popup closes, so a caller that yields on OpenPopupAndWait
    /// can read it right after resuming.
    /// </summary>
    public Button SelectedButton {
        get;
        private set;
    }
    
    // 1 button

    public void OpenPopup(string titleText, string descriptionText, string buttonText) {
        Debug.Log("OpenPopupAndWait-----------2");
        // Starts the wait without blocking the caller. The caller must check SelectedButton later
        // to learn which button was pressed.
        StartCoroutine(OpenPopupAndWait(titleText, descriptionText, buttonText));
    }
    
    public IEnumerator OpenPopupAndWait(string titleText, string descriptionText, string buttonText) {
        Debug.Log("OpenPopupAndWait-----------1");
        // A single label goes into the center slot, with left and right left null, so only the
        // one-button layout shows.
        yield return OpenPopupAndWait(titleText, descriptionText, null, buttonText, null);
    }

    // 2 buttons
    
    public IEnumerator OpenPopupAndWait(string titleText, string descriptionText, string leftText, string rightText) {
        Debug.Log("OpenPopupAndWait-----------0");
        // Two labels fill the left and right slots, with no center button.
        yield return OpenPopupAndWait(titleText, descriptionText, leftText, null, rightText);
    }

    // 3 buttons
    
    public IEnumerator OpenPopupAndWait(string titleText, string descriptionText, string leftText, string centerText, string rightText) {
        // Setup resets SelectedButton to None first. Without that, an answer left over from the
        // previous popup would end the loop at once.
        Setup(titleText, descriptionText, leftText, centerText, rightText);

        _PopupView.OpenPopup();

        // Yielding null waits one frame per check, so the popup closes on the frame after a click.
        while (SelectedButton == Button.None) {
            yield return null;
        }
        
        _PopupView.ClosePopup();
    }

    public void HandleLeftButtonClick() {
        SFXController.Instance.PlayButtonSound();
        // Setting this is the only way the wait loop in OpenPopupAndWait ends.
        SelectedButton = Button.Left;
    }
    
    public void HandleCenterButtonClick() {
        SFXController.Instance.PlayButtonSound();
        SelectedButton = Button.Center;
    }
    
    public void HandleRightButtonClick() {
        SFXController.Instance.PlayButtonSound();
        SelectedButton = Button.Right;
    }
    
    private void Setup(string titleText, string descriptionText, string leftText, string centerText, string rightText) {
        SelectedButton = Button.None;
        
        // The two-button group is active if the left or the right label is given, while the
        // one-button group follows the center label alone. For example, left "No", center null,
        // right "Yes" turns on the two-button group and turns off the one-button group.
        bool twoButtons = false;
        if(leftText != null) {
            _LeftButton.SetActive(true);
            _LeftButtonText.text = leftText;
            twoButtons = true;
        } else {
            _LeftButton.SetActive(false);
        }
        
        if(centerText != null) {
            _OneButtonGroup.SetActive(true);
            _CenterButton.SetActive(true);
            _CenterButtonText.text = centerText;
        } else {
            _OneButtonGroup.SetActive(false);
            _CenterButton.SetActive(false);
        }
        
        if(rightText != null) {
            _RightButton.SetActive(true);
            _RightButtonText.text = rightText;
            twoButtons = true;
        } else {
            _RightButton.SetActive(false);
        }
        
        _TwoButtonGroup.SetActive(twoButtons);
        
        // Title and description are assigned as given. A null here is passed straight to the text
        // components.
        _TitleText.text = titleText;
        _DescriptionText.text = descriptionText;
    }
}
