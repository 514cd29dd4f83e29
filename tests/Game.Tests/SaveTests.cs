/*
 * Checks that progress survives a restart. LaunchWorld restarts through Relaunch, sets the device
 * language and adds FirstLoadController, which boots the game to the splash. Tests then change
 * save.json under DataPath or PlayerPrefs, launch again, and read back what the new start loaded.
 * UtilsTests tests the JSON path parser and the local-midnight helper on their own, without a
 * world.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalraTra.Core.SceneManagement;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>A world where the game is started from scene 0, as the engine does, and can be started again.</summary>
    public abstract class LaunchWorld : World
    {
        protected LaunchWorld()
        {
            // Every test begins at the splash with the save of a fresh install.
            Launch();
        }

        /// <summary>Starts the game (again) to the splash, with what it saved and the device's language.</summary>
        protected static void Launch(SystemLanguage language = SystemLanguage.English)
        {
            Relaunch();
            // Set after Relaunch and before FirstLoadController is created, so the boot it starts
            // sees this language.
            Application.systemLanguage = language;
            new GameObject().AddComponent<FirstLoadController>();
            Assert.True(Engine.RunUntil(() => SceneManager.GetSceneByName("Splash").isLoaded && !SceneLoader.Instance.IsWorking, 5f));
        }
    }

    /// <summary>Saved progress: save.json of GameSaveManager and the PlayerPrefs of PlayerData, across starts of the game.</summary>
    public class SaveTests : LaunchWorld
    {
        string SaveFile { get { return Path.Combine(DataPath, "save.json"); } }

        [Fact]
        public void CoinsOfTheFreeCoinsVideoAreSavedAndTheNextStartHasThem()
        {
            StoreController.Instance.HandleFreeCoinsClick();
            // The free-coins button only asks the ad SDK for a video. The coins come from the
            // SDKVideoBack answer.
            Assert.Equal("SDKVideoShow", AndroidJavaObject.Calls.Last().Method);
            SDKAdaptController.instance.SDKVideoBack("AwardCoin");
            // One frame lets the save be written before the file is read.
            Engine.Frame();
            Assert.Equal(100, (int)JsonMapper.ToObject(File.ReadAllText(SaveFile))["Money"]);

            Launch();
            Assert.Equal(100, GameSaveManager.Instance.Money);
        }

        [Fact]
        public void EverySavedFieldIsReadBack_WrittenOnceAFrameInLateUpdate()
        {
            string before = File.ReadAllText(SaveFile);
            GameSaveManager save = GameSaveManager.Instance;
            save.Inventory.AddItem("Hair02");
            save.Seen.AddItem("Scarf01");
            save.AddPlaylistScene("FireScene");
            save.UnlockGame("DryerScene");
            save.HasEnteredBuildABean = true;
            save.UseBeanInGame = true;
            BeanState bean = new BeanState();
            bean.LoadFromJSON(JsonMapper.ToObject("{\"parts\":{\"Hair\":\"Hair02\"},\"colors\":{\"Skin\":\"Skin02\"}}"));
            save.CurrentBean = bean;
            // Spending zero coins leaves the balance as it is.
            save.ConsumeMoney(0, "nothing");
            // None of the changes above reach the file in the same frame. The file changes only
            // after a frame has run.
            Assert.Equal(before, File.ReadAllText(SaveFile));
            Engine.Frame();
            Assert.NotEqual(before, File.ReadAllText(SaveFile));

            Launch();
            save = GameSaveManager.Instance;
            // The default item Body01 is still owned next to the added Hair02.
            Assert.True(save.Inventory.ContainsItem("Hair02") && save.Inventory.ContainsItem("Body01"));
            Assert.True(save.Seen.ContainsItem("Scarf01"));
            Assert.Equal(new List<string> { "FireScene" }, save.AvailableScenes);
            Assert.True(save.IsGameUnlocked("DryerScene"));
            Assert.True(save.HasEnteredBuildABean && save.UseBeanInGame);
            // Parts are read back keyed by the BeanPartData.Type enum, while colours stay keyed by
            // string.
            Assert.Equal("Hair02", save.CurrentBean.AttireIDs[BeanPartData.Type.Hair]);
            Assert.Equal("Skin02", save.CurrentBean.ColorIDs["Skin"]);
        }

        [Fact]
        public void WhatASaveLacksFallsBackToTheDefaults_AFreshInstallWritesThemAtOnce()
        {
            JsonData fresh = JsonMapper.ToObject(File.ReadAllText(SaveFile));
            // A fresh install has already written its defaults: FirstSession is true, the bean's
            // body is Body01, and the inventory holds five items.
            Assert.True((bool)fresh["FirstSession"]);
            Assert.Equal("Body01", (string)fresh["CurrentBean"]["parts"]["Body_Type"]);
            Assert.Equal(5, fresh["Inventory"]["items"].Count);

            // A save holding only two fields, so every other field must fall back.
            File.WriteAllText(SaveFile, "{\"Money\": 40, \"FirstSession\": false}");
            Launch();
            GameSaveManager save = GameSaveManager.Instance;
            Assert.Equal(40, save.Money);
            Assert.False(save.IsFirstSession);
            // Assert.Same shows the missing bean falls back to DataManager's default bean object
            // itself.
            Assert.Same(DataManager.Instance.DefaultBean, save.CurrentBean);
            Assert.True(save.Inventory.ContainsItem("Death01"));
            // The fallback bean is written back into the file at once.
            Assert.Equal("Body01", (string)JsonMapper.ToObject(File.ReadAllText(SaveFile))["CurrentBean"]["parts"]["Body_Type"]);
        }

        [Fact]
        public void PlayerPrefsKeepTheHighScoreAndUnlocks_APendingUnlockHoldsTheNextUntilSeen()
        {
            PlayerData data = PlayerData.Instance;
            // SetHighScore returns true for a new best score. A score of 50 raises the unlock
            // level to 1 and flags new things and a new character on the title.
            Assert.True(data.SetHighScore(50));
            Assert.Equal(1, data.GetUnlockLevel());
            Assert.True(data.GetHasNewThingsOnTitle() && data.GetHasNewCharacterOnTitle());
            // An equal score is not a new best, so the call returns false and the unlock level
            // stays the same.
            Assert.False(data.SetHighScore(50));
            Assert.Equal(1, data.GetUnlockLevel());
            data.ToggleSound(false);

            Launch();
            data = PlayerData.Instance;
            Assert.Equal(50, data.GetHighScore());
            Assert.True(data.GetHasNewThingsOnTitle());
            // The sound switched off before the launch stays off: the listener volume is 0.
            Assert.Equal(0f, AudioListener.volume);
            data.SetHasSeenNewThings();
            data.SetUnlockLevel(4);
            data.SetHighScore(800);
            // Once the pending unlock is marked seen, the unlock level is set to 4 and then a
            // score of 800 raises it to 5. The new-video flag is raised and the character flag is
            // cleared.
            Assert.Equal(5, data.GetUnlockLevel());
            Assert.True(data.GetHasNewVideoOnTitle() && !data.GetHasNewCharacterOnTitle());
        }
    }

    /// <summary>The framework's JSON and time helpers that the save and data loads use.</summary>
    public class UtilsTests
    {
        [Fact]
        public void APathThroughAValueThatHoldsNoKeysIsNotFound()
        {
            JsonData data = JsonMapper.ToObject("{\"money\": 5, \"bean\": null, \"items\": [1]}");
            string found;
            // A path that runs through a number, a null or an array finds nothing, because none of
            // these holds keys.
            Assert.False(JalraTra.Core.Common.Utils.ParseJson(data, "money/id", out found));
            Assert.False(JalraTra.Core.Common.Utils.ParseJson(data, "bean/id", out found));
            Assert.False(JalraTra.Core.Common.Utils.ParseJson(data, "items/id", out found));
        }

        [Fact]
        public void ALongFieldHoldingASmallNumberIsRead()
        {
            long value;
            // The long overload reads a small integer such as 42.
            Assert.True(JalraTra.Core.Common.Utils.ParseJson(JsonMapper.ToObject("{\"time\": 42}"), "time", out value));
            Assert.Equal(42L, value);
        }

        [Fact]
        public void TheNextLocalMidnightIsStillToCome_AnHourBeforeUtcMidnightEastOfUtc()
        {
            // 23:30 UTC is 00:30 at UTC+1: the next local midnight is 23:00 UTC the next day.
            Assert.Equal(86400L + 82800L, JalraTra.Core.Common.Utils.NextLocalMidnight(84600, 1));
        }
    }
}
