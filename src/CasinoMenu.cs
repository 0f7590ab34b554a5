using UnityEngine;

/// <summary>
/// The slot machine screen. Its prize helpers give the thumbnail and name of a won item to the
/// reward popups of other screens.
/// </summary>
public class CasinoMenu : MenuScreenBase
{
	public enum Prize
	{
		Car,
		Level,
		Helmet
	}

	/// <summary>
	/// Cars use their "_blue_built" sprite, helmets their blue one and levels "level" plus the id;
	/// all must be in the AssetManager.
	/// </summary>
	public static Sprite GetThumbSprite(Prize prize, int id)
	{
		if (prize == Prize.Car)
			return SingletonBase<AssetManager>.Instance.GetSprite(SingletonBase<GameManager>.Instance.GetCar(id).nameKey + "_blue_built");
		if (prize == Prize.Helmet)
			return SingletonBase<AssetManager>.Instance.GetSprite("helmet" + id + "Blue");
		return SingletonBase<AssetManager>.Instance.GetSprite("level" + id);
	}

	/// <summary>
	/// Returns the localization key of the prize's name.
	/// </summary>
	public static string GetPrizeName(Prize prize, int id)
	{
		if (prize == Prize.Car)
			return SingletonBase<GameManager>.Instance.GetCar(id).localizationKey;
		if (prize == Prize.Helmet)
			return StaticDataObjects.GetLocalizationKeyForItem(Utils.ItemType.Helmet, id);
		return SingletonBase<GameManager>.Instance.GetLevel(id).nameKey;
	}
}
