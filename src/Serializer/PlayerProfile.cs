using System;

namespace Serializer
{
	/// <summary>
	/// Lifetime counters about play and purchases.
	/// </summary>
	[Serializable()]
	public class PlayerProfile
	{
		public int sessionCount;
		public int missionWaitTimeSkipCount; //number of times the player paid keys to skip wait time
		public int missionSkipCount; //number of times the player paid coins to skip a mission
		public int iapPurchaseCount; //number of times they bought items using real money
		public int saleIapPurchaseCount; //number of times they bought the sale package
		public int everyplayWatchCount; //number of times they watched something on everyplay (not including uploading their games)
		public int adsWatched; //number of times they watched videos on ads
	
		public int classicGamesPlayed;
		public int missionGamesPlayed;
		public int kothGamesPlayed;
		public int twoPlayerGamesPlayed;
		public int gamesPlayedInRandomMode;
		public int gamesPlayedInSelectMode;
		public int casinoPlayed;
		public int moneySpentInCasino;
		public float iapMoneySpent;

		public float averageSessionLength;
		public float averagePlayingTimeLength;
	}
}
