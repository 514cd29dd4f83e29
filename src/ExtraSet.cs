/*
 * Base for panels shown beside a sub page: it finds the scene's BuildABeanController through the
 * GameController tag on first use, takes its BeanEditorController, and caches both; OpenPage and
 * ClosePage only toggle the object's active state.
 */
using UnityEngine;
using JalraTra.Core.Common;

public class ExtraSet : MonoBehaviour
{
    private BeanEditorController _BeanEditor;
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

    private BuildABeanController _ScreenController;
    public BuildABeanController ScreenController
    {
        get
        {
            // If no tagged object exists the property returns null and the search repeats on the
            // next access.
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

    public virtual void OpenPage()
    {
        gameObject.SetActive(true);
    }

    public virtual void ClosePage()
    {
        gameObject.SetActive(false);
    }
}
