/*
 * Base for the editor's sub pages: it lazily finds and caches the BuildABeanController through the
 * GameController tag and its BeanEditorController, holds a camera position and orthographic size
 * per page, and shows or hides the page by toggling its object. ClearButtons and ApplyFilter do
 * nothing here; subclasses override them.
 */
using UnityEngine;

public class SubPage : MonoBehaviour
{
    #region Private Properties...
    private BeanEditorController _BeanEditor;
    private BuildABeanController _ScreenController;
    #endregion

    #region Public Properties...
    public BeanEditorController BeanController
    {
        get
        {
            if (_BeanEditor == null)
            {
                _BeanEditor = ScreenController.BeanEditor;
            }

            return _BeanEditor;
        }
    }

    public BuildABeanController ScreenController
    {
        get
        {
            if (_ScreenController == null)
            {
                GameObject buildABeanControllerContainer = GameObject.FindGameObjectWithTag("GameController");

                if (buildABeanControllerContainer != null)
                {
                    _ScreenController = buildABeanControllerContainer.GetComponent<BuildABeanController>();
                }
            }

            return _ScreenController;
        }
    }

    public Vector3 CameraPos = new Vector3(0, 0, -10f);
    public float OrthographicSize = 5;

    public delegate void SubPageDelegate(SubPage subPage);
    public event SubPageDelegate OnManualClose;
    #endregion

    public virtual void OpenPage()
    {
        gameObject.SetActive(true);
    }

    public virtual void ClosePage()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Calls the virtual ClosePage, so a subclass's closing steps run before OnManualClose
    /// listeners are told.
    /// </summary>
    public void ManualClose()
    {
        ClosePage();

        if(OnManualClose != null)
        {
            OnManualClose(this);
        }
    }

    public virtual void ClearButtons()
    {

    }

    public virtual void ApplyFilter(string filter)
    {

    }
}
