/*
 * Holds the game's fixed catalogue data in static arrays: helmets, the achievement conditions that
 * unlock cars, helmets and arenas, daily challenges, missions and mission pools, plus cars and
 * arenas loaded from prefabs in Resources. PoolMission builds each mission by filling shared King
 * of the Hill defaults and then letting an optional action change them. PoolOfMissions looks those
 * missions up by id and can attach doubled hardcore copies. The achievement description delegates
 * and the pools resolve missions through GetMissionByID, so every id they name must appear in
 * Missions. LoadCarData and LoadLevelData must run before GetLocalizationKeyForItem is asked about
 * cars or arenas, since Cars and Levels stay null until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Serializer;

/// <summary>
/// All members are static, and field initializers run in textual order when the class is first
/// used, so an initializer that reads another static field during initialization sees it only if
/// that field is declared above it.
/// </summary>
public class StaticDataObjects
{
	/// <summary>
	/// Null until LoadCarData runs; then one entry per car prefab, in the order Resources.LoadAll
	/// returns them, so lookups search by id rather than by index.
	/// </summary>
	public static CarBehavior[] Cars;
	/// <summary>
	/// LoadCarData fills it with the id of each car prefab that has a TurretBehaviour anywhere in
	/// its children; it is never cleared, and the set ignores an id added twice.
	/// </summary>
	public static HashSet<int> ShootingCarIds = new HashSet<int>(); 
	/// <summary>
	/// Entries without an UnlockedBy argument default to SlotMachine. Each of the five Achievement
	/// helmets (52, 63, 78, 88, 89) has a matching Helmet entry in achievementConditions, which
	/// GetAchievementConditionForItem finds.
	/// </summary>
	public static Helmet[] Helmets = new Helmet[]{
		new Helmet(1, "helmet1_name"),
		new Helmet(2, "helmet2_name"),
		new Helmet(3, "helmet3_name"),
		new Helmet(4, "helmet4_name"),
		new Helmet(5, "helmet5_name"),
		new Helmet(52, "helmet52_name", Utils.UnlockedBy.Achievement),
		new Helmet(63, "helmet63_name", Utils.UnlockedBy.Achievement),
		new Helmet(78, "helmet78_name", Utils.UnlockedBy.Achievement),
		new Helmet(88, "helmet88_name", Utils.UnlockedBy.Achievement),
		new Helmet(89, "helmet89_name", Utils.UnlockedBy.Achievement)
	};
	/// <summary>
	/// Null until LoadLevelData runs; then one Arena per prefab under Resources "Levels".
	/// </summary>
	public static Arena[] Levels;
	/// <summary>
	/// Each entry gives the item it unlocks, the kind of condition, the mission id the condition
	/// refers to (0 when none) and the value to reach. Ids repeat across item types, for example
	/// car 55 and arena 55, so lookups must match both. The description delegates run only when
	/// called, which is why they can call GetMissionByID even though Missions is declared below
	/// this field.
	/// </summary>
	public static AchievementCondition[] achievementConditions = new AchievementCondition[]
	{
		new AchievementCondition(Utils.ItemType.Car, 55, Utils.AchievementConditionType.MissionsCompleted, 0, 50, delegate()
			{ 
				// Recomputed on every call from the current statistics, so the text shows the
				// missions still needed; for example, 12 completed gives 38.
				int numMissionsRemaining = 50 - SingletonBase<GameManager>.Instance.PlayerData.statistics.MissionCompleted;
				// Clamped so a player past the target, say at 62 completed, sees 0 rather than
				// -12.
				if(numMissionsRemaining < 0)
					numMissionsRemaining = 0;
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("shredder_description", numMissionsRemaining.ToString()); 
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 56, Utils.AchievementConditionType.GamesPlayed1PScore, 0, 100, 
		    delegate()
			{
			    int numGamesRemaining = 100 - SingletonBase<GameManager>.Instance.PlayerData.statistics.GamesPlayed1PScore;
			    if(numGamesRemaining < 0)
			        numGamesRemaining = 0;
			    return SingletonBase<LocalizationManager>.Instance.GetFormattedString("monstercannon_description", numGamesRemaining.ToString());
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 61, Utils.AchievementConditionType.FlawlessVictories, 0, 30, 
			delegate()
			{
			    int numFlawlessVictoriesRemaining = 30 - SingletonBase<GameManager>.Instance.PlayerData.statistics.FlawlessVictories;
			    if(numFlawlessVictoriesRemaining < 0)
			        numFlawlessVictoriesRemaining = 0;
			    return SingletonBase<LocalizationManager>.Instance.GetFormattedString("spacebike_description", numFlawlessVictoriesRemaining.ToString());
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 62, Utils.AchievementConditionType.Mission, 17, 1, 
			delegate()
			{
				// If an id here had no entry in Missions, GetMissionByID would return null and
				// reading missionName would throw.
				Mission mission = GetMissionByID(17);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			} 
		),
		new AchievementCondition(Utils.ItemType.Car, 68, Utils.AchievementConditionType.Mission, 25, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(25);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			} 
		),
		new AchievementCondition(Utils.ItemType.Car, 85, Utils.AchievementConditionType.Mission, 113, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(113);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 88, Utils.AchievementConditionType.Mission, 124, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(124);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 97, Utils.AchievementConditionType.Mission, 511, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(511);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Helmet, 52, Utils.AchievementConditionType.Mission, 26, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(26);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Helmet, 63, Utils.AchievementConditionType.Mission, 106, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(106);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Helmet, 78, Utils.AchievementConditionType.Free, 0, 0, delegate()
			{ 
				// The Free condition has no count and no mission, so its text is a plain string
				// with nothing filled in.
				return SingletonBase<LocalizationManager>.Instance.GetString("leprechaun_description"); 
			}
		),
		new AchievementCondition(Utils.ItemType.Helmet, 88, Utils.AchievementConditionType.Mission, 603, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(603);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Helmet, 89, Utils.AchievementConditionType.Mission, 405, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(405);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Level, 55, Utils.AchievementConditionType.Mission, 27, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(27);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		),
		new AchievementCondition(Utils.ItemType.Level, 65, Utils.AchievementConditionType.Mission, 120, 1, 
			delegate()
			{
				Mission mission = GetMissionByID(120);
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("complete_x_mission", SingletonBase<LocalizationManager>.Instance.GetString(mission.missionName));
			}
		)
	};

	/// <summary>
	/// Each element's action sets only the fixed description key; instantiationAction picks the
	/// random target and rewards, writing them into the challenge passed to it.
	/// </summary>
	public static Serializer.DailySportsChallenge[] DailySportsChallenges = {DailySportsChallenge.ChallengeWithAction(delegate(DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.descriptionKey = "score_x_goals";
			dailyChallenge.instantiationAction = delegate(DailySportsChallenge c)
			{
				// Random.Range with ints excludes its upper bound, so the target is 4, 5 or 6
				// goals.
				int randomNumGoals = Random.Range (4, 7);
				
				c.requirement = randomNumGoals;
				c.descriptionReplaceStrings = new string[]{randomNumGoals.ToString()};
				c.endConditions = new Mission.EndCondition[] {
					new Mission.EndCondition(true, Mission.EndConditionType.FootballGoals, randomNumGoals)};
				
				// Reads the player's open car ids at instantiation time, so the reward goes to a
				// car in that set. The set must hold at least one id: with none, the array is
				// empty and index 0 throws.
				Utils.SerializableSet<int> totalSet = SingletonBase<GameManager>.Instance.PlayerData.openCarIds;
				// need to convert to an array in order to easily access from a random number
				int[] carUnlockedArray = new int[totalSet.Count];
				totalSet.CopyTo(carUnlockedArray);
				// create a random number, and use that to choose a car ID to be awarded
				int randomCarIndex = Random.Range (0, SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count);
				
				// Both rewards use the same randomly chosen car id; if the copied array is [3, 7]
				// and the index is 1, both rewards carry 7.
				c.rewards = new Mission.Reward[]{
					new Mission.Reward(Mission.RewardType.UpgradePoints, 2, carUnlockedArray[randomCarIndex]), 
					new Mission.Reward(Mission.RewardType.Coins, 250, carUnlockedArray[randomCarIndex])};
			};
		}),
		
		DailySportsChallenge.ChallengeWithAction(delegate(DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.descriptionKey = "win_x_matches";
			dailyChallenge.instantiationAction = delegate(DailySportsChallenge c)
			{
				// The upper bound is excluded, so two or three wins are needed.
				int randomNumWonMatches = Random.Range (2, 4);
				
				c.requirement = randomNumWonMatches;
				c.descriptionReplaceStrings = new string[]{randomNumWonMatches.ToString()};
				c.endConditions = new Mission.EndCondition[] {
					new Mission.EndCondition(true, Mission.EndConditionType.FootballWinMatches, randomNumWonMatches)};
				
				Utils.SerializableSet<int> totalSet = SingletonBase<GameManager>.Instance.PlayerData.openCarIds;
				// need to convert to an array in order to easily access from a random number
				int[] carUnlockedArray = new int[totalSet.Count];
				totalSet.CopyTo(carUnlockedArray);
				// create a random number, and use that to choose a car ID to be awarded
				int randomCarIndex = Random.Range (0, SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count);
				
				// Uses the same single draw as the goals challenge: one open car id shared by the
				// upgrade-point and coin rewards.
				c.rewards = new Mission.Reward[]{
					new Mission.Reward(Mission.RewardType.UpgradePoints, 2, carUnlockedArray[randomCarIndex]), 
					new Mission.Reward(Mission.RewardType.Coins, 250, carUnlockedArray[randomCarIndex])};
			};
		})
	};

	/// <summary>
	/// Smash three helmets in a day or win three single player matches; each is the day's
	/// challenge in turn.
	/// </summary>
	public static Serializer.DailyChallenge[] DailyChallenges = new Serializer.DailyChallenge[]{
		DailyChallengeFor("smash_x_helmets", Mission.EndConditionType.SmashHelmets, 3, 150),
		DailyChallengeFor("win_x_games", Mission.EndConditionType.WinGames, 3, 200)
	};
	
	/// <summary>
	/// The missions of the pools (ids by pool: Classic below 100, Christmas 1xx, Halloween 3xx,
	/// Dinosaurs 4xx, Aliens 5xx, Motordrome 6xx; a hardcore version adds 1000) and the daily
	/// missions (20000 and up). All are played as King of the Hill against CPU cars.
	/// </summary>
	public static Mission[] Missions = new Mission[]{
		PoolMission(17, MissionPoolType.Classic, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 3, 100, null),
		PoolMission(25, MissionPoolType.Classic, "collect_x_items", Mission.EndConditionType.CollectItems, 3, 150, delegate(Mission m)
			{
				// A new star appears where the last one was taken; the third wins the round.
				CollectThreeStars(m);
				// Set after CollectThreeStars, on top of the star layout; mission 25 is the only
				// mission that sets it.
				m.collectablesSpawnInOrder = true;
				// Replaces the single coin reward that PoolMission set and adds a Level reward.
				// Because Classic gets hardcore copies, the hardcore mission 1025 doubles only
				// rewards[0], giving 300 coins, while the Level reward keeps its value 2.
				m.rewards = new Mission.Reward[]{ new Mission.Reward(Mission.RewardType.Coins, 150, 0), new Mission.Reward(Mission.RewardType.Level, 2, 0) };
			}),
		PoolMission(26, MissionPoolType.Classic, "smash_x_helmets_in_the_dark", Mission.EndConditionType.SmashHelmets, 2, 150, delegate(Mission m)
			{
				// roundSettingsOverride already exists here because PoolMission creates it before
				// calling the action.
				m.roundSettingsOverride.headLightsOn = true;
			}),
		PoolMission(27, MissionPoolType.Classic, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 5, 200, delegate(Mission m)
			{
				m.epic = true;
			}),
		PoolMission(106, MissionPoolType.Christmas, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 3, 150, null),
		PoolMission(113, MissionPoolType.Christmas, "score_x_points", Mission.EndConditionType.KothScore, 4, 150, null),
		PoolMission(120, MissionPoolType.Christmas, "collect_x_items", Mission.EndConditionType.CollectItems, 3, 200, CollectThreeStars),
		PoolMission(124, MissionPoolType.Christmas, "defeat_krampus", Mission.EndConditionType.KillSpecificEnemy, 1, 300, delegate(Mission m)
			{
				// Krampus (car 88) comes first, then small cars in turn; he takes three hits, and
				// while his shield is up the small cars come every three seconds
				// (KrampusHelmetBehaviour, KothScene).
				m.epic = true;
				m.summonP2CarsAndHelmetsInOrder = true;
				m.carPoolP2 = new ArrayList{ 88, 1, 2, 1, 2, 1, 2 };
				m.alternativeCarPoolP2 = new ArrayList{ 1, 2 };
				m.customSpawnInterval = 3f;
				// Beating car 88 here completes mission 124, which is also the achievement
				// condition that unlocks car 88.
				m.specificCarToKill = 88;
				// These replace values in the Koth RoundSettings that PoolMission built.
				m.roundSettingsOverride.spawnInterval = 10f;
				m.roundSettingsOverride.suddenDeathEnabled = false;
			}),
		PoolMission(301, MissionPoolType.Halloween, "smash_x_helmets_in_the_dark", Mission.EndConditionType.SmashHelmets, 2, 100, delegate(Mission m)
			{
				m.roundSettingsOverride.headLightsOn = true;
			}),
		PoolMission(302, MissionPoolType.Halloween, "collect_x_items", Mission.EndConditionType.CollectItems, 3, 150, CollectThreeStars),
		PoolMission(303, MissionPoolType.Halloween, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 4, 200, null),
		PoolMission(401, MissionPoolType.Dinosaurs, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 2, 100, null),
		PoolMission(402, MissionPoolType.Dinosaurs, "score_x_points", Mission.EndConditionType.KothScore, 3, 150, null),
		PoolMission(405, MissionPoolType.Dinosaurs, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 4, 200, null),
		PoolMission(509, MissionPoolType.Aliens, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 2, 100, delegate(Mission m)
			{
				// The saucer over this arena pulls the cars up with its beam.
				m.levelPool = new ArrayList{ 50 };
			}),
		PoolMission(510, MissionPoolType.Aliens, "collect_x_items", Mission.EndConditionType.CollectItems, 3, 150, CollectThreeStars),
		PoolMission(511, MissionPoolType.Aliens, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 4, 200, delegate(Mission m)
			{
				// Overrides the arena 1 default from PoolMission; the achievement that unlocks car
				// 97 names this mission.
				m.levelPool = new ArrayList{ 50 };
			}),
		PoolMission(601, MissionPoolType.Motordrome, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 2, 100, null),
		PoolMission(602, MissionPoolType.Motordrome, "score_x_points", Mission.EndConditionType.KothScore, 3, 150, null),
		PoolMission(603, MissionPoolType.Motordrome, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 4, 200, null),
		PoolMission(20001, MissionPoolType.Classic, "smash_x_helmets", Mission.EndConditionType.SmashHelmets, 3, 200, null),
		PoolMission(20002, MissionPoolType.Classic, "score_x_points", Mission.EndConditionType.KothScore, 4, 200, null),
		PoolMission(20003, MissionPoolType.Classic, "smash_x_helmets_in_the_dark", Mission.EndConditionType.SmashHelmets, 4, 200, delegate(Mission m)
			{
				m.roundSettingsOverride.headLightsOn = true;
			})
	};

	/// <summary>
	/// The pools in the ring. Classic is open from the start; the others open for coins. Classic,
	/// Halloween and Dinosaurs have hardcore missions.
	/// </summary>
	public static MissionPool[] MissionPools = new MissionPool[]{
		PoolOfMissions(MissionPoolType.Classic, "pool_classic_name", 0, null, true, 17, 25, 26, 27),
		PoolOfMissions(MissionPoolType.Dinosaurs, "pool_dinosaurs_name", 500, null, true, 401, 402, 405),
		PoolOfMissions(MissionPoolType.Aliens, "pool_aliens_name", 500, null, false, 509, 510, 511),
		PoolOfMissions(MissionPoolType.Halloween, "pool_halloween_name", 500, null, true, 301, 302, 303),
		PoolOfMissions(MissionPoolType.Christmas, "pool_christmas_name", 1000, "music_christmas", false, 106, 113, 120, 124),
		PoolOfMissions(MissionPoolType.Motordrome, "pool_motordrome_name", 1000, null, false, 601, 602, 603)
	};

	/// <summary>
	/// A King of the Hill mission on arena 1 against CPU cars 1 to 3: its name key is
	/// "mission&lt;id&gt;_name", its description the given key filled with the amount, its one win
	/// condition the amount of the given type, its reward the coins. The action changes the rest.
	/// </summary>
	static Mission PoolMission(int id, MissionPoolType pool, string description, Mission.EndConditionType type, int amount, int coins, Action<Mission> action)
	{
		// Fields are assigned in a fixed order and action runs last, so any value the action sets
		// wins over these defaults.
		return Mission.MissionWithAction(delegate(Mission m)
		{
			m.id = id;
			m.poolId = pool;
			m.players = 1;
			m.gameMode = Utils.GameMode.Koth;
			// For id 124 this gives "mission124_name", while missionDescription stays the raw key
			// passed in.
			m.missionName = "mission" + id + "_name";
			m.missionDescription = description;
			// The single replace string is the amount, so code that changes endConditions must
			// update it too, as PoolOfMissions does for hardcore copies.
			m.missionDescriptionReplaceStrings = new string[]{ amount.ToString() };
			m.levelPool = new ArrayList{ 1 };
			m.carPoolP2 = new ArrayList{ 1, 2, 3 };
			m.endConditions = new Mission.EndCondition[]{ new Mission.EndCondition(true, type, amount) };
			m.rewards = new Mission.Reward[]{ new Mission.Reward(Mission.RewardType.Coins, coins, 0) };
			// Must be created before the action runs: CollectThreeStars and several mission
			// actions write its fields and would throw on null.
			m.roundSettingsOverride = new RoundSettings(Utils.GameMode.Koth);
			// A null action keeps the defaults unchanged, as for missions 17, 106 and the other
			// plain entries.
			if(action != null)
				action(m);
		});
	}

	/// <summary>A collect mission: three stars of the "Stars3" layout win the round, with no enemies.</summary>
	static void CollectThreeStars(Mission m)
	{
		// Sets collectable and round fields only and relies on roundSettingsOverride already
		// existing, so it works only as, or from, a PoolMission action.
		m.collectableLayouts = new string[]{ "Stars3" };
		m.collectableObject = "Star";
		m.roundSettingsOverride.winByCollectingItems = true;
		// Matches the CollectItems amount of 3 that every caller passes; a hardcore copy doubles
		// both, to 6 and 6.
		m.roundSettingsOverride.itemsToCollect = 3;
		m.roundSettingsOverride.spawnEnemies = 0;
	}

	/// <summary>
	/// A pool of the given missions, shown on the mission cards "Menus/CardMission". With hardcore,
	/// each mission gets a hardcore version (id + 1000) that asks for twice as much and pays
	/// twice as much.
	/// </summary>
	static MissionPool PoolOfMissions(MissionPoolType id, string nameKey, int unlockPrice, string musicFile, bool hardcore, params int[] missionIds)
	{
		return MissionPool.PoolWithAction(delegate(MissionPool pool)
		{
			pool.id = id;
			pool.nameKey = nameKey;
			pool.cardName = "Mission";
			pool.musicFile = musicFile;
			pool.unlockPrice = unlockPrice;
			// Only Classic, with price 0, starts unlocked; the other pools cost 500 or 1000.
			pool.locked = unlockPrice > 0;
			pool.missions = new List<Mission>();
			foreach(int missionId in missionIds)
			{
				// Missions is declared above MissionPools, so the array exists when pool
				// initialization reaches this. Each listed id must be present: a null result
				// throws on the hardcore path or adds null otherwise.
				Mission mission = GetMissionByID(missionId);
				if(hardcore)
				{
					// Worked example: mission 27 (5 helmets, 200 coins) becomes 1027, named
					// "mission27_hc_name", needing 10 helmets and paying 400 coins.
					Mission hard = mission.instantiatedMission();
					hard.id = missionId + 1000;
					hard.missionName = "mission" + missionId + "_hc_name";
					// Only the first end condition and the first reward are doubled; PoolMission
					// creates exactly one end condition, and mission 25 keeps its Level reward at
					// index 1 unchanged.
					hard.endConditions[0].amountRequired *= 2;
					// Rebuilt from the doubled amount, so the description shows 10 rather than 5
					// for mission 27.
					hard.missionDescriptionReplaceStrings = new string[]{ hard.endConditions[0].amountRequired.ToString() };
					hard.rewards[0].value *= 2;
					// Collect missions also end on the item count in the round settings, so it is
					// doubled to stay equal to the doubled end condition: 3 becomes 6.
					if(hard.roundSettingsOverride.winByCollectingItems)
						hard.roundSettingsOverride.itemsToCollect *= 2;
					mission.hardcoreVersion = hard;
				}
				pool.missions.Add(mission);
			}
		});
	}

	/// <summary>
	/// A day's challenge: the amount of one kind of result, paying coins.
	/// </summary>
	static Serializer.DailyChallenge DailyChallengeFor(string descriptionKey, Mission.EndConditionType type, int amount, int coins)
	{
		Serializer.DailyChallenge challenge = new Serializer.DailyChallenge();
		challenge.descriptionKey = descriptionKey;
		// missionName reuses the description key, so the name and the description come from the
		// same localization key.
		challenge.missionName = descriptionKey;
		challenge.descriptionReplaceStrings = new string[]{ amount.ToString() };
		challenge.endConditions = new Mission.EndCondition[]{ new Mission.EndCondition(true, type, amount) };
		challenge.rewards = new Mission.Reward[]{ new Mission.Reward(Mission.RewardType.Coins, coins, 0) };
		return challenge;
	}
	 
	public static void LoadCarData()
	{
		// Zero loads every prefab. A positive value N keeps only cars with ids up to N and sizes
		// the array to N, which fits only if each of ids 1 to N appears exactly once.
		int numCars_Test = 0;
		var prefabs = Resources.LoadAll<GameObject> ("Cars");
		Cars = new CarBehavior[numCars_Test > 0 ? numCars_Test : prefabs.Length];
		int i = 0;
		foreach (GameObject c in prefabs) 
		{
			CarBehavior cb = c.GetComponent<CarBehavior>();
			// With numCars_Test at 0 this is always true. cb is read before the filter and used
			// for ShootingCarIds as well, so every prefab needs a CarBehavior.
			if(numCars_Test <= 0 || cb.id <= numCars_Test)
				Cars [i++] = c.GetComponent<CarBehavior> ();
			
			// Checked for every prefab, including any the test filter skipped.
			if(c.GetComponentInChildren<TurretBehaviour>() != null)
			{
				ShootingCarIds.Add(cb.id);
			}
		}
	}

	public static void LoadLevelData()
	{
		int numLevelsToLoad = 0;
		var prefabs = Resources.LoadAll<GameObject> ("Levels");
		// Follows the same pattern as LoadCarData: zero keeps every arena prefab.
		Levels = new Arena[numLevelsToLoad > 0 ? numLevelsToLoad : prefabs.Length];
		int i=0;
		foreach (GameObject level in prefabs) 
		{
			Arena arena = level.GetComponent<Arena>();
			if(numLevelsToLoad <= 0 || arena.id <= numLevelsToLoad)
				Levels [i++] = level.GetComponent<Arena> ();
		}
	}
	
	
	public static string GetLocalizationKeyForItem(Utils.ItemType type, int id)
	{
		// Cars and Levels must be loaded first, while Helmets is filled by its initializer. Each
		// branch returns the first entry whose id matches.
		if(type == Utils.ItemType.Car)
		{
			for(int i =0; i <  Cars.Length; i++)
			{
				if(Cars[i].id == id)
				{
					return Cars[i].localizationKey;
				}
			}
		}
		else if(type == Utils.ItemType.Helmet)
		{
			for(int i =0; i <  Helmets.Length; i++)
			{
				if(Helmets[i].id == id)
				{
					// A helmet keeps its localization key in name.
					return Helmets[i].name;
				}
			}
		}
		else if(type == Utils.ItemType.Level)
		{
			for(int i =0; i <  Levels.Length; i++)
			{
				if(Levels[i].id == id)
				{
					return Levels[i].nameKey;
				}
			}
		}
		
		// Also reached when the type is not car, helmet or level, or when the id is unknown, so
		// callers get an empty key rather than null.
		return String.Empty;
	}
	
	public static Mission GetMissionByID(int id)
	{
		// A linear search over all missions, daily ones such as 20001 included, that returns the
		// first match. A miss returns null, which neither the description delegates nor
		// PoolOfMissions check.
		for(int i =0; i <  Missions.Length; i++)
		{
			if(Missions[i].id == id)
			{
				return Missions[i];
			}
		}
		
		return null;
	}
	
	public static AchievementCondition GetAchievementConditionForItem(Utils.ItemType type, int id)
	{
		for(int i =0; i <  achievementConditions.Length; i++)
		{
			// Both fields must match because ids overlap across item types: mission 124 unlocks
			// car 88, while mission 603 unlocks helmet 88.
			if(achievementConditions[i].itemTypeToBeUnlocked == type && achievementConditions[i].itemToBeUnlockedID == id)
			{
				return achievementConditions[i];
			}
		}
		
		return null;
	}

	/// <summary>
	/// Describes one helmet in Helmets; GetLocalizationKeyForItem and
	/// GetAchievementConditionForItem both look helmets up by id.
	/// </summary>
	public class Helmet
	{
		public int id;
		public string name;
		public Utils.UnlockedBy unlockedBy;
		public Utils.LevelTheme theme;
		
		public Helmet(int id, string name, Utils.UnlockedBy unlockedBy, Utils.LevelTheme theme)
		{
			this.id = id;
			this.name = name;
			this.unlockedBy = unlockedBy;
			this.theme = theme;
		}
		
		public Helmet(int id, string name, Utils.LevelTheme theme)
		{
			this.id = id;
			this.name = name;
			// SlotMachine is the unlock route used when none is given.
			this.unlockedBy = Utils.UnlockedBy.SlotMachine;
			this.theme = theme;
		}
		
		/// <summary>
		/// Unlike the other constructors, this one leaves theme at the enum's zero value; the
		/// Achievement helmets in Helmets are built with it.
		/// </summary>
		public Helmet(int id, string name, Utils.UnlockedBy unlockedBy)
		{
			this.id = id;
			this.name = name;
			this.unlockedBy = unlockedBy;
		}
		
		public Helmet(int id, string name)
		{
			this.id = id;
			this.name = name;
			this.unlockedBy = Utils.UnlockedBy.SlotMachine;
			this.theme = Utils.LevelTheme.Default;
		}
	}
	
	/// <summary>
	/// Marked Serializable so serializers, Unity's included, can store it as field data.
	/// </summary>
	[Serializable]
	public struct AchievementItem
	{
		public Utils.ItemType type;
		public int id;
		public string description;
		
		public AchievementItem(Utils.ItemType type, int id, string description)
		{
			this.type = type;
			this.id = id;
			this.description = description;
		}
	}
	
	/// <summary>
	/// Takes no arguments, so each description reads the current player statistics or missions
	/// itself when called.
	/// </summary>
	public delegate string GetLocalizedDescriptionDelegate();
	
	public class AchievementCondition
	{
		public Utils.ItemType itemTypeToBeUnlocked;
		public int itemToBeUnlockedID; 
		public Utils.AchievementConditionType achievementConditionType;
		/// <summary>
		/// Holds a mission id for Mission conditions, for example 17 for car 62, and 0 for count
		/// and Free conditions.
		/// </summary>
		public int itemIDForCondition;
		/// <summary>
		/// The target: 50, 100 or 30 for counts, 1 for a mission and 0 for Free. The count
		/// delegates subtract statistics from the same numbers, written there as literals, so a
		/// change here must be made there as well.
		/// </summary>
		public int valueToAchieve;
		
		public GetLocalizedDescriptionDelegate GetLocalizedDescription;
		
		
		public AchievementCondition(Utils.ItemType itemTypeToBeUnlocked, int itemIDToBeUnlocked, Utils.AchievementConditionType achievementConditionType, int itemIDForCondition, int valueToAchieve, GetLocalizedDescriptionDelegate getLocalizedDescription)
		{
			this.itemTypeToBeUnlocked = itemTypeToBeUnlocked;
			this.itemToBeUnlockedID = itemIDToBeUnlocked;
			this.achievementConditionType = achievementConditionType;
			this.itemIDForCondition = itemIDForCondition;
			this.valueToAchieve = valueToAchieve;
			this.GetLocalizedDescription = getLocalizedDescription;
		}
	}
}
