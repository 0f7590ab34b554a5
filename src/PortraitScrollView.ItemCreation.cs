using UnityEngine;

public partial class PortraitScrollView
{
	/// <summary>
	/// Shows the character's portrait in the player's colour. A locked character that an
	/// achievement unlocks gets the info button.
	/// </summary>
	private GameObject CreateCarScrollViewItem(bool isBlue, CarBehavior car)
	{
		GameManager gman = SingletonBase<GameManager>.Instance;
		Sprite portrait = Resources.Load<Sprite>("Character Portraits/character_portrait_" + car.id + (isBlue ? "_blue" : "_red"));
		string name = SingletonBase<LocalizationManager>.Instance.GetString(car.localizationKey);
		bool hasButton = !gman.PlayerData.openCarIds.Contains(car.id)
			&& StaticDataObjects.GetAchievementConditionForItem(Utils.ItemType.Car, car.id) != null;

		return CreateScrollViewItem(name, new Sprite[] { portrait }, hasButton, car.id, isBlue);
	}
}
