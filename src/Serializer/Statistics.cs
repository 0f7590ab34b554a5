/*
 * Keeps the player's lifetime counters and the favorites derived from them. The setters for games
 * won, helmets smashed, missions completed, flawless victories and headshots also add 1 to the
 * matching condition of GameManager's current daily challenge, so those counters must be changed
 * through the properties, not the fields. Per-car play counts and kill counts live in two
 * dictionaries, and after each update the top car's localization key is cached in favoriteCar or
 * deadliestNemesis.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;
using Utils;

namespace Serializer
{
	[Serializable()]
	public class Statistics
	{
		//		1P - 1PScore + 2PScore
		//		2P - Only won by beating 1P
		//		KOT - King of the track

		public int gamesPlayed1PScore;
		public int gamesPlayed2PScore;
		public int gamesPlayed1PKot;
		public float kotAverageScore;
		public int gamesWon1PScore;
		public int helmetSmashed;
		public int missionCompleted;
		public int killedByMeteor;
		public int killedByWater;
		public int flawlessVictories;
		public int unicornsKilled;
		/// <summary>
		/// headshots and the other OptionalField counters read as 0 from saves that lack them.
		/// </summary>
		[OptionalField]
		public int headshots;
		[OptionalField]
		public int dailyChallengesCompleted;
		public float openCarsPercentage;
		public float openArenasPercentage;
		public float openHelmetsPercentage;
		public float totalPlayTimeHours;
		
		//STATISTICS
		public string favoriteCar;
		public string deadliestNemesis;
		[OptionalField]
		public int footballGamesStarted;
		[OptionalField]
		public int footballMatchesWon;
		[OptionalField]
		public int football2PMatchesPlayed;
		
		[OptionalField]
		public int charactersUnlocked;
		[OptionalField]
		public int dailySportsChallengesCompleted;
		
		[OptionalField]
		public int upgradePointsUsed;
		
		/// <summary>
		/// Maps a car id to a count; the methods below recreate either dictionary when it is null.
		/// </summary>
		public SerializableDictionary<int, int> favoriteCarDict;
		public SerializableDictionary<int, int> deadliestNemesisDict;
		
		/// <summary>
		/// Not run on deserialization, so the null checks in the methods below still matter for
		/// loaded data.
		/// </summary>
		public Statistics ()
		{
			deadliestNemesisDict = new SerializableDictionary<int, int> ();
			favoriteCarDict = new SerializableDictionary<int, int> ();
		}

		public int GamesPlayed1PScore {
			get {
				return this.gamesPlayed1PScore;
			}
			set {
				this.gamesPlayed1PScore = value;
			}
		}

		public int GamesPlayed2PScore {
			get {
				return this.gamesPlayed2PScore;
			}
			set {
				this.gamesPlayed2PScore = value;
			}
		}

		public int GamesPlayed1PKot {
			get {
				return this.gamesPlayed1PKot;
			}
			set {
				this.gamesPlayed1PKot = value;
			}
		}

		public float KotAverageScore {
			get {
				return this.kotAverageScore;
			}
			set {
				this.kotAverageScore = value;
			}
		}
		
		public int GamesWon1PScore {
			get {
				return this.gamesWon1PScore;
			}
			// The challenge always receives +1, whatever the size of the change, so set this once
			// per won game: value++ adds 1, but += 2 still adds only 1.
			set {
				this.gamesWon1PScore = value;
				GameManager gameManager = GameManager.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.WinGames, 1);
				}
			}
		}

		public int HelmetSmashed {
			get {
				return this.helmetSmashed;
			}
			set {
				this.helmetSmashed = value;
				GameManager gameManager = GameManager.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.SmashHelmets, 1);
				}
			}
		}

		public int MissionCompleted {
			get {
				return this.missionCompleted;
			}
			set {
				this.missionCompleted = value;
				GameManager gameManager = GameManager.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.CompleteMissions, 1);
				}
			}
		}

		public int KilledByMeteor {
			get {
				return this.killedByMeteor;
			}
			set {
				this.killedByMeteor = value;
			}
		}

		public int KilledByWater {
			get {
				return this.killedByWater;
			}
			set {
				this.killedByWater = value;
			}
		}

		public int FlawlessVictories {
			get {
				return this.flawlessVictories;
			}
			set {
				this.flawlessVictories = value;
				GameManager gameManager = GameManager.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.FlawlessVictories, 1);
				}
			}
		}

		public int UnicornsKilled {
			get {
				return this.unicornsKilled;
			}
			set {
				this.unicornsKilled = value;
			}
		}

		public int Headshots {
			get {
				return this.headshots;
			}
			set {
				this.headshots = value;
				GameManager gameManager = GameManager.Instance;
				if (gameManager.CurrentDailyChallenge != null) {
					gameManager.CurrentDailyChallenge.IncreaseConditionTypeBy (Mission.EndConditionType.HeadShots, 1);
				}
			}
		}

		public int DailyChallengesCompleted {
			get {
				return this.dailyChallengesCompleted;
			}
			set {
				this.dailyChallengesCompleted = value;
			}
		}

		public float OpenCarsPercentage {
			get {
				return this.openCarsPercentage;
			}
			set {
				this.openCarsPercentage = value;
			}
		}

		public float OpenArenasPercentage {
			get {
				return this.openArenasPercentage;
			}
			set {
				this.openArenasPercentage = value;
			}
		}

		public float OpenHelmetsPercentage {
			get {
				return this.openHelmetsPercentage;
			}
			set {
				this.openHelmetsPercentage = value;
			}
		}

		public float TotalPlayTimeHours {
			get {
				return this.totalPlayTimeHours;
			}
			set {
				this.totalPlayTimeHours = value;
			}
		}

		/// <summary>
		/// Counts one more play for carID, creating the entry at 1, then refreshes the cached
		/// favoriteCar key.
		/// </summary>
		public void IncreasePlayTimesToCar (int carID)
		{
			if (this.favoriteCarDict == null) {
				this.favoriteCarDict = new SerializableDictionary<int, int> ();
			}
			
			if (this.favoriteCarDict.ContainsKey (carID)) {
				this.favoriteCarDict [carID]++;
			} else {				
				this.favoriteCarDict.Add (carID, 1);
			}
			favoriteCar = this.FavoriteCar ();
		}
		
		/// <summary>
		/// Returns the id with the highest count, keeping the first one enumerated on ties, and -1
		/// when the dictionary is empty; favoriteCarDict must not be null here.
		/// </summary>
		public int WhichCarIsFavorite ()
		{
			int maxTimes = -1;
			int maxTimesID = -1;
			
			foreach (var item in favoriteCarDict) {
				if (favoriteCarDict [item.Key] > maxTimes) {
					maxTimes = favoriteCarDict [item.Key];
					maxTimesID = item.Key;
				}
			}
			
			return maxTimesID;
		}
		
		/// <summary>
		/// Uses the same maximum search as WhichCarIsFavorite but maps the winner to its car's
		/// localization key. Ids of 0 or below, including the -1 from an empty dictionary, give an
		/// empty string.
		/// </summary>
		public string FavoriteCar ()
		{
			if (this.favoriteCarDict != null) {
				
				int maxTimes = -1;
				int maxTimesID = -1;
				
				foreach (var item in favoriteCarDict) {
					if (this.favoriteCarDict [item.Key] > maxTimes) {
						maxTimes = this.favoriteCarDict [item.Key];
						maxTimesID = item.Key;
					}
				}
				
				if (maxTimesID > 0)
					return GameManager.Instance.GetCar (maxTimesID).localizationKey;
				else
					return string.Empty;
			} else {
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Removes key 0 from the stored dictionary before searching, so id 0 is never reported as
		/// the nemesis.
		/// </summary>
		public string NemesisCar ()
		{
			if (this.deadliestNemesisDict != null) {
				if (this.deadliestNemesisDict.ContainsKey (0)) {
					this.deadliestNemesisDict.Remove (0);
				}

				int maxTimes = -1;
				int maxTimesID = -1;
				
				foreach (var item in deadliestNemesisDict) {
					if (this.deadliestNemesisDict [item.Key] > maxTimes) {
						maxTimes = this.deadliestNemesisDict [item.Key];
						maxTimesID = item.Key;
					}
				}
				
				if (maxTimesID > 0)
					return GameManager.Instance.GetCar (maxTimesID).localizationKey;
				else
					return string.Empty;
			} else {
				Debug.Log ("nemesis dictionary null");
				return string.Empty;
			}
		}
		
		/// <summary>
		/// Counts one kill by carID and refreshes the cached deadliestNemesis key. A carID of 0 is
		/// recorded here but then removed by NemesisCar straight away.
		/// </summary>
		public void AddKillToNemesis (int carID)
		{
			if (this.deadliestNemesisDict == null) {
				this.deadliestNemesisDict = new SerializableDictionary<int, int> ();
			}
			
			if (this.deadliestNemesisDict.ContainsKey (carID)) {
				this.deadliestNemesisDict [carID]++;
			} else {				
				this.deadliestNemesisDict.Add (carID, 1);
			}
			deadliestNemesis = NemesisCar ();
		}
		
		/// <summary>
		/// Returns the top killer id, or -1 when the dictionary is empty. Unlike NemesisCar it does
		/// not drop key 0, so 0 is returned if present with the highest count.
		/// </summary>
		public int WhoIsYourNemesis ()
		{
			if (this.deadliestNemesisDict == null) {
				this.deadliestNemesisDict = new SerializableDictionary<int, int> ();
			}
			int maxTimes = -1;
			int maxTimesID = -1;
			
			foreach (var item in deadliestNemesisDict) {
				if (this.deadliestNemesisDict [item.Key] > maxTimes) {
					maxTimes = this.deadliestNemesisDict [item.Key];
					maxTimesID = item.Key;
				}
			}
			
			return maxTimesID;
		}
	}
}
