/*
 * Shows a page's selected or unselected content, switching the two sets opposite to each other,
 * and opens or closes an optional ExtraSet. Awake starts every page deselected. The page also
 * reports whether it lists a given part type.
 */
using UnityEngine;

public class TabPage : MonoBehaviour
{
    public BeanPartData.Type[] PartType;

    public GameObject[] SelectedContent;
    public GameObject[] UnselectedContent;

    public ExtraSet ExtraSet;

    void Awake()
    {
        SetPageSelected(false);
    }

    public void SetPageSelected(bool isSelected)
    {
        for (int i = 0; i < SelectedContent.Length; i++)
        {
            SelectedContent[i].SetActive(isSelected);
        }

        for (int i = 0; i < UnselectedContent.Length; i++)
        {
            UnselectedContent[i].SetActive(!isSelected);
        }

        // ExtraSet is optional; without it only the content objects are switched.
        if (ExtraSet != null)
        {
            if (isSelected == true)
            {
                ExtraSet.OpenPage();
            }
            else
            {
                ExtraSet.ClosePage();
            }
        }
    }

    /// <summary>
    /// Linear scan; an empty PartType array returns false.
    /// </summary>
    public bool ContainsData(BeanPartData.Type dataToCheck)
    {
        for (int i = 0; i < PartType.Length; i++)
        {
            if (PartType[i] == dataToCheck)
            {
                return true;
            }
        }
        return false;
    }
}
