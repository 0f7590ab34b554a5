namespace Serializer
{
	/// <summary>
	/// Basic is the other name of Classic, the main pool with hardcore missions.
	/// </summary>
	public enum MissionPoolType
	{
		Classic,
		Basic = Classic,
		Dinosaurs,
		Aliens,
		Halloween,
		Christmas,
		Motordrome
	}
}
