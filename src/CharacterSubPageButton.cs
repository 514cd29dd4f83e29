/*
 * A tab-style toggle: OpenPage marks it as the current page by disabling its Button and showing
 * the on image, ClosePage reverses both, and a click is forwarded through OnButtonClick with the
 * button itself as argument.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class CharacterSubPageButton : MonoBehaviour
{
    #region Private Properties...
    private Button _CachedButton;

    [SerializeField]
    private GameObject _OnImage;
    [SerializeField]
    private GameObject _OffImage;
    #endregion

    #region Public Properties...
    public delegate void CharacterSubPageButtonDelegate(CharacterSubPageButton characterPageButton);
    public event CharacterSubPageButtonDelegate OnButtonClick;
    #endregion

    #region Unity Methods...
    private void Start()
    {
        AssignComponents();
    }
    #endregion

    #region Public Methods...
    public void OpenPage()
    {
        AssignComponents();

        _CachedButton.interactable = false;

        _OnImage.SetActive(true);
        _OffImage.SetActive(false);
    }

    public void ClosePage()
    {
        AssignComponents();

        _CachedButton.interactable = true;

        _OnImage.SetActive(false);
        _OffImage.SetActive(true);
    }

    public void HandleButtonClick()
    {
        if(OnButtonClick != null)
        {
            OnButtonClick(this);
        }
    }
    #endregion

    #region Private Methods...
    /// <summary>
    /// Fetches the Button lazily because OpenPage or ClosePage can be called before Start has run.
    /// </summary>
    private void AssignComponents()
    {
        if(_CachedButton == null)
        {
            _CachedButton = GetComponent<Button>();
        }
    }
    #endregion
}
