/// <summary>
/// Names of the data asset bundle, the assets loaded from it and the save file.
/// </summary>
public class DataFiles 
{
    public const string AssetBundle = "data/all";
    public const string LocalizationData = "localization";
    public const string SFXAudioData = "sfxAudio";
    public const string SaveFile = "save.json";
}
