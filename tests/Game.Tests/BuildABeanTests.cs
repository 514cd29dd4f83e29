/*
 * Drives the Build-a-Bean editor through whole player flows: picking parts and colours, buying
 * with coins, the ad discount, sticker capture and going back to Main with the saved bean. Open
 * loads Main, grants coins and asks Main for the editor. Reopened then waits for a new editor
 * instance, which also covers the editor reloading itself, and stores it in Editor. The helpers
 * act through clicks that each run two frames, and they read private fields by reflection where
 * the game offers no property.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using JalraTra.Core.SceneManagement;
using LitJson;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Build-a-Bean, opened by Main's button handler, on the data shipped under Resources/BuildABean.</summary>
    public class BuildABeanTests : World
    {
        BuildABeanController Editor;

        void Open(ulong coins = 0)
        {
            SceneLoader.Instance.LoadScene("Main");
            Assert.True(Engine.RunUntil(() => !SceneLoader.Instance.IsWorking, 5f));
            GameSaveManager.Instance.AwardMoney(coins);
            MainController.instance.ShowBuildABean();
            Reopened();
        }

        void Reopened()
        {
            BuildABeanController before = Editor;
            // Comparing with the previous instance stops the wait from ending on the old editor
            // while its reload is still pending.
            Assert.True(Engine.RunUntil(() => BuildABeanController.buildInstance != before && BuildABeanController.buildInstance != null && !SceneLoader.Instance.IsWorking, 5f));
            Editor = BuildABeanController.buildInstance;
            Engine.Frames(2);
        }

        void Click(GameObject button)
        {
            Engine.Click(button);
            Engine.Frames(2);
        }

        void Tab(int index) { Click(Editor.PartTabController.Pages[index].gameObject); }

        /// <summary>The parts the list shows, in its order.</summary>
        string[] Listed() { return Editor.ElementSpawner.ContentParent.gameObject.GetComponentsInChildren<BeanPartDataContainer>().Select(x => x.Data.ID).ToArray(); }

        /// <summary>
        /// Hidden spawned elements are skipped, so only an entry the list shows is clicked.
        /// </summary>
        BeanPartDataElement Element(string id) { return Editor.ElementSpawner.SpawnedElements.First(e => e.gameObject.activeInHierarchy && e.Data.ID == id); }

        void Pick(string id) { Click(Element(id).gameObject); }

        BeanAppearance Bean { get { return Editor.BeanEditor.CharacterAppearence; } }

        /// <summary>
        /// Reads a private instance field by name. If the name is misspelt, GetField returns null
        /// and the GetValue call throws.
        /// </summary>
        static object Field(object target, string name) { return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target); }

        void Buy(string button = "_BuyButton")
        {
            Click(Editor.BuyButton.gameObject);
            // Clicks the named private button on whichever purchase popup opened, the multi-part
            // one or the single one.
            Click((GameObject)Field(Editor.BuyMultiple.IsOpen ? (object)Editor.BuyMultiple : Editor.BuySingle, button));
        }

        static string Answer() { return ((TMPro.TMP_Text)Field(BasicAnswerPopup.Instance, "_TitleText")).text; }

        [Fact]
        public void APickedPartAndColourChangeTheBean_BoughtAndDoneItIsKeptAndDancesOnMain()
        {
            Open(1000);
            Tab(1);
            Pick("Hair02");
            // The bean wears the picked hair plus the eyes and mouth it already had, in the
            // setup's order.
            Assert.Equal(new[] { "Hair02", "Eyes01", "Mouth01" }, Bean.CurrentSetup.Values.Select(p => p.ID));
            // Hair02 costs 150 coins, so buying it below leaves 1000 − 150 = 850.
            Assert.Equal("150", Editor.BuyButtonText.text);
            // A swatch's button calls its handler.
            Object.FindObjectsOfType<ColorButton>().Single(b => b.Data.ColorID == "HairColor02").HandleButtonClick();
            Assert.Equal("HairColor02", Bean.HairColor.ColorID);
            Buy();
            Assert.Equal(850, GameSaveManager.Instance.Money);
            Click(Editor.DoneButton.gameObject);

            Assert.True(Engine.RunUntil(() => SceneLoader.Instance.CurrentScene.SceneName == "Main" && !SceneLoader.Instance.IsWorking, 5f));
            BeanAppearance dancer = MainController.instance.BuildABeanDancer;
            Assert.True(dancer.gameObject.activeInHierarchy && dancer.Animation.loop);
            Assert.Equal("Hair02", dancer.BeanState.AttireIDs[BeanPartData.Type.Hair]);
            Assert.Equal("HairColor02", dancer.HairColor.ColorID);
            JsonData save = JsonMapper.ToObject(File.ReadAllText(Path.Combine(DataPath, "save.json")));
            Assert.Equal("Hair02", (string)save["CurrentBean"]["parts"]["Hair"]);
            Assert.Contains("Hair02", save["Inventory"].ToJson());
        }

        [Fact]
        public void TabsListTheirTypesOwnedFirst_AWornOptionalPartComesOff_ARequiredOneStays_BodyTypeAndDeathAnimationPlayOnTheSkeleton()
        {
            Open();
            Assert.Equal(new[] { "Body01", "Body02" }, Listed());
            Pick("Body02");
            Assert.Equal("Body02_SkeletonData", Bean.Animation.skeletonDataAsset.name);
            Tab(1);
            Pick("Hair01");
            // Picking the hair that is already worn takes it off: the state records None and the
            // setup drops the Hair slot.
            Assert.Equal("None", Editor.BeanEditor.EditorCharacterState.AttireIDs[BeanPartData.Type.Hair]);
            Assert.DoesNotContain(BeanPartData.Type.Hair, Bean.CurrentSetup.Keys);
            Tab(2);
            Assert.Equal(new[] { "Eyes01", "Mouth01", "Eyes02", "Mouth02", "Scarf01", "Glasses01" }, Listed());
            Pick("Eyes01");
            Assert.Equal("Eyes01", Bean.CurrentSetup[BeanPartData.Type.Eyes].ID);
            Tab(3);
            Pick("Death02");
            Assert.Equal("Death02", Bean.Animation.AnimationName);
            Assert.Equal(new Vector3(1.2f, 1.2f, 1f), Bean.transform.localScale);
            Assert.Equal(new Vector3(0f, 0.5f, 0f), Bean.transform.localPosition);
            Assert.Equal(700, Editor.BeanEditor.Price);
            // Within 1.1 seconds the death animation gives way to Idle, and the play button shows.
            Engine.Seconds(1.1f);
            Assert.Equal("Idle", Bean.Animation.AnimationName);
            Assert.True(Editor.PlayButton.activeSelf);
        }

        [Fact]
        public void SeveralPartsAreBoughtInOneCharge_TooFewCoinsAreRefused_RemoveRevertsThePart()
        {
            Open(300);
            Tab(1);
            Pick("Hair02");
            Tab(2);
            Pick("Eyes02");
            Buy();
            // Hair02 and Eyes02 together cost 270, taken in one charge that leaves 300 − 270 = 30.
            Assert.Equal(30, GameSaveManager.Instance.Money);
            Assert.True(GameSaveManager.Instance.Inventory.ContainsItem("Hair02") && GameSaveManager.Instance.Inventory.ContainsItem("Eyes02"));

            Tab(1);
            Pick("Hair03");
            // With 30 coins Hair03 can't be bought, so the answer popup reports the failure and
            // neither money nor inventory changes.
            Buy();
            Assert.Equal("购买失败！", Answer());
            Assert.Equal(30, GameSaveManager.Instance.Money);
            Assert.False(GameSaveManager.Instance.Inventory.ContainsItem("Hair03"));
            BasicAnswerPopup.Instance.HandleCenterButtonClick();
            Engine.Frames(2);
            // After the popup is dismissed, the remove button on the purchase popup puts the
            // unowned hair back to Hair01.
            Buy("_RemoveButton");
            Assert.Equal("Hair01", Bean.CurrentSetup[BeanPartData.Type.Hair].ID);
            Assert.True(Editor.DoneButton.gameObject.activeSelf);
        }

        [Fact]
        public void TheAdsAnswerToTheDiscountVideoLowersThePriceForGood()
        {
            // 132 coins fall short of Hair02's price of 150, so the discount is needed.
            Open(132);
            Tab(1);
            Pick("Hair02");
            Click(Editor.BuyButton.gameObject);
            Click(Editor.ShowVideoButton);
            // The newest call recorded for the Android side must end with the discount video
            // request.
            Assert.EndsWith("SDKVideoShow(DisCount)", AndroidJavaObject.Calls.Last().ToString());
            Engine.Seconds(1f);
            Assert.True(Editor.BuySingle.IsOpen);

            // Simulates the ad SDK's reply. The editor reloads, so Reopened must catch the new
            // instance before any tab is clicked.
            SDKAdaptController.instance.SDKVideoBack("DisCount");
            Reopened();
            Tab(1);
            // The discounted price equals the 132 coins, so the purchase below leaves exactly 0
            // and the video offer disappears.
            Assert.Equal("132", Element("Hair02").PriceText.text);
            Pick("Hair02");
            Buy();
            Assert.False(Editor.ShowVideoButton.activeSelf);
            Assert.Equal(0, GameSaveManager.Instance.Money);
        }

        [Fact]
        public void CreateStickerHandsTheRecordedFramesToTheStickerMakerAndWritesAThumbnail()
        {
            Open();
            Click(Editor.CreateStickerButton.gameObject);
            Assert.True(Editor.RecordingOverlay.activeSelf);
            Assert.Equal("Death01", Bean.Animation.AnimationName);

            Assert.True(Engine.RunUntil(() => !Editor.RecordingOverlay.activeSelf, 3f));
            // The arguments are: [0] the persistent data path, [1] the frame count, [2] every
            // frame's bytes joined, [3] each frame's byte length, and [4] the time per frame, 1/24
            // of a second.
            object[] call = AndroidJavaObject.Calls.Single(c => c.Method == "createStickerGIF").Arguments;
            int[] lengths = (int[])call[3];
            Assert.Equal(new object[] { Application.persistentDataPath, lengths.Length, 1f / 24 }, new[] { call[0], call[1], call[4] });
            Assert.InRange(lengths.Length, 18, 24);
            Assert.Equal(((byte[])call[2]).Length, lengths.Sum());
            byte[] thumbnail = File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Thumbnails", "BeanSticker"));
            // The thumbnail must be exactly the first frame, which is the first lengths[0] bytes
            // of the joined array.
            Assert.Equal(((byte[])call[2]).Take(lengths[0]), thumbnail);
            Assert.Equal("Idle", Bean.Animation.AnimationName);
        }

        [Fact]
        public void AStickerWaitsTillEveryWornPartIsOwned()
        {
            Open();
            Tab(1);
            Pick("Hair02");
            Click(Editor.CreateStickerButton.gameObject);
            // Hair02 is worn but not owned, so the popup answers instead of recording starting. No
            // sticker call is made even after 1.5 seconds.
            Assert.Equal("Unowned Items", Answer());
            Engine.Seconds(1.5f);
            Assert.DoesNotContain(AndroidJavaObject.Calls, c => c.Method == "createStickerGIF");
        }

        [Fact]
        public void ABeanTurnedBackIntoItsStateReloadsWithItsBodyTypeAndDeathAnimation()
        {
            Open();
            Pick("Body02");
            BeanState state = Bean.ConvertToCharacterState();
            Assert.Equal("Death01", state.AttireIDs[BeanPartData.Type.Death_Animation]);
            Bean.LoadBeanState(state);
            Assert.Equal("Body02", Bean.BodyType);
        }

        [Fact]
        public void APartTappedWhileTheSavedBeanFadesOutIsNotKept()
        {
            Open();
            // The part is picked after Done, while the editor is leaving. The bean shown on Main
            // must still be the saved Body01 one.
            Click(Editor.DoneButton.gameObject);
            Pick("Body02");
            Assert.True(Engine.RunUntil(() => SceneLoader.Instance.CurrentScene.SceneName == "Main" && !SceneLoader.Instance.IsWorking, 5f));
            Assert.Equal("Body01", MainController.instance.BuildABeanDancer.BodyType);
        }

        [Fact]
        public void TwoDeathAnimationsPlayedBackToBackCompleteOnce()
        {
            Open();
            int completed = 0;
            Bean.OnAnimationCompleted += b => completed++;
            // The second death animation replaces the first at once, and the completion event must
            // fire only once for the pair.
            Bean.PlayAnimation("Death01", false);
            Bean.PlayAnimation("Death02", false);
            Engine.Seconds(1.5f);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void KillingTheBeansColourTweenStopsEveryChannel()
        {
            Open();
            // The tween toward black is killed at once, so the skeleton's green channel must still
            // be 1 after the tween's one-second length.
            Bean.TweenColor(Color.black, 1f).Kill(false);
            Engine.Seconds(1.1f);
            Assert.Equal(1f, Bean.Animation.Skeleton.G);
        }

        [Fact]
        public void TheStickerCaptureSavesItsFramesIntoANewFolder_AndFreesTheRenderTargetsAndFramesItIsDoneWith()
        {
            Open();
            Click(Editor.CreateStickerButton.gameObject);
            FrameCapturer capture = Editor.CaptureCamera;
            RenderTexture target = capture.Camera.targetTexture;
            Texture2D frame = capture.Frames[0];
            // Frame files are named by the prefix and a two-digit index, so the first one is
            // Bean00.png in the new Frames folder.
            capture.SaveFrames("Frames", "Bean");
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Frames", "Bean00.png")));
            Assert.True(Engine.RunUntil(() => !Editor.RecordingOverlay.activeSelf, 3f));
            Engine.Frames(1);
            // Unity's == reports a destroyed object as null, so these checks pass only if the
            // capture destroyed both.
            Assert.True(target == null, "render target kept");
            Assert.True(frame == null, "frame kept");
        }
    }
}
