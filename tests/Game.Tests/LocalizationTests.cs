/*
 * Checks that StringLocalization loads its table at start and answers in the device's language,
 * chosen per launch with Launch. An unknown language falls back to English, and an unknown key
 * comes back unchanged. Loaded waits up to 1 s for the table and returns the instance.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>StringLocalization: the table "localization" of the bundle "data/all", in the device's language.</summary>
    public class LocalizationTests : LaunchWorld
    {
        static StringLocalization Loaded()
        {
            Assert.True(Engine.RunUntil(() => StringLocalization.Instance.IsLoaded(), 1f));
            return StringLocalization.Instance;
        }

        [Fact]
        public void TheStartLoadsTheTableAndGivesTheLoadingScreensTipAndLabels()
        {
            StringLocalization strings = Loaded();
            Assert.Equal("Tip: every game gets faster as your score goes up.", strings.GetString("loadingscreen_tip_text"));
            Assert.Equal("Downloading...", strings.GetString("string_LoadingScreen_Downloading"));
            // GetLevelString turns a number into a level label.
            Assert.Equal("Level 3", strings.GetLevelString("3"));
        }

        [Fact]
        public void TheDevicesLanguageChoosesTheColumn_AnUnknownOneFallsBackToEnglish_AnUnknownKeyIsItself()
        {
            Launch(SystemLanguage.French);
            Assert.Equal("Niveau 3", Loaded().GetLevelString("3"));
            // A key missing from the table comes back as the key itself.
            Assert.Equal("loadingscreen_tip_text_7", StringLocalization.Instance.GetString("loadingscreen_tip_text_7"));

            Launch(SystemLanguage.Chinese);
            // Chinese has no column of its own, so the English text comes back.
            Assert.Equal("Downloading...", Loaded().GetString("string_LoadingScreen_Downloading"));
        }
    }
}
