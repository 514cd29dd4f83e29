/*
 * Keeps the player's saved progress in memory and mirrors it to save.json under
 * Application.persistentDataPath. That progress covers coins, the first-session flag, the
 * free-coin video count and time, the current bean, inventory, seen items, playlist and purchased
 * scenes, and the What's New flag. Init picks the holiday state from the local date, then LoadData
 * reads the file or fills in defaults. Nothing writes to disk directly: Save only raises a flag,
 * and LateUpdate turns that flag into at most one SaveData write per frame. ItemList supplies the
 * set-backed lists that are stored as nested JSON objects.
 */
using System;
using JalraTra.Core.Common;
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using System.IO;
using System.Text;



    public class GameSaveManager : Singleton<GameSaveManager>
    {
        
        public class UserState
        {
            public int CurrencyToAward;
            public int MaxDailyAds;
            public int MaxDailyShares;
        }

        /// <summary>
        /// A named set of string ids serialized as an object with a type string and an items array;
        /// it is backed by a HashSet, so adding an id twice keeps one copy and items are written in
        /// the set's enumeration order.
        /// </summary>
        public class ItemList : JsonSerializable
        {
            public string Type = string.Empty;
            protected HashSet<string> _Items = new HashSet<string>();

            public ItemList() { }

            public ItemList(string type)
            {
                Type = type;
            }

            public int Count { get { return _Items.Count; } }

            /// <summary>
            /// Succeeds only when both the items array and the type string are present, and only
            /// then replaces the old contents; otherwise the set is left untouched and false is
            /// returned.
            /// </summary>
            public override bool LoadFromJSON(JsonData jsonData)
            {
                JsonData items = null;
                string type = null;

                if (Utils.GetJsonData(jsonData, "items", out items) && Utils.ParseJson(jsonData, "type", out type))
                {
                    Type = type;

                    _Items.Clear();
                    for (int i = 0; i < items.Count; i++)
                    {
                        _Items.Add((string)items[i]);
                    }
                    return true;
                }
                return false;
            }

            /// <summary>
            /// Writes a complete JSON object, so the caller must already have written the property
            /// name it belongs to, as SaveData does for Inventory and Seen.
            /// </summary>
            public override bool SaveToJSON(JsonWriter jsonWriter)
            {
                jsonWriter.WriteObjectStart();
                jsonWriter.WritePropertyName("type");
                jsonWriter.Write(Type);
                jsonWriter.WritePropertyName("items");
                jsonWriter.WriteArrayStart();

                foreach (string item in _Items)
                {
                    jsonWriter.Write(item);
                }

                jsonWriter.WriteArrayEnd();
                jsonWriter.WriteObjectEnd();

                return true;
            }

            public virtual void AddItem(string id)
            {
                _Items.Add(id);
            }

            public virtual bool ContainsItem(string id)
            {
                return _Items.Contains(id);
            }

            /// <summary>
            /// Only requests a deferred write of the whole save through the manager; nothing
            /// reaches disk until the manager's next LateUpdate.
            /// </summary>
            public void Save() { Singleton<GameSaveManager>.Instance.Save(); }
        }

        /// <summary>
        /// Scene names granted as purchased when no save file exists or the save has no
        /// PurchasedGames entry.
        /// </summary>
        public List<string> DefaultPlaylistGames = new List<string>();

        private long _Money;

        private bool _FirstSession = true;
        private bool _HasEnteredBuildABean;

        /// <summary>
        /// Dirty flag set by Save and cleared by LateUpdate, letting many changes in one frame
        /// share a single file write.
        /// </summary>
        private bool _ShouldSave;
        /// <summary>
        /// Bucket in the range 0 to 99, drawn by SetFirstSession and persisted with the save.
        /// </summary>
        private int _ABTestingID;

        // How many times we've watched a video today
        private int _FreeMoneyCount;
        // The Unix TS of the last successful fetch
        private int _LastFreeMoneyTime;

        private BeanState _CurrentBean;

        public long Money { get { return _Money; } }

        public int FreeMoneyCount { get { return _FreeMoneyCount; } }
        public int LastFreeMoneyTime { get { return _LastFreeMoneyTime; } }

        public bool IsDataLoaded { get; private set; }

        private bool _UseBeanInGame;

        public bool UseBeanInGame
        {
            get { return _UseBeanInGame; }
            set { _UseBeanInGame = value; }
        }

        public bool ShowWhatsNew { get; set; }

        public WhatsNewHolidayState HolidayState { get; private set; }

        public enum WhatsNewHolidayState
        {
            Inactive,
            Active
        }

        /// <summary>
        /// Purchase state lives in PlayerPrefs, not in save.json; a missing key or a value of zero
        /// or less counts as not purchased.
        /// </summary>
        public bool HasRemovedAds
        {
            get { return (PlayerPrefs.HasKey("Purchased:DWTD_IAP_REMOVE_ADS") && PlayerPrefs.GetInt("Purchased:DWTD_IAP_REMOVE_ADS") > 0); }
        }

        /// <summary>
        /// Same PlayerPrefs rule as HasRemovedAds, under the coin doubler key.
        /// </summary>
        public bool HasCoinDoubler
        {
            get { return (PlayerPrefs.HasKey("Purchased:DWTD_IAP_COIN_DOUBLER") && PlayerPrefs.GetInt("Purchased:DWTD_IAP_COIN_DOUBLER") > 0); }
        }

        public bool IsFirstSession
        {
            get { return _FirstSession; }
        }

        public bool HasEnteredBuildABean
        {
            get { return _HasEnteredBuildABean; }
            set { _HasEnteredBuildABean = value; }
        }

        public BeanState CurrentBean
        {
            get { return _CurrentBean; }
            set { _CurrentBean = value; }
        }

        private ItemList _Inventory = new ItemList("Inventory");
        public ItemList Inventory
        {
            get { return _Inventory; }
            private set { _Inventory = value; }
        }

        private ItemList _SeenItems = new ItemList("Seen");
        public ItemList Seen
        {
            get { return _SeenItems; }
            private set { _SeenItems = value; }
        }

        private List<string> _AvailableScenes = new List<string>();
        public List<string> AvailableScenes
        {
            get { return _AvailableScenes; }
            set { _AvailableScenes = value; }
        }

        private List<string> _PurchasedGames = new List<string>();
        public List<string> PurchasedGames { get { return _PurchasedGames; } }

        /// <summary>
        /// The holiday window uses the local clock: all of March plus April 1 to 13 are active, so
        /// April 14 is the first inactive day. It must be set before LoadData, which reads the
        /// saved ShowWhatsNew only while active; ShowWhatsNew starts true only inside the window.
        /// </summary>
        protected override void Init()
        {
            base.Init();

            _Money = 0;

            if (DateTime.Now.Month == 3 || (DateTime.Now.Month == 4 && DateTime.Now.Day < 14))
            {
                HolidayState = WhatsNewHolidayState.Active;
            }
            else
            {
                HolidayState = WhatsNewHolidayState.Inactive;
            }

            ShowWhatsNew = (HolidayState == WhatsNewHolidayState.Active);

            LoadData();
        }

        /// <summary>
        /// Overridden with an empty body, so base.OnDestroy is not called.
        /// </summary>
        protected override void OnDestroy() { }

        /// <summary>
        /// Runs after every Update, so all Save calls made during a frame collapse into one
        /// SaveData call; the flag is cleared before writing.
        /// </summary>
        private void LateUpdate()
        {
            if (_ShouldSave)
            {
                _ShouldSave = false;
                SaveData();
            }
        }

        /// <summary>
        /// Keys absent from the file leave their fields unchanged, except where a default source
        /// exists: CurrentBean falls back to DataManager.DefaultBean, Inventory to
        /// LoadDefaultInventory, and PurchasedGames to DefaultPlaylistGames. Both branches end with
        /// Save, so the next LateUpdate rewrites save.json from the merged state, and IsDataLoaded
        /// turns true only after loading finishes.
        /// </summary>
        public void LoadData()
        {
            string filename = Application.persistentDataPath + "/save.json";

            if (File.Exists(filename))
            {
                string jsonString = File.ReadAllText(filename);
                JsonData jsonData = JsonMapper.ToObject(jsonString);

                JsonData moneyData = null;
                if (Utils.GetJsonData(jsonData, "Money", out moneyData))
                {
                    // LitJson stores numbers that fit in an int as int and larger ones as long, so
                    // both shapes are accepted; for example, 500 arrives as an int and 5000000000
                    // as a long.
                    _Money = moneyData.IsLong ? (long)moneyData : (int)moneyData;
                }

                bool first = false;
				if (Utils.ParseJson(jsonData, "FirstSession", out first))
                {
                    _FirstSession = first;
                }

                bool enteredBuildABean = false;
                if (Utils.ParseJson(jsonData, "HasEnteredBuildABean", out enteredBuildABean))
                {
                    _HasEnteredBuildABean = enteredBuildABean;
                }

                int abTestID = -1;
                if (Utils.ParseJson(jsonData, "ABTestingID", out abTestID))
                {
                    _ABTestingID = abTestID;
                }

                int freeMoneyCount = 0;
                if (Utils.ParseJson(jsonData, "FreeMoneyCount", out freeMoneyCount))
                {
                    _FreeMoneyCount = freeMoneyCount;
                }

                int lastFreeMoneyTime = 0;
                if (Utils.ParseJson(jsonData, "LastFreeMoneyTime", out lastFreeMoneyTime))
                {
                    _LastFreeMoneyTime = lastFreeMoneyTime;
                }

                JsonData currentBeanData;
                // A missing CurrentBean key and a bean that fails to load both end with the
                // default bean, so _CurrentBean is assigned on every path before SaveData
                // serializes it.
                if (Utils.GetJsonData(jsonData, "CurrentBean", out currentBeanData))
                {
                    _CurrentBean = new BeanState();
                    if (!_CurrentBean.LoadFromJSON(currentBeanData))
                    {
                        // If for any reason we fail to load the current bean, use the default one.
                        // This could be because the assets no longer exist or some bean data is corrupt.
                        _CurrentBean = Singleton<DataManager>.Instance.DefaultBean;
                    }
                }
                else
                {
                    _CurrentBean = Singleton<DataManager>.Instance.DefaultBean;
                }

                bool useBeanInGame = false;

                if (Utils.ParseJson(jsonData, "UseBeanInGame", out useBeanInGame))
                {
                    UseBeanInGame = useBeanInGame;
                }



                if (Utils.ParseJson(jsonData, "LastFreeMoneyTime", out lastFreeMoneyTime))
                {
                    _LastFreeMoneyTime = lastFreeMoneyTime;
                }

                JsonData inventoryData = null;
                // When the key is present but malformed, the set keeps its current contents,
                // because ItemList.LoadFromJSON only replaces them on success; the default
                // inventory is added only when the key is absent.
                if (Utils.GetJsonData(jsonData, "Inventory", out inventoryData))
                {
                    Inventory.LoadFromJSON(inventoryData);
                }
                else
                {
                    LoadDefaultInventory();
                }

                JsonData availableScenes = null;
                // SaveData omits AvailableScenes when the list is empty, so a missing key simply
                // leaves the list as it is.
                if (Utils.GetJsonData(jsonData, "AvailableScenes", out availableScenes))
                {
                    _AvailableScenes.Clear();
                    for (int i = 0; i < availableScenes.Count; i++)
                    {
                        _AvailableScenes.Add((string)availableScenes[i]);
                    }
                }

                JsonData purchasedGameData = null;
                // SaveData omits PurchasedGames when the list is empty, so a save written with an
                // empty purchased list reloads with DefaultPlaylistGames again.
                if (Utils.GetJsonData(jsonData, "PurchasedGames", out purchasedGameData))
                {
                    _PurchasedGames.Clear();
                    for (int i = 0; i < purchasedGameData.Count; i++)
                    {
                        _PurchasedGames.Add((string)purchasedGameData[i]);
                    }
                }
                else
                {
                    // The games that are already in the "playlist" should be available, all the rest should not
                    _PurchasedGames.Clear();
                    for (int i = 0; i < DefaultPlaylistGames.Count; i++)
                    {
                        _PurchasedGames.Add(DefaultPlaylistGames[i]);
                    }
                }

                JsonData seenItems = null;
                if (Utils.GetJsonData(jsonData, "Seen", out seenItems))
                {
                    Seen.LoadFromJSON(seenItems);
                }

                // Only read in the What's New spot if still "active"
                if (HolidayState == WhatsNewHolidayState.Active)
                {
                    bool shouldShowWhatsNew = true;
                    if (Utils.ParseJson(jsonData, "ShowWhatsNew", out shouldShowWhatsNew))
                    {
                        ShowWhatsNew = shouldShowWhatsNew;
                    }
                }

                Save();
            }
            else
            {
                // With no save file, this counts as a first session: the bean, purchased games and
                // inventory come from their defaults, while AvailableScenes and Seen stay as
                // constructed.
                _FirstSession = true;
                _CurrentBean = Singleton<DataManager>.Instance.DefaultBean;
                _PurchasedGames.Clear();
                for (int i = 0; i < DefaultPlaylistGames.Count; i++)
                {
                    _PurchasedGames.Add(DefaultPlaylistGames[i]);
                }
                LoadDefaultInventory();
                Save();
            }

            IsDataLoaded = true;
        }

        /// <summary>
        /// Only marks the data dirty; the write happens in LateUpdate, so the file on disk can lag
        /// behind memory until the end of the frame.
        /// </summary>
        public void Save()
        {
            _ShouldSave = true;
        }

        /// <summary>
        /// Updates the balance and schedules a save, then refreshes the on-screen coin counter so
        /// it reads the new Money.
        /// </summary>
        public void AwardMoney(ulong moneyToAdd)
        {
            _Money += (long)moneyToAdd;
            Save();
            Singleton<StoreController>.Instance.UpdateCoinCounter();
        }

        /// <summary>
        /// Spends only when the whole amount is covered: with Money at 100, an amount of 100
        /// succeeds and leaves 0, while 101 returns false and changes nothing.
        /// </summary>
        public bool ConsumeMoney(ulong amount, string forWhat)
        {
            if (Money >= (long)amount)
            {
                _Money -= (long)amount;
                Save();

                Singleton<StoreController>.Instance.UpdateCoinCounter();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ends the first session and draws the test bucket; UnityEngine.Random.Range with int
        /// bounds excludes the upper bound, giving 0 to 99.
        /// </summary>
        public void SetFirstSession()
        {
            _FirstSession = false;
            _ABTestingID = UnityEngine.Random.Range(0, 100);
            Save();
        }

        /// <summary>
        /// Counts the watched video, then refreshes the timer; if a UTC midnight has passed since
        /// the stored time, that refresh resets the count to 0 right after this increment.
        /// </summary>
        public void FreeMoneyVideoWatched()
        {
            _FreeMoneyCount = _FreeMoneyCount + 1;
            Save();
            RefreshFreeMoneyTimer();
        }

        /// <summary>
        /// Works in whole seconds since the Unix epoch in UTC. A stored time of 0 means never set,
        /// so it is first set to now, which also keeps the reset below from firing on that same
        /// call.
        /// </summary>
        public void RefreshFreeMoneyTimer()
        {
            int now = (int)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;

            // Initial first pull
            if (_LastFreeMoneyTime == 0)
            {
                _LastFreeMoneyTime = now;
                Save();
            }

            // Clamp to midnight, UTC
            int previousExpireTime = _LastFreeMoneyTime + 24 * 3600;
            // Rounds the time one day after the last fetch down to a multiple of 86400, which is
            // the first UTC midnight after the last fetch. For last = 90000 (01:00 UTC): 176400 -
            // 176400 % 86400 = 172800, so the count resets once now reaches 172800.
            int lastMidnight = previousExpireTime - previousExpireTime % (24 * 3600);

            // On reset the stored time moves to now, so the next reset waits for the following UTC
            // midnight.
            if (now >= lastMidnight)
            {
                _LastFreeMoneyTime = now;
                _FreeMoneyCount = 0;
                Save();
            }
        }

        /// <summary>
        /// Unlocked means present in PurchasedGames, which is separate from being in the playlist
        /// list AvailableScenes.
        /// </summary>
        public bool IsGameUnlocked(string sceneName)
        {
            return _PurchasedGames.Contains(sceneName);
        }

        public void UnlockGame(string sceneName)
        {
            _PurchasedGames.Add(sceneName);
            Save();
        }

        public bool IsGameInPlaylist(string sceneName)
        {
            return _AvailableScenes.Contains(sceneName);
        }

        /// <summary>
        /// Keeps AvailableScenes free of duplicates; it does not call Save, so the change reaches
        /// disk with the next Save made anywhere.
        /// </summary>
        public void AddPlaylistScene(string sceneName)
        {
            if (_AvailableScenes.Contains(sceneName))
            {
                return;
            }

            _AvailableScenes.Add(sceneName);
        }

        /// <summary>
        /// Removing a scene that is not listed does nothing; like AddPlaylistScene, it does not
        /// call Save.
        /// </summary>
        public void RemovePlaylistScene(string sceneName)
        {
            if (!_AvailableScenes.Contains(sceneName))
            {
                return;
            }

            _AvailableScenes.Remove(sceneName);
        }

        /// <summary>
        /// Serializes every field into one pretty-printed JSON object and replaces save.json with a
        /// single File.WriteAllText call. Property names must match the keys LoadData looks up;
        /// BeanState and ItemList write their own object braces after the property name written
        /// here.
        /// </summary>
        private void SaveData()
        {
            StringBuilder sb = new StringBuilder();
            JsonWriter jsonWriter = new JsonWriter(sb);
            jsonWriter.PrettyPrint = true;
            jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("Money");
            jsonWriter.Write(_Money);
            jsonWriter.WritePropertyName("FirstSession");
            jsonWriter.Write(_FirstSession);
            jsonWriter.WritePropertyName("HasEnteredBuildABean");
            jsonWriter.Write(_HasEnteredBuildABean);
            jsonWriter.WritePropertyName("ABTestingID");
            jsonWriter.Write(_ABTestingID);
            jsonWriter.WritePropertyName("FreeMoneyCount");
            jsonWriter.Write(_FreeMoneyCount);
            jsonWriter.WritePropertyName("LastFreeMoneyTime");
            jsonWriter.Write(_LastFreeMoneyTime);
            jsonWriter.WritePropertyName("CurrentBean");
            _CurrentBean.SaveToJSON(jsonWriter);
            jsonWriter.WritePropertyName("Inventory");
            Inventory.SaveToJSON(jsonWriter);
            jsonWriter.WritePropertyName("Seen");
            Seen.SaveToJSON(jsonWriter);
            jsonWriter.WritePropertyName("UseBeanInGame");
            jsonWriter.Write(UseBeanInGame);

            if (_AvailableScenes.Count > 0)
            {
                jsonWriter.WritePropertyName("AvailableScenes");
                jsonWriter.WriteArrayStart();
                foreach (string scene in _AvailableScenes)
                {
                    jsonWriter.Write(scene);
                }
                jsonWriter.WriteArrayEnd();
            }

            if (_PurchasedGames.Count > 0)
            {
                jsonWriter.WritePropertyName("PurchasedGames");
                jsonWriter.WriteArrayStart();
                foreach (string scene in _PurchasedGames)
                {
                    jsonWriter.Write(scene);
                }
                jsonWriter.WriteArrayEnd();
            }

            // The key is always written; LoadData reads it back only while the holiday state is
            // active, so the true stored outside the window is what a later active window would
            // load.
            jsonWriter.WritePropertyName("ShowWhatsNew");

            // If the event has ended, don't count the user as having "seen" the What's New
            if (HolidayState == WhatsNewHolidayState.Active)
            {
                jsonWriter.Write(ShowWhatsNew);
            }
            else
            {
                jsonWriter.Write(true);
            }

            jsonWriter.WriteObjectEnd();

            File.WriteAllText(Application.persistentDataPath + "/save.json", sb.ToString());
        }

        /// <summary>
        /// Adds to whatever Inventory already holds; the HashSet drops ids that are already
        /// present.
        /// </summary>
        private void LoadDefaultInventory()
        {
            // Load the default inventory
            foreach (var itemId in Singleton<DataManager>.Instance.DefaultInventory)
            {
                Inventory.AddItem(itemId);
            }
        }
    }
