/*
 * Creates characters from a template prefab, dresses each from a bean state, and keeps them in a
 * dictionary under a key chosen by the caller. Later calls use that key to look a character up or
 * re-dress it, and the whole set can be reset or given an action to run on each character.
 */
using JalraTra.Core.Common;
using System.Collections.Generic;
using UnityEngine;
public class BeanLoader : MonoBehaviour
{
    #region INSPECTOR VARIABLES

    // MY REFERENCE: public referecnce to main character prefab
    public BeanAppearance BeanTemplate = null;

    #endregion INSPECTOR PROPERTIES
    
    #region INTERNAL VARIABLES

    private Dictionary<string, BeanAppearance> _InstantiatedCharacters = new Dictionary<string, BeanAppearance>();
    public Dictionary<string, BeanAppearance>.KeyCollection Keys
    {
        get
        {
            return _InstantiatedCharacters.Keys;
        }
    }
    #endregion INTERNAL VARIABLES

    # region UNITY

    private void OnDestroy()
    {
    }

    #endregion UNITY
   
    #region CHARACTER CREATION

    public void InstantiateCharacter(string key, BeanState beanState, 
                                                         Transform parent, Vector3 position, Quaternion rotation)
    {
        // Instantiation
        GameObject newCharacter = GameObject.Instantiate(BeanTemplate.gameObject, position, rotation);
        // With worldPositionStays false, the position and rotation given to Instantiate end up as
        // values local to parent.
        newCharacter.transform.SetParent(parent, false);
        BeanAppearance appearanceController = newCharacter.GetComponent<BeanAppearance>();

        // LoadBeanState sets CurrentSkeleton, so a fresh clone of an unloaded template reaches
        // this branch; the character stays hidden while it is built.
        if (appearanceController.CurrentSkeleton == null)
        {
            appearanceController.Show(false);
            appearanceController.LoadBeanState(beanState);
            appearanceController.RebuildCharacter();
            appearanceController.ApplyColorToSlots();

            appearanceController.Show(true);

            Resources.UnloadUnusedAssets();
        }
        else
        {
            Debug.LogError("PrePerformanceController::InstantiateCharacter(GameSaveManager.CharacterData, Transform, Vector3, Quaternion): Character skeleton already set.");
        }
        
        // A key that is already in the dictionary makes Add throw after the new object has been
        // created, and a character that skipped loading is still registered.
        _InstantiatedCharacters.Add(key, appearanceController);
    }

    public BeanAppearance FindAppearanceControllerForCharacter(string key)
    {
        if (_InstantiatedCharacters.ContainsKey(key))
        {
            return _InstantiatedCharacters[key];
        }

        return null;
    }

    public void ChangeAppearance(string key, BeanState state)
    {
        // Unknown keys are ignored.
        if (_InstantiatedCharacters.ContainsKey(key))
        {
            BeanAppearance character = _InstantiatedCharacters[key];
            character.LoadBeanState(state);
            character.RebuildCharacter();
            character.ApplyColorToSlots();

            Resources.UnloadUnusedAssets();
        }
    }
    #endregion CHARACTER CREATION

    #region CHARACTER MANIPULATIONS  

    public void ResetCharacters()
    {        
        // Each Reset plays the idle, unflips, restores the start position and shows the character.
        ForEach(x => { x.Reset(); });
    }

    #endregion CHARACTER MANIPULATIONS

    #region HELPERS

    public void ForEach(System.Action<BeanAppearance> action)
    {
        // The action must not add or remove characters, since that changes the dictionary while it
        // is being enumerated.
        foreach (BeanAppearance item in _InstantiatedCharacters.Values)
        {
            action(item);
        }
    }

    #endregion HELPERS
}
