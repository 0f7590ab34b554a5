/*
 * Defines a serializable mission template, made of car, helmet and level pools, end conditions and
 * rewards, together with the logic that tracks progress toward those conditions. Live missions
 * come from instantiatedMission, which deep-copies the template through BinaryFormatter and then
 * runs the copy's instantiationAction, so progress recorded on the copy leaves the template
 * untouched. Game code reports progress through SetConditionTypeUpTo or IncreaseConditionTypeBy.
 * These call Reset when a loss condition is reached on a resetOnFail mission, and Complete when a
 * victory condition is reached. Complete rechecks every condition before it marks the mission done
 * and notifies GameManager.
 */
using Utils;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Runtime.Serialization;

namespace Serializer
{

	[Serializable()]
	public class Mission
	{
		public bool active;
		public bool allowsHighScore;
		public int id;
		public int players;
		public GameMode gameMode;
		public string missionName;
		public string missionDescription;
		public string[] missionDescriptionReplaceStrings;
	
		public ArrayList carPoolP1;
		public ArrayList carPoolP2;
		public ArrayList alternativeCarPoolP2;
		public bool useAlternativeCarPool;
		public float customSpawnInterval;
		public bool useCustomSpawnInterval;
		public bool summonP2CarsAndHelmetsInOrder;
		public int p2PoolIndex;
	
		public ArrayList helmetPoolP1;
		public ArrayList helmetPoolP2;
		public bool useInvisibleHelmetForP1;
		public bool useInvisibleHelmetForP2;
	
		public int specificCarToKill;
		public int specificHelmetToKill;
		
		public ArrayList levelPool;
		
		public EndCondition[] endConditions;			
		public Reward[] rewards;
		public bool rewardCollected;
		
		public bool resetOnFail;
		public bool completed;
		public bool victoryScreenShown;
		public bool victoryPopUpShown;
		
		public bool useImmuneHelmetP1;
		public bool useImmuneHelmetP2;

		public string musicFile;
			
		public RoundSettings roundSettingsOverride;
		public MissionPoolType poolId;

		public string[] collectableLayouts;
		public string collectableObject;
		/// <summary>
		/// OptionalField lets BinaryFormatter read data saved before this field existed; the field
		/// is then left at its type default.
		/// </summary>
		[OptionalField]
		public bool collectablesSpawnInOrder;
	
		/// <summary>
		/// instantiatedMission and instantiatedHardcoreMission run this on each new copy, after the
		/// copy is made and before it is returned.
		/// </summary>
		public Action<Mission> instantiationAction;

		[OptionalField]
		public bool epic;
		/// <summary>
		/// A separate template that instantiatedHardcoreMission copies instead of this mission.
		/// </summary>
		[OptionalField]
		public Mission hardcoreVersion;
	
		/// <summary>
		/// Not serialized, so copies made by instantiatedMission always start with this false.
		/// </summary>
		[NonSerialized]
		public bool firstCompletion;

		[OptionalField]
		public int dayOffset = 0;

		/// <summary>
		/// Builds an empty mission and hands it to the caller's action to configure in one
		/// expression; the action must not be null.
		/// </summary>
		public static Mission MissionWithAction (Action<Mission> action)
		{
			Mission mission = new Mission ();
			action (mission);
			return mission;
		}

		[Serializable]
		public class EndCondition
		{
			/// <summary>
			/// Defaults to true, so an EndCondition built with the parameterless constructor counts
			/// as a win condition.
			/// </summary>
			public bool victoryCondition = true;
			public EndConditionType type;
			public int amountRequired;
			/// <summary>
			/// Progress counter; the condition counts as met once this reaches amountRequired, and
			/// Reset sets it back to 0.
			/// </summary>
			public int amountComplete;

			public EndCondition (bool victoryCondition, EndConditionType type, int requiredAmount)
			{
				this.victoryCondition = victoryCondition;
				this.type = type;
				this.amountRequired = requiredAmount;
			}

			public EndCondition ()
			{
			}
		}

		[Serializable]
		public class Reward
		{
			public RewardType type;
			public int value;
			public int characterId;

			public Reward (RewardType type, int value, int characterId)
			{
				this.type = type;
				this.value = value;
				this.characterId = characterId;
			}

			public Reward ()
			{
			}
		}
		
		/// <summary>
		/// The first three values act as selectors: the update methods treat them as matching every
		/// win condition, every loss condition or every condition, instead of one type.
		/// </summary>
		public enum EndConditionType
		{
			AllWinConditions,
			AllLossConditions,
			AllConditions,
			WinRounds,
			LoseRounds,
			WinGames,
			LoseGames,
			CollectItems,
			KothScore,
			KillBoss,
			KillSpecificEnemy,
			SmashHelmets,
			HeadShots,
			WaterKills,
			SawbladeKills,
			FlawlessVictories,
			CompleteMissions,
			LoseItems,
			FootballGoals,
			FootballOpponentGoals,
			FootballWinMatches,
			FootballLostMatches
		}

		public enum RewardType
		{
			Coins,
			Car,
			Level,
			Helmet,
			Keys,
			BossAchievement,
			UpgradePoints
		}

		/// <summary>
		/// Serializing to memory and reading back gives a deep copy, so the copy's end condition
		/// progress and pools are independent of this template.
		/// </summary>
		public Mission instantiatedMission ()
		{
			Mission mission = null;

			BinaryFormatter bf = new BinaryFormatter ();
			using (var ms = new MemoryStream()) {
				bf.Serialize (ms, this);
				ms.Position = 0;
				mission = (Mission)bf.Deserialize (ms);
			}

			if (mission == null) {
				return null;
			}

			if (mission.instantiationAction != null) {
				mission.instantiationAction (mission);
			}

			return mission;
		}

		/// <summary>
		/// Same copy steps as instantiatedMission, but starting from hardcoreVersion rather than
		/// from this mission.
		/// </summary>
		public Mission instantiatedHardcoreMission ()
		{
			Mission mission = null;

			BinaryFormatter bf = new BinaryFormatter ();
			using (var ms = new MemoryStream()) {
				bf.Serialize (ms, hardcoreVersion);
				ms.Position = 0;
				mission = (Mission)bf.Deserialize (ms);
			}

			if (mission == null) {
				return null;
			}

			if (mission.instantiationAction != null) {
				mission.instantiationAction (mission);
			}

			return mission;
		}

		/// <summary>
		/// Clears progress on every end condition and turns off the alternative car pool and the
		/// custom spawn interval; completed is left as it is, and endConditions must not be null.
		/// </summary>
		public void Reset ()
		{
			foreach (var cond in endConditions) {
				cond.amountComplete = 0;
			}
			this.useAlternativeCarPool = false;
			this.useCustomSpawnInterval = false;
		}

		public int CoinRewardAmount ()
		{
			int amount = 0;
			foreach (var rew in rewards) {
				if (rew.type == RewardType.Coins) {
					amount += rew.value;
				}
			}
			return amount;
		}

		/// <summary>
		/// Takes a quarter of the coin reward rounded up to a multiple of 5: 100 coins gives
		/// ceil(20/4)*5 = 25, and 110 gives ceil(22/4)*5 = 30.
		/// </summary>
		public int CoinRewardAmountForCompletedMission ()
		{
			int amount = CoinRewardAmount ();

			float a = amount / 5.0f;
			return (int)(Mathf.Ceil (a / 4.0f) * 5);
		}

		public int KeyRewardAmount ()
		{
			int amount = 0;
			foreach (var rew in rewards) {
				if (rew.type == RewardType.Keys) {
					amount += rew.value;
				}
			}
			return amount;
		}

		/// <summary>
		/// Car, Helmet and Level rewards count as gifts; coins, keys and the other types do not.
		/// </summary>
		public bool HasGiftReward ()
		{
			foreach (var rew in rewards) {
				if (rew.type == RewardType.Car || rew.type == RewardType.Helmet || rew.type == RewardType.Level) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Raises each matching condition to at least amount, so progress never goes down through
		/// this method.
		/// </summary>
		public void SetConditionTypeUpTo (EndConditionType type, int amount)
		{
			foreach (var cond in endConditions) {
				if (cond.type == type || (type == EndConditionType.AllWinConditions && cond.victoryCondition) ||
					(type == EndConditionType.AllLossConditions && !cond.victoryCondition) ||
					type == EndConditionType.AllConditions
				) {
					cond.amountComplete = Math.Max (cond.amountComplete, amount);

					// Reaching a loss condition resets all progress only when resetOnFail is set,
					// and conditions later in the array are still updated after that reset.
					// Reaching a victory condition calls Complete, which can still return without
					// marking the mission done.
					if (cond.amountComplete >= cond.amountRequired) {
						if (!completed && !cond.victoryCondition) {
							if (resetOnFail) {
								Reset ();
							}
						} else if (!completed && cond.victoryCondition) {
							Complete ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Uses the same matching and outcome rules as SetConditionTypeUpTo but adds amount, so a
		/// negative amount lowers progress.
		/// </summary>
		public void IncreaseConditionTypeBy (EndConditionType type, int amount)
		{
			foreach (var cond in endConditions) {
				if (cond.type == type || (type == EndConditionType.AllWinConditions && cond.victoryCondition) ||
					(type == EndConditionType.AllLossConditions && !cond.victoryCondition) ||
					type == EndConditionType.AllConditions
				) {
					cond.amountComplete += amount;

					if (cond.amountComplete >= cond.amountRequired) {
						if (!completed && !cond.victoryCondition) {
							if (resetOnFail) {
								Reset ();
							}
						} else if (!completed && cond.victoryCondition) {
							Complete ();
						}
					}
				}
			}
		}

		/// <summary>
		/// Marks the mission done only when every victory condition has reached its amount and no
		/// loss condition has. For example, win 3/3 with loss 1/1 returns early.
		/// </summary>
		protected void Complete ()
		{
			if (completed)
				return;
			foreach (var cond in endConditions) {
				if (cond.victoryCondition) {
					if (cond.amountComplete < cond.amountRequired)
						return;
				} else {
					if (cond.amountComplete >= cond.amountRequired)
						return;
				}
			}

			// Once this is set, every later call returns at the top check, so the notifications
			// below fire at most once per instance.
			this.completed = true;
			GameManager.Instance.MissionCompleted (this);
			AnalyticsController.Event ("Mission Completed", new string[] { "Game" }, new Dictionary<string, string> { { "id", id.ToString () } });
			Debug.Log ("Mission completed: " + LocalizationManager.Instance.GetString (this.missionName));
		}

		/// <summary>
		/// Returns true as soon as any loss condition has reached its required amount; win
		/// conditions play no part.
		/// </summary>
		public bool Failed ()
		{
			foreach (var cond in endConditions) {
				if (!cond.victoryCondition) {
					if (cond.amountComplete >= cond.amountRequired) {
						return true;
					}
				}
			}
			return false;
		}
	}
}
