/*
 * Keeps one tab page selected. SelectPage deselects all Pages, selects the given page, records it
 * and raises OnTabOpened. Start does this for DefaultPage when one is set.
 */
using UnityEngine;

public class TabController : MonoBehaviour
{
    public delegate void TabControllerPageDelegate(TabPage tabPage);
    /// <summary>
    /// The empty default handler lets SelectPage raise this event without a null check.
    /// </summary>
    public event TabControllerPageDelegate OnTabOpened = (TabPage tabPage) => { };

    public TabPage SelectedPage { get; private set; }
    public TabPage[] Pages;

    public TabPage DefaultPage;

    void Awake()
    {
        SelectedPage = DefaultPage;
    }

    // Use this for initialization
    void Start ()
    {
        if (DefaultPage)
        {
            SelectPage(DefaultPage);
        }
    }

    public void SelectPage(TabPage tabPage)
    {
        for (int i = 0; i < Pages.Length; i++)
        {
            Pages[i].SetPageSelected(false);
        }

        tabPage.SetPageSelected(true);

        SelectedPage = tabPage;

        OnTabOpened(tabPage);
    }
}
