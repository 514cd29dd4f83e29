/*
 * One row of the stage-select panel: a text label and a Toggle, bound to a scene name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DebugStageSelectToggle : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public string SceneName;
    public Toggle ToggleButton;

    public void Setup(string name, bool on)
    {
        SceneName = name;
        Text.text = name;
        SetOn(on);
    }

    public bool IsSelected()
    {
        return ToggleButton.isOn;
    }

    public void SetOn(bool on)
    {
        // Assigning isOn notifies the Toggle's onValueChanged listeners when the value changes.
        ToggleButton.isOn = on;
    }
}
