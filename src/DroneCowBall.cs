/*
 * Offers, while the tutorial shows, a rewarded ad that turns the match ball into a cow sprite.
 * UseCowBall requests the ad, hides the drone menu items, closes the tutorial and pauses the game.
 * HideTutorial closes without the ad and deactivates this object half a second later.
 */
using UnityEngine;
using System.Collections;

public class DroneCowBall : MonoBehaviour
{
    public Sprite cowBallSprite;

    void OnEnable()
    {
        // Subscribing in OnEnable and removing in OnDisable means a disabled object receives no
        // rewards and the handler is never added twice.
        AdsHelper.RewardEarned += RewardEarned;
    }

    void OnDisable()
    {
        AdsHelper.RewardEarned -= RewardEarned;
    }

    public void HideTutorial()
    {
        FindObjectOfType<GameUI>().OnTutorialButtonClick();

        FindObjectOfType<DroneMenuHandler>().HideAllMenuItems();

        StartCoroutine(DelayDisable());
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void UseCowBall()
    {
        SingletonBase<AdsHelper>.Instance.ShowRewardedAd(Utils.AdRewardType.UseCowBall, "CowBall", 0);

        FindObjectOfType<DroneMenuHandler>().HideAllMenuItems();

        FindObjectOfType<GameUI>().OnTutorialButtonClick();

        FindObjectOfType<GameUI>().OnClickPause();
    }

    /// <summary>
    /// The reward of the watched ad: the match ball becomes a cow.
    /// </summary>
    private void RewardEarned(Utils.AdRewardType rewardType, int amount)
    {
        // Ignores other reward types, and does nothing when there is no current ball.
        if (rewardType != Utils.AdRewardType.UseCowBall || ScoreCounter.currentBall == null)
            return;

        ScoreCounter.currentBall.GetComponent<SpriteRenderer>().sprite = cowBallSprite;
    }

    private IEnumerator DelayDisable()
    {
        // Deactivation waits 0.5 s of scaled time after the menu items are told to hide.
        yield return new WaitForSeconds(0.5f);

        gameObject.SetActive(false);
    }
}
