/*
 * Looks up display text by key for the player's language. Init maps Application.systemLanguage to
 * one of six known languages, with any other language falling back to English. It then starts a
 * coroutine that waits for the data asset bundle, parses its localization JSON and fills the
 * key-to-text dictionary from that language's column. IsLoaded becomes true only once that fill is
 * done.
 */
using UnityEngine;
using System.Collections.Generic;
using JalraTra.Core.Common;
using JalraTra.Core.AssetManagement;
using System.Collections;
using System;
using LitJson;

public class StringLocalization : Singleton<StringLocalization>
{
    private enum KnownLanguages
    {
        EN,
        FR,
        IT,
        GE,
        SP,
        JP,
    };

    private Dictionary<string, string> _StringDict;
    private KnownLanguages _CurrentLanguage;
    private bool _IsLoaded;

    public StringLocalization()
	{
        
    }

    protected override void Init() 
    {
        base.Init();

        SetLanguage(Application.systemLanguage);

        // StartCoroutine runs LoadFromAssetBundle up to its first yield at once, so _StringDict
        // exists when Init returns and lookups made before loading finishes fall back to the key.
        StartCoroutine(LoadFromAssetBundle());
	}
   
	/// <summary>
	/// Affects only a load that has not yet reached GetCurrentLanguageKey; strings already loaded
	/// are not reloaded.
	/// </summary>
	public void SetLanguage(SystemLanguage newLanguage)
	{
		_CurrentLanguage = SystemToKnownLanguage(newLanguage);
	}

    public bool IsLoaded()
    {
        return _IsLoaded;
    }

    public int NumOfStrings()
    {
        return _StringDict.Count;
    }

    public string GetString(string key)
    {
        //if the key exists the value is associated with that key
        //otherwise we are dealing with a string that does not have a localized value
        if(_StringDict.ContainsKey(key) == true)
        {
            return _StringDict[key];
        }
        return key;
    }

    public string GetStringWithIntReplacement(string key, string replaceString, int number)
    {
        string str = GetString(key);
        // Every occurrence is replaced, e.g. text "Level %n% of %n%" with "%n%" and 3 gives "Level
        // 3 of 3".
        return str.Replace(replaceString, number.ToString());
    }

    public string GetLevelString(string key)
    {
        string level = GetString("LOCALE_LEVEL");
        // key is inserted as it is, not looked up. Without a LOCALE_LEVEL entry, GetString returns
        // that literal key, which has no placeholder to replace.
        return level.Replace("%level%", key);
    }


    private IEnumerator LoadFromAssetBundle()
    {
        _StringDict = new Dictionary<string, string>();

        var dataAssetBundle = Singleton<AssetManager>.Instance.LoadAssetBundle(DataFiles.AssetBundle, AssetManager.Scope.Manual);
        while (dataAssetBundle.IsLoaded == false)
        {
            yield return null;
        }

        var localizationAsset = dataAssetBundle.LoadAsset<TextAsset>(DataFiles.LocalizationData);
        // Expects an array of rows, each holding an "id" and one column per language name from
        // GetCurrentLanguageKey.
        JsonData localizedData = JsonMapper.ToObject(localizationAsset.text);
        string currentLanguage = GetCurrentLanguageKey();

        for (int i = 0; i < localizedData.Count; i++)
        {
            JsonData key = localizedData[i]["id"];
            JsonData localizedString = localizedData[i][currentLanguage];

            // Rows whose id or text is not a JSON string are skipped without a log. Empty keys and
            // values are logged but still stored.
            if (key != null && key.IsString && localizedString != null && localizedString.IsString)
            {
                string keyString = (string)key;
                string valueString = (string)localizedString;

                if(string.IsNullOrEmpty(keyString))
                {
                    Debug.LogError("[StringLocalization] Error: value supplied with empty key.");
                }

                if(string.IsNullOrEmpty(valueString))
                {
                    Debug.LogWarning("[StringLocalization] Error: key supplied with empty value.");
                }

                // On a repeated id the first text wins, and the later one is only logged.
                if (_StringDict.ContainsKey(keyString) == false)
                {
                    _StringDict.Add(keyString, valueString);
                }
                else
                {
                    Debug.LogError("[StringLocalization] Error: found for key '" + keyString + "' the string '" + valueString + "' but already have the string '" + _StringDict[keyString] + "'");
                }
            }
        }

        _IsLoaded = true;
    }

    private KnownLanguages SystemToKnownLanguage(SystemLanguage language)
    {
        switch(language)
        {
            case SystemLanguage.French:
                return KnownLanguages.FR;
            case SystemLanguage.German:
                return KnownLanguages.GE;
            case SystemLanguage.Italian:
                return KnownLanguages.IT;
            case SystemLanguage.Spanish:
                return KnownLanguages.SP;
            case SystemLanguage.Japanese:
                return KnownLanguages.JP;
            default:
                return KnownLanguages.EN;
        }
    }

    private string GetCurrentLanguageKey()
    {
        string langKey = string.Empty;
        switch (_CurrentLanguage)
        {
            case KnownLanguages.EN:
                langKey = "englishUS";
                break;
            case KnownLanguages.FR:
                langKey = "french";
                break;
            case KnownLanguages.GE:
                langKey = "german";
                break;
            case KnownLanguages.IT:
                langKey = "italian";
                break;
            case KnownLanguages.SP:
                langKey = "spanish";
                break;
            case KnownLanguages.JP:
                langKey = "japanese";
                break;
        }
        return langKey;
    }
}
