using UnityEngine;
using JalraTra.Core.Common;
using System.Collections.Generic;
using LitJson;

public class BeanState : JsonSerializable
{
    public enum Color
    {
        Skin,
        Hair
    }

    public Dictionary<BeanPartData.Type, string> AttireIDs = new Dictionary<BeanPartData.Type, string>();
    public Dictionary<string, string> ColorIDs = new Dictionary<string, string>();

    public BeanState()
    {
        // don't add 'All', we save based on each individual part type
        for(int ii=1; ii < (int)BeanPartData.Type.All; ii++)
        {
            AttireIDs.Add((BeanPartData.Type)ii, BeanPartData.EMPTY_ATTIRE_NAME);
        }
    }

    /// <summary>
    /// Writes the Bean's Attire and Colour Choices to the JSON File.
    /// </summary>
    /// <param name="jsonWriter">The common JSON Writer</param>
    /// <returns>True, total success.</returns>
    public override bool SaveToJSON(JsonWriter jsonWriter)
    {
        // Write out the Bean's Attire names
        jsonWriter.WriteObjectStart();

        jsonWriter.WritePropertyName("parts");
        jsonWriter.WriteObjectStart();
        // Keys are written as enum names so LoadFromJSON can turn them back with StringToTypeEnum.
        foreach (KeyValuePair<BeanPartData.Type, string> pair in AttireIDs)
        {
            jsonWriter.WritePropertyName(pair.Key.ToString());
            jsonWriter.Write(pair.Value);
        }
        jsonWriter.WriteObjectEnd();

        // Write out the Bean's Colour Scheme
        jsonWriter.WritePropertyName("colors");
        jsonWriter.WriteObjectStart();
        foreach (KeyValuePair<string, string> pair in ColorIDs)
        {
            // Empty colour ids are not written; LoadFromJSON skips them in the same way.
            if (pair.Value != string.Empty)
            {
                jsonWriter.WritePropertyName(pair.Key);
                jsonWriter.Write(pair.Value);
            }
        }
        jsonWriter.WriteObjectEnd();

        jsonWriter.WriteObjectEnd();

        return true;
    }

    /// <summary>
    /// Parses the data from the JSON file to load the bean's Attires and Colour Choices.
    /// </summary>
    /// <param name="jsonData"></param>
    /// <returns></returns>
    public override bool LoadFromJSON(JsonData jsonData)
    {
        JsonData attire = jsonData["parts"];

        // The dictionary is replaced, so categories absent from the file are missing afterwards
        // instead of holding EMPTY_ATTIRE_NAME.
        this.AttireIDs = new Dictionary<BeanPartData.Type, string>();
        for (int i = 0; i < attire.Count; i++)
        {
            // The cast expects every value to be a JSON string; Keys (by position) pairs each value with
            // its property name by position.
            string attireID = (string)attire[i];

            if (!string.IsNullOrEmpty(attireID))
            {
                // An unknown category name in the file makes StringToTypeEnum throw here.
                this.AttireIDs[BeanPartData.StringToTypeEnum(new List<string>(attire.Keys)[i])] = attireID;
            }
        }

        JsonData color = jsonData["colors"];

        this.ColorIDs = new Dictionary<string, string>();
        for (int i = 0; i < color.Count; i++)
        {
            string colorID = (string)color[i];

            if (!string.IsNullOrEmpty(colorID))
            {
                // Add throws on a repeated key.
                this.ColorIDs.Add(new List<string>(color.Keys)[i], colorID);
            }
        }

        return true;
    }

    public bool HasAttire(BeanPartData attireData)
    {
        // Matches by ID in any category, not only in attireData.PartType.
        return AttireIDs.ContainsValue(attireData.ID);
    }

    /// <summary>
    /// Counts how many of the given parts are currently worn; a part listed twice is counted twice.
    /// </summary>
    public int FindAttireCount(List<BeanPartData> attireData)
    {
        int count = 0;
        for(int ii=0; ii < attireData.Count; ii++)
        {
            if (AttireIDs.ContainsValue(attireData[ii].ID))
            {
                count++;
            }
        }

        return count;
    }
}
