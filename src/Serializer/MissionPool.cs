/*
 * Holds one mission pool's saved progress: the active mission, counters, and the used and finished
 * mission ids. The configuration fields are marked NonSerialized, so after loading they keep their
 * type defaults until code sets them again. PoolWithAction creates a pool and configures it in one
 * call.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;
using Utils;

namespace Serializer
{
	[Serializable()]
	public class MissionPool
	{
		public MissionPoolType id;
		public Mission activeMission;
		public int missionsCompleted;
		public int missionsUntilBoss;
		public List<int> usedMissionIds;
		public bool lockOpened;
		public int bossMissionsWon;
		public SerializableSet<int> finishedMissionIds;
	
		public int missionsUnlocked = 1; //serializable
		/// <summary>
		/// OptionalField keeps saves written without this field loadable.
		/// </summary>
		[OptionalField]
		public int hardcoreMissionsUnlocked = 1; //serializable
	
		[NonSerialized]
		public List<Mission> missions;
		[NonSerialized]
		public string nameKey;
		[NonSerialized]
		public int bossBattleFrequency;
		[NonSerialized]
		public int limitToOpen;
		[NonSerialized]
		public string cardName;
		[NonSerialized]
		public bool locked;
		[NonSerialized]
		public string lockedScreenBg;
		[NonSerialized]
		public int usedMissionListLength;
		[NonSerialized]
		public string musicFile;
		[NonSerialized]
		public string scrollViewItemPrefabName;
		[NonSerialized]
		public int menuBackgroundLevelID;
		[NonSerialized]
		public int unlockPrice;
	

		public static MissionPool PoolWithAction (Action<MissionPool> action)
		{
			MissionPool pool = new MissionPool ();
			action (pool);
			return pool;
		}
	}
}
