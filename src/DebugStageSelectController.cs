/*
 * Debug panel that lets a tester choose which scenes GameSaveManager lists as available, and grant
 * money. Open spawns one toggle per entry of GameSequenceController.Scenes, checked when that
 * scene is already available. OK rewrites the available list from the checked toggles and saves
 * it, while Cancel discards the choices. Both close paths destroy the spawned toggles, so the next
 * Open starts from an empty list.
 */
using System.Collections.Generic;
using JalraTra.Core.Common;
using UnityEngine;

public class DebugStageSelectController : MonoBehaviour
{
    public GameObject spawnPrefab;
    public Transform SpawnRoot;

    private List<DebugStageSelectToggle> Toggles = new List<DebugStageSelectToggle>();

    public void Open()
    {
        gameObject.SetActive(true);
        PopulateList();
    }

    public void OnFreeMoneyPressed()
    {
        Singleton<GameSaveManager>.Instance.AwardMoney(10000);
    }

    public void OnTurnOnAllPressed()
    {
        foreach(DebugStageSelectToggle toggle in Toggles)
        {
            toggle.SetOn(true);
        }
    }

    public void OnTurnOffAllPressed()
    {
        foreach (DebugStageSelectToggle toggle in Toggles)
        {
            toggle.SetOn(false);
        }
    }

    public void OnOKPressed()
    {
        // The list is cleared and refilled in the order of GameSequenceController.Scenes, so any
        // scene without a checked toggle is dropped from it.
        Singleton<GameSaveManager>.Instance.AvailableScenes.Clear();

        foreach (DebugStageSelectToggle toggle in Toggles)
        {
            if (toggle.IsSelected() == true)
            {
                Singleton<GameSaveManager>.Instance.AvailableScenes.Add(toggle.SceneName);
            }
        }

        Singleton<GameSaveManager>.Instance.Save();

        ClearList();

        gameObject.SetActive(false);
    }

    public void OnCancelPressed()
    {
        ClearList();
        gameObject.SetActive(false);
    }

    private void ClearList()
    {
        for(int i=Toggles.Count-1; i>=0; i--)
        {
            GameObject.DestroyImmediate(Toggles[i].gameObject);
        }
        Toggles.Clear();
    }

    private void PopulateList()
    {
        // Calling Open again without OK or Cancel appends a second set of toggles, because nothing
        // clears Toggles here.
        for (int i = 0; i < GameSequenceController.Scenes.Length; i++)
        {
            string sceneName = GameSequenceController.Scenes[i];

            GameObject go = GameObject.Instantiate(spawnPrefab);
            go.transform.SetParent(SpawnRoot, false);

            DebugStageSelectToggle toggle = go.GetComponent<DebugStageSelectToggle>();
            if(toggle != null)
            {
                toggle.Setup(sceneName, Singleton<GameSaveManager>.Instance.AvailableScenes.Contains(sceneName));

                Toggles.Add(toggle);
            }
        }
    }
}
