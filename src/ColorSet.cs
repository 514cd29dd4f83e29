/*
 * Builds one ColorButton per color stored in DataManager's AttireColorCollection under ColorName
 * and highlights the one matching the editor character's stored color ID. Buttons are created once
 * in Start; a click goes to BeanController.UpdateColor and the highlight is redrawn at once, and
 * again each time the set is opened.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using JalraTra.Core.Common;

public class ColorSet : ExtraSet
{
    public string ColorName = string.Empty;
    public ColorButton ColorTemplate;
    public Transform GridTransform;

    private List<ColorButton> _ColorButtons = new List<ColorButton>();

    private void Start()
    {
        // With no entry for ColorName, no buttons are made.
        if (Singleton<DataManager>.Instance.AttireColorCollection.ContainsKey(ColorName))
        {
            foreach (KeyValuePair<string, AttireColorData> keyPair in Singleton<DataManager>.Instance.AttireColorCollection[ColorName])
            {
                // Colors that already have a button, compared on Data with ==, are skipped.
                ColorButton button = _ColorButtons.Find((x) => ((x.Data == keyPair.Value)));
                if (button == null)
                {
                    GameObject buttonContainer = Instantiate(ColorTemplate.gameObject);
                    buttonContainer.transform.SetParent(GridTransform, true);
                    buttonContainer.transform.localScale = Vector3.one;
                    buttonContainer.transform.localPosition = Vector3.zero;

                    button = buttonContainer.GetComponentInChildren<ColorButton>();
                    button.SetData(keyPair.Value);

                    button.OnButtonClick += HandleColorButtonClick;

                    _ColorButtons.Add(button);
                }
            }
        }

        RefreshSelected();
    }

    private void OnDestroy()
    {
        for(int i = 0; i < _ColorButtons.Count; i++)
        {
            _ColorButtons[i].OnButtonClick -= HandleColorButtonClick;
        }
    }

    public override void OpenPage()
    {
        base.OpenPage();

        // If the set was inactive until base.OpenPage, Start has not run yet and the list may
        // still be empty; Start refreshes again after building.
        RefreshSelected();
    }

    private void HandleColorButtonClick(ColorButton characterColorButton)
    {
        BeanController.UpdateColor(ColorName, characterColorButton.Data);

        RefreshSelected();
    }

    private void RefreshSelected()
    {
        string partID = string.Empty;
        // The default above applies when ColorName has no stored color ID.
        if (BeanController.EditorCharacterState.ColorIDs.ContainsKey(ColorName))
        {
            partID = BeanController.EditorCharacterState.ColorIDs[ColorName];
        }

        for (int i = 0; i < _ColorButtons.Count; i++)
        {
            _ColorButtons[i].SetSelected(_ColorButtons[i].Data.ColorID == partID);
        }
    }
}
