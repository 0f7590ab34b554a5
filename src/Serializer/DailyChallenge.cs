using System;

namespace Serializer
{
	/// <summary>
	/// A mission played across matches for a day; completion reaches GameManager.MissionCompleted
	/// like any mission.
	/// </summary>
	[Serializable()]
	public class DailyChallenge : Mission
	{
		public string descriptionKey;
		public string[] descriptionReplaceStrings;
	}
}
