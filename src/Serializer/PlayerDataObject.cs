/*
 * Holds the player's whole saved state: coins, unlocked cars, levels and helmets, upgrade levels,
 * statistics, profile, settings, daily challenge data and mission pools. Coins are stored through
 * a property that reports every change to GameManager's analytics totals before storing the new
 * value. The constructor creates fresh Statistics and Settings objects, while references without
 * an initializer, such as playerProfile, missionPools and the daily challenges, start as null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using System.Runtime.Serialization;

namespace Serializer
{
	[Serializable()]
	public class PlayerDataObject
	{
		/// <summary>
		/// Backing store for coins; writing through the coins property keeps the analytics totals
		/// in step.
		/// </summary>
		[SerializeField]
		int _moneyValue;
		public int coins {
			get {
				return _moneyValue;
			}
			// A drop adds the difference to analyticsSpending and a rise adds it to
			// analyticsIncome: going from 100 to 70 adds 30 to spending. GameManager.Instance must
			// exist whenever this is set.
			set {
				GameManager gameManager = GameManager.Instance;

				if (value < _moneyValue) {
					gameManager.analyticsSpending += _moneyValue - value;
				} else {
					gameManager.analyticsIncome += value - _moneyValue;
				}
				_moneyValue = value;
			}  
		}
		public SerializableSet<int> openCarIds = new SerializableSet<int> (); //serializable
		public SerializableSet<int> openLevelIds = new SerializableSet<int> (); //serializable
		public SerializableDictionary<int, int> massLevels = new SerializableDictionary<int, int> ();
		public SerializableDictionary<int, int> accelerationLevels = new SerializableDictionary<int, int> ();
		public SerializableDictionary<int, int> handlingLevels = new SerializableDictionary<int, int> ();
		public Serializer.Statistics statistics;
		public List<string> previousDailyChallenges = new List<string> ();
		public List<string> completedDailyChallenges = new List<string> ();
		public SerializableSet<string> seenGuideItems = new SerializableSet<string> ();
		public bool fbLikeRewardReclaimed;
		public string playerIdString;
		public DateTime lastVungleShowDate;
		public DateTime networkDateTimeReference;
		public long processorTimeReference;
		public int gameDifficulty;
		public SerializableDictionary<int, int> characterUpgradePoints = new SerializableDictionary<int, int> ();
		public Serializer.PlayerProfile playerProfile;
		public Serializer.Settings settings;
		public int gamePhase;
		public string saveVersion;
		public SerializableSet<int> completedDailyMissions = new SerializableSet<int> ();
		public Serializer.DailyChallenge dailyChallenge;
		public Serializer.DailySportsChallenge dailySportsChallenge;
		public DateTime newSportsChallengeTime;

		public bool waitingForNewLevel;
		public int twovstwocounter;

		public bool firstUpgradePointWon;
		public bool firstCarWon;
		[OptionalField]
		public bool firstLevelWon;

		public int seenPromotionItemsCount = 0;
		public SerializableDictionary<int, PromotionSeenData> seenPromotionItems = new SerializableDictionary<int, PromotionSeenData> ();

		public string countryCode;

		public string playfabID;

		public bool FirstMatch;

		[OptionalField]
		public int adNetworkId;

		/// <summary>
		/// BinaryFormatter runs neither constructors nor field initializers, so this and the other
		/// OptionalField sets and lists are null when loaded from saves that lack them.
		/// </summary>
		[OptionalField]
		public SerializableSet<int> openHelmetIds = new SerializableSet<int> ();
		[OptionalField]
		public List<MissionPool> missionPools;
		[OptionalField]
		public DateTime newDailyChallengeTime;
		[OptionalField]
		public int dailyRewardDay;
		[OptionalField]
		public DateTime lastDailyRewardDate;

		/// <summary>
		/// Only runs for newly created objects; deserialization skips it.
		/// </summary>
		public PlayerDataObject ()
		{
			statistics = new Serializer.Statistics ();
			settings = new Serializer.Settings ();
		}
	}
}
