/*
 * Builds and manages the character editor's part buttons, one group per part type listed in
 * AttireNames, filled from DataManager's PartCollection and kept in _AttireButtons by type.
 * OpenPage destroys every existing button and rebuilds the groups, opens the optional ColorSet,
 * then marks the buttons matching the editor character's current state. A click sends the button's
 * type and data to BeanController.UpdateSetup and raises a flag so Update redraws the selection on
 * the next frame. ClearButtons and OnDestroy unsubscribe from each button's click event before the
 * buttons go away.
 */
using System.Collections.Generic;

using UnityEngine;

using JalraTra.Core.Common;

public class CharacterSubPage : SubPage
{
    #region Public Properties...
    public BeanPartButton AttireTemplate;
    public GameObject ElementContent;

    /// <summary>
    /// Each entry becomes one group of buttons; a type listed twice reuses its group rather than
    /// spawning duplicates.
    /// </summary>
    public List<BeanPartData.Type> AttireNames = new List<BeanPartData.Type>();
    public ColorSet ColorSet;
    #endregion

    #region Private Properties...
    /// <summary>
    /// Maps each part type to its spawned buttons; HandleAttireButtonClick searches it to recover a
    /// clicked button's type.
    /// </summary>
    private Dictionary<BeanPartData.Type, List<BeanPartButton>> _AttireButtons = new Dictionary<BeanPartData.Type, List<BeanPartButton>>();
    /// <summary>
    /// Set by a click and consumed by Update, so the selection is redrawn at most once per frame
    /// however many clicks arrive.
    /// </summary>
    private bool _RefreshButtons;
    #endregion

    #region Unity Methods...
    /// <summary>
    /// Detaches the click handler from every button still held, so no button calls back into a
    /// destroyed page.
    /// </summary>
    private void OnDestroy()
    {
        foreach (KeyValuePair<BeanPartData.Type, List<BeanPartButton>> keyPair in _AttireButtons)
        {
            List<BeanPartButton> attireButtons = keyPair.Value;
            for (int j = 0; j < attireButtons.Count; j++)
            {
                attireButtons[j].OnButtonClick -= HandleAttireButtonClick;
            }
        }
    }

    private void Update()
    {
        if (_RefreshButtons)
        {
            _RefreshButtons = false;

            RefreshSelected();
        }
    }
    #endregion
    
    #region Public Methods...
    /// <summary>
    /// Order matters: buttons are rebuilt before RefreshSelected marks them, and base.OpenPage
    /// activates the page last.
    /// </summary>
    public override void OpenPage()
    {
        ClearButtons();

        for (int i = 0; i < AttireNames.Count; i++)
        {
            SpawnAttire(AttireNames[i]);
        }

        if (ColorSet != null)
        {
            ColorSet.OpenPage();
        }

        RefreshSelected();

        base.OpenPage();
    }

    public override void ClosePage()
    {
        if (ColorSet != null)
        {
            ColorSet.ClosePage();
        }

        base.ClosePage();
    }

    public override void ClearButtons()
    {
        // Buttons are gathered and the dictionary cleared before any is destroyed, so
        // _AttireButtons holds no destroyed buttons once destruction starts.
        List<BeanPartButton> collectedButtons = new List<BeanPartButton>();

        foreach (KeyValuePair<BeanPartData.Type, List<BeanPartButton>> keyPair in _AttireButtons)
        {
            List<BeanPartButton> attireButtons = keyPair.Value;
            for(int j = 0; j < attireButtons.Count; j++)
            {
                attireButtons[j].OnButtonClick -= HandleAttireButtonClick;
                collectedButtons.Add(attireButtons[j]);
            }
        }

        _AttireButtons.Clear();

        for (int k = collectedButtons.Count - 1; k >= 0; k--)
        {
            BeanPartButton attireButton = collectedButtons[k];

            // Each button is detached from ElementContent before it is destroyed.
            attireButton.transform.SetParent(null);
            attireButton.transform.localPosition = (Vector3.one * 99999);

            DestroyImmediate(attireButton.gameObject);
        }

        base.ClearButtons();
    }

    public override void ApplyFilter(string filter)
    {
        foreach (KeyValuePair<BeanPartData.Type, List<BeanPartButton>> keyPair in _AttireButtons)
        {
            List<BeanPartButton> attireButtons = keyPair.Value;
            for (int i = 0; i < attireButtons.Count; i++)
            {
                BeanPartButton attireButton = attireButtons[i];
                BeanPartData data = attireButton.Data;

                // Case-insensitive substring match on the ID: filter "hat" keeps "TopHat_01"
                // visible and hides "Boots"; an empty filter matches every ID, so all buttons
                // show.
                attireButton.gameObject.SetActive(data.ID.ToLower().Contains(filter.ToLower()));
            }
        }
    }
    #endregion

    #region Private Methods...
    private void HandleAttireButtonClick(BeanPartButton attireButton)
    {
        // Linear search over the groups to learn which type the clicked button belongs to; the
        // first group containing it wins.
        foreach(KeyValuePair<BeanPartData.Type, List<BeanPartButton>> keyPair in _AttireButtons)
        {
            if(keyPair.Value.Contains(attireButton))
            {
                BeanController.UpdateSetup(keyPair.Key, attireButton.Data, false);
                break;
            }
        }

        // The highlight is not updated here; Update calls RefreshSelected on the next frame.
        _RefreshButtons = true;
    }

    private void SpawnAttire(BeanPartData.Type attireType)
    {
        List<BeanPartButton> attireButtons = null;

        if(!_AttireButtons.ContainsKey(attireType))
        {
            attireButtons = new List<BeanPartButton>();
            _AttireButtons.Add(attireType, attireButtons);
        }
        else
        {
            attireButtons = _AttireButtons[attireType];
        }

        List<BeanPartData> attireCollection = Singleton<DataManager>.Instance.PartCollection[attireType];
        for (int i = 0; i < attireCollection.Count; i++)
        {
            BeanPartData attireData = attireCollection[i];

            // Reuse is by comparing Data with ==; because OpenPage clears first, this only finds a
            // button when a type appears more than once in AttireNames, and that button just
            // refreshes its data.
            BeanPartButton attireButton = attireButtons.Find((x) => x.Data == attireData);
            if(attireButton == null)
            {
                // New buttons are cloned from AttireTemplate, parented under ElementContent
                // keeping world position, then reset to unit scale at the local origin.
                GameObject attireItem = Instantiate(AttireTemplate.gameObject);
                attireItem.transform.SetParent(ElementContent.transform, true);
                attireItem.transform.localScale = Vector3.one;
                attireItem.transform.localPosition = Vector3.zero;

                // The BeanPartButton may sit on the clone itself or on one of its children.
                attireButton = attireItem.GetComponentInChildren<BeanPartButton>();
                attireButton.SetData(attireData);

                attireButton.OnButtonClick += HandleAttireButtonClick;

                attireButtons.Add(attireButton);
            }
            else
            {
                attireButton.RefreshData();
            }
        }
    }

    private void RefreshSelected()
    {
        foreach (KeyValuePair<BeanPartData.Type, List<BeanPartButton>> keyPair in _AttireButtons)
        {
            // A type missing from the character state's AttireIDs falls back to "None", so only a
            // button whose ID is exactly "None" is selected.
            string partID = "None";
            if (BeanController.EditorCharacterState.AttireIDs.ContainsKey(keyPair.Key))
            {
                partID = BeanController.EditorCharacterState.AttireIDs[keyPair.Key];
            }

            // A stored null ID leaves that group's selection as it was.
            if(partID != null)
            {
                List<BeanPartButton> attireButtons = keyPair.Value;
                foreach (BeanPartButton button in attireButtons)
                {
                    // Exact, case-sensitive match: with "hat_02" stored, only the button whose
                    // Data.ID is "hat_02" is selected and every other button in the group is
                    // cleared.
                    button.SetSelected(button.Data.ID.Equals(partID));
                }
            }
        }
    }
    #endregion
}
