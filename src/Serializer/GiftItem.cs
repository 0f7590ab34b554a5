using System;

namespace Serializer
{
	/// <summary>
	/// A car or level given to the player; topic and description are localization keys.
	/// </summary>
	[Serializable()]
	public class GiftItem
	{
		public Mission.RewardType type;
		public int value;
		public string topic;
		public string description;
	}
}
