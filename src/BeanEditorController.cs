/*
 * Drives a character editor by keeping an editable copy of the saved bean state and redrawing it
 * on the BeanAppearance objects in Characters. Each state change calls ReloadPlayer, which dresses
 * the hidden next character, makes it the shown one and recomputes the price of unowned parts.
 * UpdateSetup and SetBodyType edit the state, UpdateColor recolours the shown character in place,
 * and SaveCharacter writes a copy back to the save manager. A second copy, taken at start and
 * after each body type change, is what required parts revert to.
 */
using JalraTra.Core.Common;
using Spine;
using Spine.Unity;
using UnityEngine;
using JalraTra.Core.SceneManagement;

// MY REFERNCE: Main menu handles the navigation
public class BeanEditorController : MonoBehaviour
{
    public delegate void BeanEditorControllerDelegate();
    public delegate void BeanEditorControllerGenderDelegate(string bodyType);

    #region VARIABLES

    #region INSPECTOR

    public BeanState EditorCharacterState;
    public GameObject EditorSpinner;
    public BeanAppearance[] Characters;

    #endregion INSPECTOR

    #region INTERNAL
    public event BeanEditorControllerGenderDelegate OnBodyTypeChanged;

    /// <summary>
    /// Both indices start at 0, so the first ReloadPlayer dresses Characters[0], and
    /// SwitchToNextCharacter then leaves current at 0 and next at 1.
    /// </summary>
    private int _CurrentCharacterIndex = 0;
    private int _NextCharacterIndex = 0;
    private BeanState _OriginalCharacterState = null;
    private bool _UpdatingSetup = false;
    private int _Price = 0;


    public BeanAppearance CharacterAppearence
    {
        get { return Characters[_CurrentCharacterIndex]; }
    }

    public BeanAppearance NextCharacterAppearence
    {
        get { return Characters[_NextCharacterIndex]; }
    }

    public int Price
    {
        get { return _Price; }
    }

    #endregion INTERNAL
    #endregion VARIABLES
    #region UNITY

    private void Awake()
    {
        // Working on a clone keeps edits out of the saved bean until SaveCharacter copies them
        // back.
        EditorCharacterState = GameSaveManager.Instance.CurrentBean.Clone();
        _OriginalCharacterState = EditorCharacterState.Clone();
    }

    private void Start()
    {
        // The reload runs synchronously between these two calls, so the scene loader counts it as
        // loading work.
        SceneLoader.Instance.AddToLoading();
        ReloadPlayer();
        SceneLoader.Instance.RemoveFromLoading();
    }

    #endregion UNITY

    #region HELPERS
    private void ReloadPlayer()
    {
        // The outgoing character's facing is copied so the swap does not visibly turn the
        // character around.
        bool wasFlipped = CharacterAppearence.IsFlipped();
        NextCharacterAppearence.LoadBeanState(EditorCharacterState);
        NextCharacterAppearence.SetFlipped(wasFlipped);
        NextCharacterAppearence.RebuildCharacter();


        NextCharacterAppearence.ApplyColorToSlots();

        NextCharacterAppearence.SetIdle();

        // Dressing happens on the hidden character first, and only then is it shown and the old
        // one hidden.
        SwitchToNextCharacter();
        CalculatePrice();

        // Releases atlases and other assets that lost their last reference when the previous
        // outfit was replaced.
        Resources.UnloadUnusedAssets();
    }

    #endregion HELPERS

    #region SETUP
    public void SetBodyType(string bodyType)
    {
        EditorCharacterState.AttireIDs[BeanPartData.Type.Body_Type] = bodyType;

        ReloadPlayer();
        // Taken after the reload, so later reverts of required parts return to the outfit as it
        // stands with the new body type.
        _OriginalCharacterState = EditorCharacterState.Clone();

        if (OnBodyTypeChanged != null)
        {
            OnBodyTypeChanged(bodyType);
        }
    }

    public void SetBeanState(BeanState state)
    {
        EditorCharacterState = state.Clone();
        ReloadPlayer();
    }
    #endregion SETUP

    #region SETUP

    public void UpdateSetup(BeanPartData.Type attireSlotName, BeanPartData attire, bool revertRequiredItems = false)
    {
        // prevent update when we are doing an update ()
        if (_UpdatingSetup == true)
        {
            return;
        }

        _UpdatingSetup = true;

        // You are removing this 
        if (attire == null)
        {
            EditorCharacterState.AttireIDs[attireSlotName] = "None";
            ReloadPlayer();
        }
        else
        {
            // Dont apply changes when we change to death animations
            bool isDeathAnimation = attire.PartType == BeanPartData.Type.Death_Animation;

            // dont apply changes if the parts are equal
            if (EditorCharacterState.AttireIDs.ContainsKey(attireSlotName) && EditorCharacterState.AttireIDs[attireSlotName].Equals(attire.ID))
            {
                // we are managing the required items here as well
                if (revertRequiredItems)
                {
                    // Picking the part already worn with revertRequiredItems restores the slot
                    // from the original state, or leaves it "None" when the original state has no
                    // entry for that slot.
                    EditorCharacterState.AttireIDs[attireSlotName] = "None";

                    if (_OriginalCharacterState.AttireIDs.ContainsKey(attireSlotName))
                    {
                        EditorCharacterState.AttireIDs[attireSlotName] = _OriginalCharacterState.AttireIDs[attireSlotName];
                    }

                    // dont apply changes to death animations
                    if (!isDeathAnimation)
                    {
                       ReloadPlayer();
                    }
                }
                else
                {
                    // we dont have to add the part again if it is required
                    if (!DataManager.Instance.IsPartRequired(attireSlotName))
                    {
                        // Otherwise picking the worn part again toggles it off, unless the slot is
                        // required, in which case nothing changes. Death animation entries are
                        // still written to the state but skip the reload, since LoadBeanState
                        // ignores them.
                        EditorCharacterState.AttireIDs[attireSlotName] = "None";

                        // dont apply changes to death animations
                        if (!isDeathAnimation)
                        {
                            ReloadPlayer();
                        }
                    }
                }
            }
            else
            {
                // Registers the one-shot loading handler on the next character before it is
                // dressed.
                ShowLoading(true);
                EditorCharacterState.AttireIDs[attireSlotName] = attire.ID;

                // dont apply changes to death animations
                if (!isDeathAnimation)
                {
                    ReloadPlayer();
                }
            }
        }

        _UpdatingSetup = false;
    }

    public void UpdateColor(string colorSlotName, AttireColorData newColor)
    {
        EditorCharacterState.ColorIDs[colorSlotName] = newColor.ColorID;
        // Only the shown character is recoloured; the colour id is kept in the editor state, so
        // the next reload carries it to the other character.
        CharacterAppearence.UpdateColors(EditorCharacterState.ColorIDs);
        CharacterAppearence.ApplyColorToSlots();
    }

    #endregion SETUP

    #region SAVE

    // MY REFERENCE: Save and return the character data
    public BeanState SaveCharacter()
    {
        // A clone is stored, so edits made after saving do not change the saved bean.
        GameSaveManager.Instance.CurrentBean = EditorCharacterState.Clone();
        GameSaveManager.Instance.Save();

        return GameSaveManager.Instance.CurrentBean;
    }

    #endregion SAVE

    #region HANDLERS

    public void ShowLoading(bool show)
    {
        if (!show)
        {
            NextCharacterAppearence.OnLoadingResources -= LoadingAssets;
        }
        else
        {
            // Removing before adding keeps a single subscription however often loading is shown.
            NextCharacterAppearence.OnLoadingResources -= LoadingAssets;
            NextCharacterAppearence.OnLoadingResources += LoadingAssets;
        }
    }
    public void LoadingAssets()
    {
        // The handler unsubscribes itself, so it reacts to one loading event only.
        NextCharacterAppearence.OnLoadingResources -= LoadingAssets;
    }

    #endregion HANDLERS

    #region EDITOR PUBLIC METHODS

    public void HideCharacter()
    {
        foreach (BeanAppearance item in Characters)
        {
            item.Show(false);
        }
    }

    public void ShowCharacter()
    {
        CharacterAppearence.Show(true);
    }

    public void FlipCharacter(bool flip)
    {
        foreach (BeanAppearance item in Characters)
        {
            item.SetFlipped(flip);
        }
    }

    public void SwitchToNextCharacter()
    {
        // With two characters the indices alternate: current 0 and next 1 become current 1 and
        // next 0. With one character both stay 0, so reloads redraw the visible character.
        _CurrentCharacterIndex = _NextCharacterIndex;
        _NextCharacterIndex++;

        if (_NextCharacterIndex >= Characters.Length)
        {
            _NextCharacterIndex = 0;
        }

        for (int i = 0; i < Characters.Length; i++)
        {
            Characters[i].Show(i == _CurrentCharacterIndex);
        }
    }

    #endregion EDITOR PUBLIC METHODS

    public void CalculatePrice()
    {
        int price = 0;
        foreach (var pair in EditorCharacterState.AttireIDs)
        {
            // Every non-"None" entry, body type and death animation included, is looked up and
            // priced. For example, unowned parts priced 50 and 30 give 80, and owned items add
            // nothing.
            if (pair.Value != "None")
            {
                if (!GameSaveManager.Instance.Inventory.ContainsItem(pair.Value)) // only add price to itms not owned by the player
                {
                    BeanPartData part = DataManager.Instance.FindPart(pair.Key, pair.Value);
                    price += part.PriceAmount;
                }
            }
        }

        _Price = price;
    }
}
