using System;

namespace Serializer
{
	/// <summary>
	/// A football challenge; each instance gets its own target and rewards from instantiationAction.
	/// </summary>
	[Serializable()]
	public class DailySportsChallenge : DailyChallenge
	{
		public int requirement;
		public new Action<DailySportsChallenge> instantiationAction;

		public static DailySportsChallenge ChallengeWithAction (Action<DailySportsChallenge> action)
		{
			DailySportsChallenge challenge = new DailySportsChallenge ();
			action (challenge);
			// The description names the challenge where a mission shows its name.
			challenge.missionName = challenge.descriptionKey;
			return challenge;
		}

		public DailySportsChallenge InstantiatedChallenge ()
		{
			DailySportsChallenge challenge = (DailySportsChallenge)instantiatedMission ();
			if (challenge.instantiationAction != null) {
				challenge.instantiationAction (challenge);
			}
			return challenge;
		}
	}
}
