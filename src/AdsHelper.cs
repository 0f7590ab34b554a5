using UnityEngine;
using UnityEngine.Advertisements;
using Utils;

/// <summary>
/// Shows rewarded ads and hands out the reward when an ad was watched to the end.
/// </summary>
public class AdsHelper : SingletonBase<AdsHelper>
{
    public delegate void RewardEarnedEventHandler(AdRewardType rewardType, int amount);

    /// <summary>
    /// Raised once per ad watched to the end; the part of the game that owns a reward type
    /// listens for it and applies it.
    /// </summary>
    public static event RewardEarnedEventHandler RewardEarned;

    public void ShowRewardedAd(AdRewardType rewardType, string placement, int amount)
    {
        if (!Advertisement.IsReady(placement))
        {
            Debug.Log("No rewarded ad ready for " + placement);
            return;
        }
        ShowOptions options = new ShowOptions();
        options.resultCallback = result => AdEnded(result, rewardType, placement, amount);
        Advertisement.Show(placement, options);
    }

    /// <summary>
    /// Skipped or failed ads give nothing.
    /// </summary>
    private void AdEnded(ShowResult result, AdRewardType rewardType, string placement, int amount)
    {
        if (result != ShowResult.Finished)
        {
            Debug.Log("Rewarded ad " + placement + " ended " + result);
            return;
        }
        GameManager.Instance.adWatched = true;
        if (RewardEarned != null)
        {
            RewardEarned(rewardType, amount);
        }
    }
}
