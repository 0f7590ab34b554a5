using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows on this Image the portrait of the character an upgrade reward is for.
/// </summary>
[RequireComponent(typeof(Image))]
public class UpgradeImageSelector : MonoBehaviour
{
    public void SetImage(int characterId)
    {
        GetComponent<Image>().sprite = Resources.Load<Sprite>("Character Portraits/character_portrait_" + characterId + "_blue");
    }
}
