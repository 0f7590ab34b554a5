using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;
using Serializer;

public class StaticDataObjects
{
	public static CarBehavior[] Cars;
	/// <summary>
	/// As a set, it ignores duplicate ids. Calling LoadCarData again adds to the ids already here
	/// and never removes any.
	/// </summary>
	public static HashSet<int> ShootingCarIds = new HashSet<int>(); 
	public static Helmet[] Helmets = new Helmet[]{
		new Helmet(1, "helmet1_name"),
		new Helmet(2, "helmet2_name"),
		new Helmet(3, "helmet3_name"),
		new Helmet(4, "helmet4_name"),
		new Helmet(5, "helmet5_name")
	};
	public static Arena[] Levels;
	/// <summary>
	/// Each entry links one unlockable item (type and id) to the condition that unlocks it. The
	/// description delegates read player statistics and missions only when called, not when this
	/// array is built.
	/// </summary>
	public static AchievementCondition[] achievementConditions = new AchievementCondition[]
	{
		new AchievementCondition(Utils.ItemType.Car, 55, Utils.AchievementConditionType.MissionsCompleted, 0, 50, delegate()
			{ 
				// The remaining count is clamped at zero so the hint never shows a negative
				// number. For example, 53 missions completed gives 50 - 53 = -3, which is shown as
				// 0.
				int numMissionsRemaining = 50 - SingletonBase<GameManager>.Instance.PlayerData.statistics.MissionCompleted;
				if(numMissionsRemaining < 0)
					numMissionsRemaining = 0;
				return SingletonBase<LocalizationManager>.Instance.GetFormattedString("shredder_description", numMissionsRemaining.ToString()); 
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 56, Utils.AchievementConditionType.GamesPlayed1PScore, 0, 100, 
		    delegate()
			{
			    int numGamesRemaining = 100 - SingletonBase<GameManager>.Instance.PlayerData.statistics.GamesWon1PScore;
			    if(numGamesRemaining < 0)
			        numGamesRemaining = 0;
			    return SingletonBase<LocalizationManager>.Instance.GetFormattedString("monstercannon_description", numGamesRemaining.ToString());
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 61, Utils.AchievementConditionType.FlawlessVictories, 0, 30, 
			delegate()
			{
			    int numFlawlessVictories = 30 - SingletonBase<GameManager>.Instance.PlayerData.statistics.FlawlessVictories;
			    if(numFlawlessVictories < 0)
			        numFlawlessVictories = 0;
			    return SingletonBase<LocalizationManager>.Instance.GetFormattedString("spacebike_description", numFlawlessVictories.ToString());
			}
		),
		new AchievementCondition(Utils.ItemType.Car, 62, Utils.AchievementConditionType.Mission, 17, 1, 
			delegate()
			{
				// GetMissionByID returns null for an unknown id. Missions must already contain id
				// 17 before this description is requested.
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

	public static Serializer.DailySportsChallenge[] DailySportsChallenges = {DailySportsChallenge.ChallengeWithAction(delegate(DailySportsChallenge dailyChallenge)
		{
			dailyChallenge.descriptionKey = "score_x_goals";
			// The description key is set once here. The action that picks the target and rewards
			// runs separately each time a challenge is instantiated, so every instance can differ.
			dailyChallenge.instantiationAction = delegate(DailySportsChallenge c)
			{
				// Integer Random.Range excludes the upper bound, so the goal target is 4, 5 or 6.
				int randomNumGoals = Random.Range (4, 7);
				
				c.requirement = randomNumGoals;
				// This value fills the placeholder in the description key, so the shown text
				// matches the requirement and the end condition.
				c.descriptionReplaceStrings = new string[]{randomNumGoals.ToString()};
				c.endConditions = new Mission.EndCondition[] {
					new Mission.EndCondition(true, Mission.EndConditionType.FootballGoals, randomNumGoals)};
				
				Utils.SerializableSet<int> totalSet = SingletonBase<GameManager>.Instance.PlayerData.openCarIds;
				// need to convert to an array in order to easily access from a random number
				int[] carUnlockedArray = new int[totalSet.Count];
				totalSet.CopyTo(carUnlockedArray);
				// create a random number, and use that to choose a car ID to be awarded
				int randomCarIndex = Random.Range (0, SingletonBase<GameManager>.Instance.PlayerData.openCarIds.Count);
				
				// Both rewards are tied to the same randomly chosen open car: 2 upgrade points and
				// 250 coins.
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
				// The upper bound is excluded, so the win target is 2 or 3.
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
				
				c.rewards = new Mission.Reward[]{
					new Mission.Reward(Mission.RewardType.UpgradePoints, 2, carUnlockedArray[randomCarIndex]), 
					new Mission.Reward(Mission.RewardType.Coins, 250, carUnlockedArray[randomCarIndex])};
			};
		})
	};

	public static Serializer.DailyChallenge[] DailyChallenges = new Serializer.DailyChallenge[]{};
	
	public static Mission[] Missions = new Mission[]{};

	public static MissionPool[] MissionPools = new MissionPool[]{};
	
	 
	public static void LoadCarData()
	{
		int numCars_Test = 0;
		var prefabs = Resources.LoadAll<GameObject> ("Cars");
		// When numCars_Test is 0 or less, every prefab under Resources/Cars is loaded. A positive
		// value sizes the array to that count and keeps only cars whose id is at or below it.
		Cars = new CarBehavior[numCars_Test > 0 ? numCars_Test : prefabs.Length];
		int i = 0;
		foreach (GameObject c in prefabs) 
		{
			CarBehavior cb = c.GetComponent<CarBehavior>();
			if(numCars_Test <= 0 || cb.id <= numCars_Test)
				Cars [i++] = c.GetComponent<CarBehavior> ();
			
			// Any turret anywhere in the prefab hierarchy marks the car as able to shoot. This
			// check runs for every prefab, including ones skipped by the test filter above.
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
		// When numLevelsToLoad is 0 or less, every prefab under Resources/Levels is loaded. The
		// filtering rule is the same as for cars.
		Levels = new Arena[numLevelsToLoad > 0 ? numLevelsToLoad : prefabs.Length];
		int i=0;
		foreach (GameObject c in prefabs) 
		{
			Arena cb = c.GetComponent<Arena>();
			if(numLevelsToLoad <= 0 || cb.id <= numLevelsToLoad)
				Levels [i++] = c.GetComponent<Arena> ();
		}
	}
	
	
	/// <summary>
	/// This returns the key of the first item with a matching id. If no item matches, or the type
	/// is not Car, Helmet or Level, it returns an empty string. The Car and Level branches require
	/// LoadCarData or LoadLevelData to have run first.
	/// </summary>
	public static string GetLocalizationKeyForItem(Utils.ItemType type, int id)
	{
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
					// For helmets, the name field itself serves as the localization key.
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
		
		return String.Empty;
	}
	
	/// <summary>
	/// This is a linear scan that returns the first match, or null if no mission has this id.
	/// </summary>
	public static Mission GetMissionByID(int id)
	{
		for(int i =0; i <  Missions.Length; i++)
		{
			if(Missions[i].id == id)
			{
				return Missions[i];
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// This returns the first condition matching both the type and the id, or null when the item
	/// has no achievement condition.
	/// </summary>
	public static AchievementCondition GetAchievementConditionForItem(Utils.ItemType type, int id)
	{
		for(int i =0; i <  achievementConditions.Length; i++)
		{
			if(achievementConditions[i].itemTypeToBeUnlocked == type && achievementConditions[i].itemToBeUnlockedID == id)
			{
				return achievementConditions[i];
			}
		}
		
		return null;
	}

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
		
		/// <summary>
		/// A helmet built without an unlock source defaults to SlotMachine.
		/// </summary>
		public Helmet(int id, string name, Utils.LevelTheme theme)
		{
			this.id = id;
			this.name = name;
			this.unlockedBy = Utils.UnlockedBy.SlotMachine;
			this.theme = theme;
		}
		
		/// <summary>
		/// This overload leaves theme at its enum default instead of setting
		/// Utils.LevelTheme.Default explicitly.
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
	
	public delegate string GetLocalizedDescriptionDelegate();
	
	public class AchievementCondition
	{
		public Utils.ItemType itemTypeToBeUnlocked;
		public int itemToBeUnlockedID; 
		public Utils.AchievementConditionType achievementConditionType;
		/// <summary>
		/// This holds the mission id for Mission conditions. It is 0 for the count-based and Free
		/// conditions listed above.
		/// </summary>
		public int itemIDForCondition;
		/// <summary>
		/// This is the count to reach, such as 50 missions, or 1 for a single mission. It is 0 for
		/// Free.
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
