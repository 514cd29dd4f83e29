/*
 * Holds one piece of bean attire read from JSON: its identifiers, part category, price and
 * placement transform. LoadFromJSON fills the properties from a JsonData object, returns false
 * when a required key is missing, and uses defaults for optional keys. StringToTypeEnum maps the
 * category text onto Type, and both bundle paths derive from PartType, so they depend on a prior
 * load.
 */
using UnityEngine;
using JalraTra.Core.Common;
using LitJson;
using DG.Tweening;
using System;

public class BeanPartData
{
    /// <summary>
    /// Member order matters: BeanState creates a saved slot for each value from 1 up to but
    /// excluding All, so Hat through Shoes, declared after All, get no default slot there.
    /// </summary>
    public enum Type
    {
        None = 0,
        Body_Type,
        Hair,
        Facial_Hair,
        Eyes,
        Mouth,
        Neck_Accessories,
        Face_Accessories,
        Death_Animation,
        All,
        Hat,
        Head,
        Face,
        Body,
        Waist,
        Legs,
        Socks,
        Shoes
    }

    public const string EMPTY_ATTIRE_NAME = "None";

    /// <summary>
    /// Fallback used when priceAmount does not parse to a positive integer.
    /// </summary>
    private int _DefaultPrice = 100;

    public int _PriceAmount;

    public string ID { get; protected set; }
    public string AssetID { get; private set; }
    public Type PartType { get; private set; }
    
    public int PriceAmount
    {
        get { return _PriceAmount; }
        protected set { _PriceAmount = value; }
    }

    public bool Owned { get; set; }
    public int AlphabeticalOrder { get; set; }

    public Vector3 Offset { get; private set; }
    public Vector3 Scale { get; private set; }

    /// <summary>
    /// Gets the icon art bundle name.
    /// </summary>
    public string IconArtBundleName
    {
        // For PartType Hair this yields "BuildABean/Hair/"; the art bundle path below is built the
        // same way.
        get { return "BuildABean/" + this.PartType.ToString() + "/"; }
    }

    /// <summary>
    /// Gets the icon art name.
    /// </summary>
    public string IconID { get; private set; }

    /// <summary>
    /// Gets the art asset bundle name.
    /// </summary>
    public string ArtAssetBundleName
    {
        get { return "BuildABean/" + this.PartType.ToString() + "/"; }
    }

    /// <summary>
    /// Parses the json data and loads it into the instance.
    /// </summary>
    /// <param name="jsonData"></param>
    /// <returns></returns>
    public bool LoadFromJSON(JsonData jsonData)
    {
        string id = null;

        // ID is assigned as soon as id parses, so it stays set even when a later required key is
        // missing and the method returns false.
        if (Utils.ParseJson(jsonData, "id", out id))
        {
            this.ID = id;

            string assetID = null,
                attireType = null,
                priceAmount = string.Empty;

            if(Utils.ParseJson(jsonData, "assetID", out assetID) &&
                Utils.ParseJson(jsonData, "priceAmount", out priceAmount) &&
                Utils.ParseJson(jsonData, "attireType", out attireType))    // paid
            {
                AssetID = assetID;

                string iconID = null;
                if (Utils.ParseJson(jsonData, "iconID", out iconID))
                {
                    this.IconID = iconID;
                }
                else
                {
                    // Example: id "Hat01" with no iconID gives "Icon_Hat01".
                    this.IconID = "Icon_" + ID;
                }

                try
                {
                    // Enum.Parse is case-sensitive here and throws on null or unknown names, which
                    // the catch turns into None; numeric text also parses, so "3" becomes
                    // Facial_Hair.
                    PartType = StringToTypeEnum(attireType);
                }
                catch (System.Exception)
                {
                    PartType = Type.None;
                }

                int price = 0;
                // "250" sets 250, while "0", "-5" or "abc" all fall back to 100.
                if (int.TryParse(priceAmount, out price) && price > 0)
                {
                    this._PriceAmount = price;
                }
                else
                {
                    this._PriceAmount = this._DefaultPrice;
                }

                Vector3 position;
                // Offset defaults to no displacement and scale to unit size (1,1,1) when their
                // keys are absent.
                if (Utils.ParseJson(jsonData, "offset", out position))
                {
                    Offset = position;
                }
                else
                {
                    Offset = new Vector3(0, 0, 0);
                }

                if (Utils.ParseJson(jsonData, "scale", out position))
                {
                    Scale = position;
                }
                else
                {
                    Scale = new Vector3(1, 1, 1);
                }

                return true;
            }
        }

        return false;
    }
    
    /// <summary>
    /// Converts a string to a Type enum.
    /// </summary>
    /// <param name="type">The string.</param>
    /// <returns>Type enum parsed from the string.</returns>
    public static Type StringToTypeEnum(string type)
    {
        // Throws rather than returning None for unrecognised text, so callers that need a fallback
        // catch the exception, as LoadFromJSON does.
        return (Type)Enum.Parse(typeof(Type), type);
    }
}
