using System.Collections.Generic;
using UnityEngine;

public partial class CarScrollView
{
    /// <summary>
    /// A null car makes the "random" entry, which cycles through the thumbnails of the player's open
    /// cars. A locked car that an achievement unlocks gets the info button in place of its name.
    /// </summary>
    private GameObject CreateCarScrollViewItem(bool isBlue, CarBehavior car)
    {
        GameManager gman = GameManager.Instance;
        var sprites = new List<Sprite>();
        string name;
        bool hasButton = false;

        if (car == null)
        {
            // The catalogue is used rather than _cars, which OnEnable may reach before CreateList.
            foreach (CarBehavior openCar in StaticDataObjects.Cars)
            {
                if (gman.PlayerData.openCarIds.Contains(openCar.id))
                    sprites.Add(AssetManager.Instance.GetSprite(openCar.nameKey + "_blue_built"));
            }
            name = LocalizationManager.Instance.GetString("random");
        }
        else
        {
            sprites.Add(AssetManager.Instance.GetSprite(car.nameKey + "_blue_built"));
            name = LocalizationManager.Instance.GetString(car.localizationKey);
            hasButton = !gman.PlayerData.openCarIds.Contains(car.id)
                && StaticDataObjects.GetAchievementConditionForItem(Utils.ItemType.Car, car.id) != null;
        }

        return CreateScrollViewItem(name, sprites.ToArray(), hasButton, car == null ? 0 : car.id, isBlue);
    }
}
