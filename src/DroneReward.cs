using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The coin amount shown on a reward drone, which grows with the player's reward multiplier.
/// </summary>
public class DroneReward : MonoBehaviour
{
    public int coinAmount;
    public Text[] coinTexts;

    public void UpdateCoinTexts()
    {
        string amount = (coinAmount * SingletonBase<GameManager>.Instance.GetRewardMultiplier()).ToString();
        foreach (Text text in coinTexts)
        {
            text.text = amount;
        }
    }
}
