using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Serializer;
using Utils;

/// <summary>
/// The persistent game state: the player's save, the catalogues, the match settings, missions and
/// rewards, and the services started at boot.
/// </summary>
public class GameManager : SingletonBase<GameManager>
{
    [Serializable]
    public class MatchSettings
    {
        public GameMode gameMode;
        public bool demoMode;
        public bool p1AIOn;
        public bool p2AIOn = true;
        // 0 picks at random.
        public int level;
        public int p1Car;
        public int p2Car;
        // -1 takes the car's default helmet.
        public int p1Helmet = -1;
        public int p2Helmet = -1;
    }

    public class MultiplayerSettings
    {
        public Multiplayer player;
        public bool isHost;
        public int hostID;
        public MultiplayerMode multiplayerMode;
    }

    public enum MultiplayerMode { Classic, Football }

    public const string SaveFileName = "PlayerData.sav";

    public MatchSettings matchSettings = new MatchSettings();
    public MultiplayerSettings multiplayerSettings { get; set; }
    public GameMode selectedGameMode;
    public Scenes activeScene;
    public List<Menus> initialMenuOrder = new List<Menus> { Menus.Main };

    public int footballScore1;
    public int footballScore2;
    // Goals that win a football match.
    public int matchLength = 5;
    public int secondsSurvided;
    public int activeCharacter;
    public bool adWatched;
    public bool showFlyingCoins;
    public bool missionCompletedForFirstTime;

    // What a new save starts with.
    public int[] startCarIds = { 1, 2 };
    public int[] startLevelIds = { 1 };
    public int[] startHelmetIds = { 1, 2, 3, 4, 5 };
    public int startCoins = 0;

    public bool suddenDeathDisabledInDebug;
    public bool overrideSuddenDeathTimeInDebug;
    public float suddenDeathTime = 10f;
    public bool randomItemsDisabledInDebug;
    public bool playfabDisabledInDebug;
    public bool dailyMissionTestModeOn;
    public DateTime dailyMissionTestDate;

    public int analyticsSpending;
    public int analyticsIncome;

    public Mission currentMission;
    public MissionPool CurrentMissionPool { get; set; }
    public List<MissionPool> MissionPools { get; private set; }

    public PlayerDataObject PlayerData { get; private set; }
    public EveryplayManager EveryplayManager { get; private set; }
    public IAPManager IAPManager { get; private set; }
    public PlayfabManager PlayfabManager { get; private set; }
    public PromotionManager PromotionManager { get; private set; }
    public AchievementManager AchievementManager { get; private set; }

    // The P2 car in play, recorded by the scene as it loads it.
    public int activeP2Car { get; private set; }

    private TimeManager _timeManager;

    protected override void OnAwake()
    {
        base.OnAwake();
        multiplayerSettings = new MultiplayerSettings();
        LoadGame();
        StaticDataObjects.LoadCarData();
        StaticDataObjects.LoadLevelData();
        LoadMissionPools();

        _timeManager = new TimeManager(this);
        EveryplayManager = new EveryplayManager();
        AchievementManager = new AchievementManager();
        AchievementManager.Initialize();
        PlayfabManager = new PlayfabManager();
        PlayfabManager.Initialize();
        IAPManager = new IAPManager();
        IAPManager.Initialize();
        PromotionManager = new PromotionManager();
        PromotionManager.Initialize();

        if (PlayerData.dailySportsChallenge == null)
        {
            UpdateDailySportsChallenge(false);
        }
        UpdateDailyChallenge();
    }

    void OnApplicationQuit()
    {
        SaveGame();
        StopClock();
    }

    void OnDestroy()
    {
        StopClock();
    }

    private void StopClock()
    {
        // The polling thread is not a background thread, so it would keep the process alive.
        if (_timeManager != null)
        {
            _timeManager.Destroy();
            _timeManager = null;
        }
    }

    #region Save

    private static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, SaveFileName); }
    }

    private void LoadGame()
    {
        PlayerData = null;
        if (File.Exists(SavePath))
        {
            try
            {
                using (FileStream stream = File.OpenRead(SavePath))
                {
                    PlayerData = (PlayerDataObject)new BinaryFormatter().Deserialize(stream);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Save could not be read: " + e.Message);
            }
        }

        // With no save of its own yet, the game takes over the older version's save (a keyed
        // archive) when there is one.
        string legacyPath = Path.Combine(Application.persistentDataPath, "PlayerData.plist");
        if (PlayerData == null && !File.Exists(SavePath) && File.Exists(legacyPath))
        {
            try
            {
                PlayerData = new PlayerDataDeserializer().DeserializeBytes(File.ReadAllBytes(legacyPath));
            }
            catch (Exception e)
            {
                Debug.LogError("Legacy save could not be read: " + e.Message);
            }
            if (PlayerData != null)
            {
                PlayerData.openHelmetIds.UnionWith(startHelmetIds);
                SaveGame();
            }
        }

        if (PlayerData == null)
        {
            PlayerData = NewPlayerData();
            SaveGame();
        }
        else if (PlayerData.openHelmetIds == null)
        {
            PlayerData.openHelmetIds = new SerializableSet<int>();
            PlayerData.openHelmetIds.UnionWith(startHelmetIds);
        }
    }

    private PlayerDataObject NewPlayerData()
    {
        PlayerDataObject data = new PlayerDataObject();
        data.openCarIds.UnionWith(startCarIds);
        data.openLevelIds.UnionWith(startLevelIds);
        data.openHelmetIds.UnionWith(startHelmetIds);
        data.playerProfile = new PlayerProfile();
        data.FirstMatch = true;
        // Set directly so a new save is not booked as income.
        data.coins = 0;
        analyticsIncome = 0;
        if (startCoins > 0)
        {
            data.coins = startCoins;
            GotIncomeFromSource(startCoins, "start");
        }
        return data;
    }

    public void SaveGame()
    {
        if (PlayerData == null)
        {
            return;
        }
        if (MissionPools != null)
        {
            PlayerData.missionPools = MissionPools;
        }
        string temp = SavePath + ".tmp";
        using (FileStream stream = File.Create(temp))
        {
            new BinaryFormatter().Serialize(stream, PlayerData);
        }
        if (File.Exists(SavePath))
        {
            File.Delete(SavePath);
        }
        File.Move(temp, SavePath);
    }

    #endregion

    #region Catalogue

    public CarBehavior GetCar(int id)
    {
        foreach (CarBehavior car in StaticDataObjects.Cars)
        {
            if (car.id == id)
            {
                return car;
            }
        }
        return null;
    }

    public Arena GetLevel(int id)
    {
        foreach (Arena level in StaticDataObjects.Levels)
        {
            if (level.id == id)
            {
                return level;
            }
        }
        return null;
    }

    // Nothing reads the level in play.
    public void SetActiveLevel(int id)
    {
    }

    public void SetActiveP1Car(int id)
    {
        activeCharacter = id;
    }

    public void SetActiveP2Car(int id)
    {
        activeP2Car = id;
    }

    /// <summary>
    /// The unlock method of an item, in the terms of Utils.UnlockedBy; null for items that cannot be
    /// unlocked (not shown in the menus).
    /// </summary>
    private UnlockedBy? UnlockMethodOf(ItemType type, int id)
    {
        if (type == ItemType.Car)
        {
            CarBehavior car = GetCar(id);
            if (car == null || car.unlockedBy == CarUnlockType.Unknown || car.unlockedBy == CarUnlockType.DailyChallenge)
            {
                return null;
            }
            return (UnlockedBy)(int)car.unlockedBy;
        }
        if (type == ItemType.Level)
        {
            Arena level = GetLevel(id);
            if (level == null || level.unlockedBy == UnlockMethod.NotInMenu)
            {
                return null;
            }
            return (UnlockedBy)(int)level.unlockedBy;
        }
        foreach (StaticDataObjects.Helmet helmet in StaticDataObjects.Helmets)
        {
            if (helmet.id == id)
            {
                return helmet.unlockedBy;
            }
        }
        return null;
    }

    private IEnumerable<int> ItemIds(ItemType type)
    {
        if (type == ItemType.Car)
        {
            foreach (CarBehavior car in StaticDataObjects.Cars) yield return car.id;
        }
        else if (type == ItemType.Level)
        {
            foreach (Arena level in StaticDataObjects.Levels) yield return level.id;
        }
        else
        {
            foreach (StaticDataObjects.Helmet helmet in StaticDataObjects.Helmets) yield return helmet.id;
        }
    }

    private ICollection<int> OpenItems(ItemType type)
    {
        if (type == ItemType.Car) return PlayerData.openCarIds;
        if (type == ItemType.Level) return PlayerData.openLevelIds;
        return PlayerData.openHelmetIds;
    }

    public List<int> GetAllUnlockableItems(ItemType type, UnlockedBy unlockedBy)
    {
        List<int> items = new List<int>();
        foreach (int id in ItemIds(type))
        {
            if (UnlockMethodOf(type, id) == unlockedBy)
            {
                items.Add(id);
            }
        }
        return items;
    }

    public HashSet<int> GetLockedItems(ItemType type, UnlockedBy unlockedBy)
    {
        HashSet<int> locked = new HashSet<int>(GetAllUnlockableItems(type, unlockedBy));
        locked.ExceptWith(OpenItems(type));
        return locked;
    }

    public void AddItemToPlayersCollection(ItemType type, int id, bool saveGame)
    {
        if (!OpenItems(type).Contains(id))
        {
            OpenItems(type).Add(id);
            if (type == ItemType.Car)
            {
                PlayerData.statistics.charactersUnlocked++;
                AchievementManager.SetAchievementValue(AchievementManager.AchievementType.UnlockCharacters, PlayerData.statistics.charactersUnlocked);
            }
        }
        if (saveGame)
        {
            SaveGame();
        }
    }

    public int GetKothHighScoreForLevel(int levelId)
    {
        return PlayerPrefs.GetInt("KothHighScore" + levelId, 0);
    }

    public void SetKothHighScoreForLevel(int levelId, int score)
    {
        PlayerPrefs.SetInt("KothHighScore" + levelId, score);
        PlayerPrefs.Save();
    }

    public bool DeviceCanHandleNormalMaps()
    {
        return Application.platform != RuntimePlatform.Android || AndroidYearClass.GetAndroidYearClass() >= 2013;
    }

    #endregion

    #region Rounds and missions

    /// <summary>
    /// The active mission's round settings, else the defaults of the game mode.
    /// </summary>
    public RoundSettings GetCurrentRoundSettings()
    {
        if (currentMission != null && currentMission.active && currentMission.roundSettingsOverride != null)
        {
            return currentMission.roundSettingsOverride;
        }
        RoundSettings settings = new RoundSettings(matchSettings.gameMode);
        if (matchSettings.demoMode)
        {
            settings.DefaultAiDemoModeSettings();
        }
        return settings;
    }

    /// <summary>
    /// The pools of StaticDataObjects.MissionPools with the player's progress: the saved pool when
    /// there is one, else a new one (open unless the pool's data locks it). What the save does not
    /// keep comes from the data, and the pool's missions show whether they are finished.
    /// </summary>
    private void LoadMissionPools()
    {
        MissionPools = new List<MissionPool>();
        foreach (MissionPool data in StaticDataObjects.MissionPools)
        {
            MissionPool pool = PlayerData.missionPools == null ? null : PlayerData.missionPools.Find(p => p.id == data.id);
            if (pool == null)
            {
                pool = new MissionPool();
                pool.id = data.id;
            }
            pool.lockOpened = pool.lockOpened || !data.locked;
            if (pool.finishedMissionIds == null) pool.finishedMissionIds = new SerializableSet<int>();
            if (pool.usedMissionIds == null) pool.usedMissionIds = new List<int>();
            // Older saves load 0 here (see MissionPool).
            if (pool.hardcoreMissionsUnlocked < 1) pool.hardcoreMissionsUnlocked = 1;

            pool.missions = data.missions;
            pool.nameKey = data.nameKey;
            pool.bossBattleFrequency = data.bossBattleFrequency;
            pool.limitToOpen = data.limitToOpen;
            pool.cardName = data.cardName;
            pool.locked = data.locked;
            pool.lockedScreenBg = data.lockedScreenBg;
            pool.usedMissionListLength = data.usedMissionListLength;
            pool.musicFile = data.musicFile;
            pool.scrollViewItemPrefabName = data.scrollViewItemPrefabName;
            pool.menuBackgroundLevelID = data.menuBackgroundLevelID;
            pool.unlockPrice = data.unlockPrice;

            foreach (Mission mission in pool.missions)
            {
                CopyProgress(mission, pool.finishedMissionIds.Contains(mission.id));
                if (mission.hardcoreVersion != null)
                {
                    CopyProgress(mission.hardcoreVersion, pool.finishedMissionIds.Contains(mission.hardcoreVersion.id));
                }
            }
            MissionPools.Add(pool);
        }
        PlayerData.missionPools = MissionPools;
    }

    /// <summary>
    /// A mission's progress shown by its card; its reward is chosen as it is completed.
    /// </summary>
    private static void CopyProgress(Mission mission, bool completed)
    {
        mission.completed = completed;
        mission.rewardCollected = completed;
    }

    private MissionPool PoolOf(Mission mission, out int index, out bool hardcore)
    {
        index = -1;
        hardcore = false;
        foreach (MissionPool pool in MissionPools)
        {
            for (int i = 0; i < pool.missions.Count; i++)
            {
                Mission m = pool.missions[i];
                if (m.id == mission.id || (m.hardcoreVersion != null && m.hardcoreVersion.id == mission.id))
                {
                    index = i;
                    hardcore = m.id != mission.id;
                    return pool;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// A pool mission is open up to the pool's unlocked count (hardcore ones once the pool is
    /// completed); a locked pool opens nothing. Missions outside the pools are open.
    /// </summary>
    public bool IsMissionLocked(Mission mission)
    {
        if (mission == null)
        {
            return true;
        }
        int index;
        bool hardcore;
        MissionPool pool = PoolOf(mission, out index, out hardcore);
        if (pool == null)
        {
            return false;
        }
        if (!pool.lockOpened)
        {
            return true;
        }
        if (hardcore)
        {
            return pool.missionsCompleted < pool.missions.Count || index >= pool.hardcoreMissionsUnlocked;
        }
        return index >= pool.missionsUnlocked;
    }

    /// <summary>
    /// Records a completed mission (the played copy): a sports or daily challenge for its reward
    /// popup; a pool mission on its pool and its pool's mission, opening the next one the first
    /// time; any other as a daily mission.
    /// </summary>
    public void MissionCompleted(Mission mission)
    {
        DailySportsChallenge sportsChallenge = mission as DailySportsChallenge;
        if (sportsChallenge != null)
        {
            CompletedSportsChallenge = sportsChallenge;
            PlayerData.statistics.dailySportsChallengesCompleted++;
            PlayerData.newSportsChallengeTime = GetServerOrDeviceTime().Date.AddDays(1);
            PlayerData.waitingForNewLevel = true;
            SaveGame();
            return;
        }
        DailyChallenge dailyChallenge = mission as DailyChallenge;
        if (dailyChallenge != null)
        {
            CompletedDailyChallenge = dailyChallenge;
            PlayerData.statistics.DailyChallengesCompleted++;
            PlayerData.completedDailyChallenges.Add(dailyChallenge.descriptionKey);
            SaveGame();
            return;
        }

        int index;
        bool hardcore;
        MissionPool pool = PoolOf(mission, out index, out hardcore);
        bool firstTime;
        if (pool != null)
        {
            firstTime = pool.finishedMissionIds.Add(mission.id);
            CopyProgress(hardcore ? pool.missions[index].hardcoreVersion : pool.missions[index], true);
            if (firstTime && hardcore)
            {
                pool.hardcoreMissionsUnlocked = Mathf.Max(pool.hardcoreMissionsUnlocked, index + 2);
            }
            else if (firstTime)
            {
                pool.missionsCompleted++;
                pool.missionsUnlocked = Mathf.Max(pool.missionsUnlocked, index + 2);
            }
        }
        else
        {
            firstTime = PlayerData.completedDailyMissions.Add(mission.id);
        }

        mission.firstCompletion = firstTime;
        missionCompletedForFirstTime = firstTime;
        if (firstTime)
        {
            PlayerData.statistics.MissionCompleted++;
            AchievementManager.SetAchievementValue(AchievementManager.AchievementType.CompleteMissions, PlayerData.statistics.MissionCompleted);
        }
        SaveGame();
    }

    /// <summary>
    /// Skipping opens the next mission of the pool without playing this one.
    /// </summary>
    public void SkipMission(Mission mission)
    {
        int index;
        bool hardcore;
        MissionPool pool = PoolOf(mission, out index, out hardcore);
        if (pool != null && !hardcore)
        {
            pool.missionsUnlocked = Mathf.Max(pool.missionsUnlocked, index + 2);
            PlayerData.playerProfile.missionSkipCount++;
            SaveGame();
        }
    }

    public bool IsDailyMissionCompleted(Mission mission)
    {
        return mission != null && PlayerData.completedDailyMissions.Contains(mission.id);
    }

    /// <summary>
    /// One daily mission a day: the missions with ids from 20000 taken in turn, counted in days
    /// from the first of January 2000.
    /// </summary>
    public Mission GetDailyMission(DateTime date)
    {
        List<Mission> daily = new List<Mission>();
        foreach (Mission mission in StaticDataObjects.Missions)
        {
            if (mission.id >= 20000)
            {
                daily.Add(mission);
            }
        }
        if (daily.Count == 0)
        {
            return null;
        }
        return daily[DayNumber(date) % daily.Count];
    }

    private static int DayNumber(DateTime date)
    {
        return Math.Max(0, (int)(date.Date - new DateTime(2000, 1, 1)).TotalDays);
    }

    /// <summary>
    /// Today's daily challenge, fed by the statistics and the matches; the menu's demo match feeds
    /// none.
    /// </summary>
    public DailyChallenge CurrentDailyChallenge
    {
        get { return PlayerData == null || matchSettings.demoMode ? null : PlayerData.dailyChallenge; }
    }

    /// <summary>
    /// Challenges completed whose reward the menus have not shown yet.
    /// </summary>
    public DailyChallenge CompletedDailyChallenge { get; set; }
    public DailySportsChallenge CompletedSportsChallenge { get; set; }

    /// <summary>
    /// A new daily challenge each day, from StaticDataObjects.DailyChallenges in turn.
    /// </summary>
    public void UpdateDailyChallenge()
    {
        DateTime now = GetServerOrDeviceTime();
        DailyChallenge[] templates = StaticDataObjects.DailyChallenges;
        if (templates.Length == 0 || (PlayerData.dailyChallenge != null && now < PlayerData.newDailyChallengeTime))
        {
            return;
        }
        DailyChallenge challenge = (DailyChallenge)templates[DayNumber(now) % templates.Length].instantiatedMission();
        PlayerData.dailyChallenge = challenge;
        PlayerData.previousDailyChallenges.Add(challenge.descriptionKey);
        PlayerData.newDailyChallengeTime = now.Date.AddDays(1);
        SaveGame();
    }

    /// <summary>
    /// Starts a new random sports challenge, unless one is running and the timer for a new one has
    /// not passed yet (when force is false).
    /// </summary>
    public void UpdateDailySportsChallenge(bool force)
    {
        bool due = PlayerData.dailySportsChallenge == null || GetServerOrDeviceTime() >= PlayerData.newSportsChallengeTime;
        if (!force && !due)
        {
            return;
        }
        DailySportsChallenge[] templates = StaticDataObjects.DailySportsChallenges;
        DailySportsChallenge challenge = templates[UnityEngine.Random.Range(0, templates.Length)].InstantiatedChallenge();
        PlayerData.dailySportsChallenge = challenge;
        PlayerData.previousDailyChallenges.Add(challenge.descriptionKey);
        PlayerData.newSportsChallengeTime = GetServerOrDeviceTime().Date.AddDays(1);
        PlayerData.waitingForNewLevel = false;
        CompletedSportsChallenge = null;
        SaveGame();
    }

    /// <summary>
    /// Unlocks every item whose condition the statistics now meet and returns those conditions.
    /// </summary>
    public List<StaticDataObjects.AchievementCondition> CheckUnlockConditions()
    {
        List<StaticDataObjects.AchievementCondition> unlocked = new List<StaticDataObjects.AchievementCondition>();
        Statistics stats = PlayerData.statistics;
        foreach (StaticDataObjects.AchievementCondition condition in StaticDataObjects.achievementConditions)
        {
            if (OpenItems(condition.itemTypeToBeUnlocked).Contains(condition.itemToBeUnlockedID))
            {
                continue;
            }
            int value;
            switch (condition.achievementConditionType)
            {
                case AchievementConditionType.MissionsCompleted: value = stats.MissionCompleted; break;
                case AchievementConditionType.GamesPlayed1PScore: value = stats.GamesPlayed1PScore; break;
                case AchievementConditionType.FlawlessVictories: value = stats.FlawlessVictories; break;
                case AchievementConditionType.Mission: value = IsFinished(condition.itemIDForCondition) ? 1 : 0; break;
                // Free items are given by other means (promotions).
                default: continue;
            }
            if (value >= condition.valueToAchieve)
            {
                AddItemToPlayersCollection(condition.itemTypeToBeUnlocked, condition.itemToBeUnlockedID, false);
                unlocked.Add(condition);
            }
        }
        if (unlocked.Count > 0)
        {
            SaveGame();
        }
        return unlocked;
    }

    private bool IsFinished(int missionId)
    {
        foreach (MissionPool pool in MissionPools)
        {
            if (pool.finishedMissionIds.Contains(missionId))
            {
                return true;
            }
        }
        return PlayerData.completedDailyMissions.Contains(missionId);
    }

    #endregion

    #region Rewards and coins

    /// <summary>
    /// Cars and levels given as rewards, for the menus' gift popup.
    /// </summary>
    public List<GiftItem> gifts = new List<GiftItem>();

    public void GiveRewards(Mission mission, bool includeCoins)
    {
        GiveRewards(mission.rewards, includeCoins, "mission");
    }

    /// <summary>
    /// Pays coins (times the reward multiplier, when includeCoins is set), unlocks items and adds
    /// upgrade points, then saves.
    /// </summary>
    public void GiveRewards(Mission.Reward[] rewards, bool includeCoins, string source)
    {
        foreach (Mission.Reward reward in rewards)
        {
            switch (reward.type)
            {
                case Mission.RewardType.Coins:
                    if (includeCoins)
                    {
                        int amount = reward.value * GetRewardMultiplier();
                        PlayerData.coins += amount;
                        GotIncomeFromSource(amount, source);
                    }
                    break;
                case Mission.RewardType.Car:
                    GiveItem(ItemType.Car, reward);
                    break;
                case Mission.RewardType.Level:
                    GiveItem(ItemType.Level, reward);
                    break;
                case Mission.RewardType.Helmet:
                    AddItemToPlayersCollection(ItemType.Helmet, reward.value, false);
                    break;
                case Mission.RewardType.UpgradePoints:
                    int points;
                    PlayerData.characterUpgradePoints.TryGetValue(reward.characterId, out points);
                    PlayerData.characterUpgradePoints[reward.characterId] = points + reward.value;
                    break;
            }
        }
        SaveGame();
    }

    private void GiveItem(ItemType type, Mission.Reward reward)
    {
        if (OpenItems(type).Contains(reward.value))
        {
            return;
        }
        AddItemToPlayersCollection(type, reward.value, false);
        GiftItem gift = new GiftItem();
        gift.type = reward.type;
        gift.value = reward.value;
        gift.topic = "your_gift";
        gift.description = "you_got";
        gifts.Add(gift);
    }

    // Nothing in the game's code sets a reward multiplier.
    public int GetRewardMultiplier()
    {
        return 1;
    }

    /// <summary>
    /// Books coins that the caller has already added.
    /// </summary>
    public void GotIncomeFromSource(int amount, string source)
    {
        AnalyticsController.Event("Coins earned", new[] { "Economy", source }, new Dictionary<string, string> { { "value", amount.ToString() } });
    }

    /// <summary>
    /// Called by IAPManager after it has added and saved a purchased pack.
    /// </summary>
    public void AddCoins(int amount)
    {
        if (PlayerData.playerProfile != null)
        {
            PlayerData.playerProfile.iapPurchaseCount++;
        }
        GotIncomeFromSource(amount, "iap");
        SaveGame();
    }

    /// <summary>
    /// The daily login reward: the number of days it has been collected, counting today's, when
    /// today's is still due (0 when it has been given); the next one comes at midnight.
    /// </summary>
    public int TakeDailyRewardDay(out DateTime nextRewardTime)
    {
        DateTime now = GetServerOrDeviceTime();
        nextRewardTime = now.Date.AddDays(1);
        if (PlayerData.lastDailyRewardDate.Date >= now.Date)
        {
            return 0;
        }
        PlayerData.dailyRewardDay++;
        PlayerData.lastDailyRewardDate = now;
        SaveGame();
        return PlayerData.dailyRewardDay;
    }

    #endregion

    #region Time

    public bool TimeManagerAvailable()
    {
        return _timeManager != null;
    }

    public DateTime GetServerOrDeviceTime()
    {
        return _timeManager != null ? _timeManager.GetServerOrDeviceTime() : DateTime.Now;
    }

    #endregion
}
