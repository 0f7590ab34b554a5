/*
 * Describes the rules for one round: end triggers, sudden death, enemy spawning, gravity and
 * visual toggles, with defaults set by field initializers. The mode constructor and the Default
 * methods overwrite subsets of those fields. DeepCopy clones an instance through BinaryFormatter,
 * so a copy can be changed without touching the source.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using Utils;

namespace Serializer
{
	[Serializable]
	public class RoundSettings
	{
		public bool p1HitEndsGame = true;
		public bool p2HitEndsGame = true;
		public int playerToWinByTime = 2;
		public bool winByTime;
		public float winTime;
		public bool winByCollectingItems;
		public int itemsToCollect;
		public bool winByEvent = false;
		public int eventFlags = 1;
		public int playerToWinByEvent = 1;
		public bool suddenDeathEnabled = true;
		public bool overrideSuddenDeathTime;
		public float suddenDeathTime = 10f;
		public bool suddenDeathRetracts;
		public bool deadNPCDisappears = true;
		public int spawnEnemies;
		public float spawnInterval;
		public SerializableSet<string> suddenDeathTypes;
		public int scoreToEndGame = -1;
		public int createInitialPlayers = 2;
		public bool suddenDeathResets;
		public float suddenDeathResetTime = 6f;
		public bool fastRetractEnabled;
		public float gravity = -150f;
		public bool anchorCameraToRotatingLevel;
		public bool headLightsOn;
		public bool overrideSnowFall;
		public bool snowFall;

		public RoundSettings ()
		{
		}

		/// <summary>
		/// Only Koth changes anything; Classic, Multiplayer and any other mode keep the field
		/// defaults.
		/// </summary>
		public RoundSettings (GameMode mode)
		{
			switch (mode) {
			case GameMode.Classic:
				break;
			case GameMode.Multiplayer:
				break;
			case GameMode.Koth:
				DefaultKothModeSettings ();
				break;
			}
		}

		public static RoundSettings SettingsWithAction (Action<RoundSettings> action)
		{
			RoundSettings settings = new RoundSettings ();
			action (settings);
			return settings;
		}

		/// <summary>
		/// Turns on sudden death with retracting and resetting every 6, enables fast retract, and
		/// sets spawnEnemies to -1 with a spawnInterval of 8.
		/// </summary>
		public void DefaultKothModeSettings ()
		{
			suddenDeathEnabled = true;
			suddenDeathRetracts = true;
			suddenDeathResets = true;
			suddenDeathResetTime = 6f;
			fastRetractEnabled = true;
			spawnEnemies = -1;
			spawnInterval = 8;
		}

		public void DefaultAiDemoModeSettings ()
		{
			suddenDeathEnabled = false;
			spawnEnemies = -1;
			spawnInterval = 5;
		}

		/// <summary>
		/// Serializing to memory and reading back yields a copy that shares no references with this
		/// one, including the suddenDeathTypes set.
		/// </summary>
		public RoundSettings DeepCopy ()
		{
			RoundSettings cs = null;
			BinaryFormatter bf = new BinaryFormatter ();
			using (var ms = new MemoryStream()) {
				bf.Serialize (ms, this);
				ms.Position = 0;
				cs = (RoundSettings)bf.Deserialize (ms);
			}

			if (cs == null) {
				return null;
			}

			return cs;
		}
	}
}
