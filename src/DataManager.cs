/*
 * Loads the game's data from Resources JSON files. The attire parts are grouped by type and also
 * collected in an All list, which is handed to StoreController. The skin and hair colors are keyed
 * by color ID, and the default character and the default inventory are also loaded. Init calls
 * LoadGameData once. The lookup methods search the groups that LoadGameData builds, so they only
 * find parts after it has run.
 */
using UnityEngine;
using UnityEngine.UI;
using JalraTra.Core.Common;
using LitJson;
using System;
using System.Collections.Generic;

public class DataManager : Singleton<DataManager> {
    public bool DataProcessed { get; private set; }

    /// <summary>
    /// Each part appears twice: once in its own type's list and once in the All list.
    /// </summary>
    public Dictionary<BeanPartData.Type, List<BeanPartData>> PartCollection = new Dictionary<BeanPartData.Type, List<BeanPartData>>();
    /// <summary>
    /// Maps a color group ("Skin" or "Hair") to its colors, keyed by ColorID.
    /// </summary>
    public Dictionary<string, Dictionary<string, AttireColorData>> AttireColorCollection = new Dictionary<string, Dictionary<string, AttireColorData>>();
    
    public BeanState DefaultBean;
    
    /// <summary>
    /// Not cleared when data is reloaded; because it is a HashSet, reloading does not add duplicate
    /// entries.
    /// </summary>
    private HashSet< string > _DefaultInventory = new HashSet< string > ();
    public HashSet< string > DefaultInventory => _DefaultInventory;
    public List< string > DefaultStickers;

    protected override void Init() {
        base.Init();
        LoadGameData();
    }

    public void LoadGameData() {
        PartCollection.Clear();
        // The All list is created first so that every loaded part can be added to it.
        PartCollection.Add(BeanPartData.Type.All, new List<BeanPartData>());

        AttireColorCollection.Clear();
        
        TextAsset jsonData = Resources.Load<TextAsset>("BuildABean/Attire");

        JsonData parsedData = JsonMapper.ToObject(jsonData.text);

        JsonData attireCollection = parsedData["Attire"];
        BeanPartData part;

        for(int i = 0; i < attireCollection.Count; i++) {
            part = new BeanPartData();
            // Parts whose LoadFromJSON returns false are left out of every list.
            if(part.LoadFromJSON(attireCollection[i])) {
                if(!PartCollection.ContainsKey(part.PartType)) {
                    PartCollection.Add(part.PartType, new List<BeanPartData>());
                }

                PartCollection[part.PartType].Add(part);
                PartCollection[BeanPartData.Type.All].Add(part);
            }
        }

        StoreController.AllListData = PartCollection[BeanPartData.Type.All];



        jsonData = Resources.Load<TextAsset>("BuildABean/Colors");
        parsedData = JsonMapper.ToObject(jsonData.text);
        ParseColors(parsedData);

        jsonData = Resources.Load<TextAsset>("BuildABean/DefaultCharacterState");
        parsedData = JsonMapper.ToObject(jsonData.text);
        DefaultBean = new BeanState();
        DefaultBean.LoadFromJSON(parsedData);

        jsonData = Resources.Load<TextAsset>("DefaultInventory");
        parsedData = JsonMapper.ToObject(jsonData.text);
        ParseDefaultInventory(parsedData);
    }

    /// <summary>
    /// IDs are compared as strings, so "10" sorts before "9".
    /// </summary>
    public virtual void SortAttire() {
        foreach(List<BeanPartData> list in PartCollection.Values) {
            list.Sort(
                (BeanPartData a, BeanPartData b) => {
                return a.ID.CompareTo(b.ID);
            }
            );
        }
    }

    public BeanPartData FindPart(BeanPartData.Type type, string ID) {
        // "None" means no part is chosen, so null is returned without searching.
        if(ID == "None") {
            return null;
        }

        // Uses a linear search; an unknown type or ID returns null.
        if(PartCollection.ContainsKey(type)) {
            List<BeanPartData> parts = PartCollection[type];
            foreach(BeanPartData p in parts) {
                if(p.ID == ID) {
                    return p;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Searches the All list, so the part can be of any type.
    /// </summary>
    public BeanPartData FindPart(string ID) {
        if(ID == "None") {
            return null;
        }

        foreach(BeanPartData p in PartCollection[BeanPartData.Type.All]) {
            if(p.ID == ID) {
                return p;
            }
        }

        return null;
    }

    void ParseColors(JsonData json) {
        // Only these two groups are read; any other key in the colors file is ignored.
        string[] colorNames = new string[] { "Skin", "Hair" };

        foreach(string colorName in colorNames) {
            Dictionary<string, AttireColorData> list;
            if(AttireColorCollection.ContainsKey(colorName)) {
                list = AttireColorCollection[colorName];
            } else {
                list = new Dictionary<string, AttireColorData>();
                AttireColorCollection.Add(colorName, list);
            }

            JsonData data;
            // A group is read only when GetJsonData reports that the key is present.
            if(JalraTraHelpers.GetJsonData(json, colorName, out data)) {
                for(int k = 0; k < data.Count; k++) {
                    JsonData colorData = data[k];
                    AttireColorData color = new AttireColorData();
                    color.AttireColorType = colorName;

                    if(color.LoadFromJson(colorData)) {

                        // If the same ColorID appears twice, the later entry replaces the earlier
                        // one.
                        if(list.ContainsKey(color.ColorID)) {
                            list[color.ColorID] = color;
                        } else {
                            list.Add(color.ColorID, color);
                        }
                    }


                }
            }
        }
    }

    /// <summary>
    /// These four types are optional; every other type must have a part.
    /// </summary>
    public bool IsPartRequired(BeanPartData.Type partType) {
        return !(partType == BeanPartData.Type.Face_Accessories || partType == BeanPartData.Type.Neck_Accessories
               || partType == BeanPartData.Type.Facial_Hair || partType == BeanPartData.Type.Hair);
    }

    /// <summary>
    /// Each entry in the items array is added as a string.
    /// </summary>
    void ParseDefaultInventory(JsonData jsonData) {
        JsonData items = jsonData["items"];

        for(int i=0;i<items.Count;i++) {
            _DefaultInventory.Add((string)items[i]);
        }
    }
}
