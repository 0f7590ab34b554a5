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
