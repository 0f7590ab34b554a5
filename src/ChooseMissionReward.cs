/*
 * Shows the end-of-mission reward screen, which offers a normal and a double coin amount, pays
 * whichever the player taps and then returns to the menu scene. OnEnable takes both base amounts
 * from the current mission on the GameManager singleton and decides whether the mission's other
 * rewards are also granted. It also hides the double-reward panel and centers the normal one, and
 * OnDisable restores that layout from anchors cached in Awake. Both click handlers share the
 * _rewardCollected guard, so only the first tap pays out. After paying, they save the game and
 * build the menu stack that GoToMenu loads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;
using Utils;

public class ChooseMissionReward : MonoBehaviour
{
    #region Inspector
    public GameObject sparklePrefab;
    public RectTransform normalRewardParent;
    public GameObject doubleRewardParent;
    public RectTransform doubleRewardCoffin;

    public UnityEngine.UI.Text normalRewardText;
    public UnityEngine.UI.Text doubleRewardText;
    public UnityEngine.UI.Text topic;
    #endregion

    GameManager _gman;
    /// <summary>
    /// Cached in Awake so OnDisable can undo the horizontal centering that OnEnable applies.
    /// </summary>
    Vector2 _normalCoffinAnchorMin;
    Vector2 _normalCoffinAnchorMax;
    Vector2 _normalButtonAnchorMin;
    Vector2 _normalButtonAnchorMax;

    int _normalReward;
    int _doubleReward;
    /// <summary>
    /// Set by the first click and never cleared here, so every later click on either button returns
    /// without paying again.
    /// </summary>
    bool _rewardCollected;

    /// <summary>
    /// When true, a click also calls GiveRewards for the mission, besides adding coins. OnEnable
    /// sets it on every enable that gets past the early returns.
    /// </summary>
    bool _giveAllMissionRewards = true;


    DynamicGameObjectPool sparklePool;

    /// <summary>
    /// Runs once, before the first OnEnable, so the cached anchors are the layout's untouched
    /// values.
    /// </summary>
    void Awake()
    {
        //cache init anchors
        _normalCoffinAnchorMin = normalRewardParent.anchorMin;
        _normalCoffinAnchorMax = normalRewardParent.anchorMax;
    }

    void OnEnable()
    {
        // Fetched on each enable. The checks below return early when there is no current mission
        // or it is inactive, leaving the amounts, texts and layout unset for that showing.
        _gman = SingletonBase<GameManager>.Instance;

        // Sanity check
        if (_gman.currentMission == null)
        {
            return;
        }
        if (!_gman.currentMission.active)
        {
            return;
        }

        // Repeat completions take this branch: a mission pool is set, or there is none and the id
        // is 20000 or above, and it isn't the first completion. They offer the completed-mission
        // amount against the full amount and skip GiveRewards.
        if ((_gman.CurrentMissionPool != null || (_gman.CurrentMissionPool == null && _gman.currentMission.id >= 20000)) && !_gman.missionCompletedForFirstTime)
        {
            _normalReward = _gman.currentMission.CoinRewardAmountForCompletedMission();
            _doubleReward = _gman.currentMission.CoinRewardAmount();

            _giveAllMissionRewards = false;
        }
        else
        {
            // Example: a base reward of 12 gives a double of max(24, 30) = 30, while a base of 20
            // gives 40.
            _normalReward = _gman.currentMission.CoinRewardAmount();
            _doubleReward = Mathf.Max(_normalReward * 2, 30);

            // Clearing the flag here means the next enable takes the first branch whenever a pool
            // is set or the id is 20000 or above.
            _gman.missionCompletedForFirstTime = false;
            _giveAllMissionRewards = true;
        }

        // The texts show the multiplied amounts, which match what the click handlers add. For
        // example, a base of 30 with a multiplier of 2 shows 60.
        normalRewardText.text = (_normalReward * _gman.GetRewardMultiplier()).ToString();
        doubleRewardText.text = (_doubleReward * _gman.GetRewardMultiplier()).ToString();

        //disable the double reward stuff initially
        doubleRewardParent.SetActive(false);

        //center the normal coffin horizontally
        normalRewardParent.anchorMin = new Vector2(0.5f, normalRewardParent.anchorMin.y);
        normalRewardParent.anchorMax = new Vector2(0.5f, normalRewardParent.anchorMax.y);

        topic.text = SingletonBase<LocalizationManager>.Instance.GetString("your_gift");
    }

    void OnDisable()
    {
        // Undoes OnEnable's layout changes so the panels are back at their scene anchors, and
        // stops any coroutine running on this component.
        doubleRewardParent.SetActive(true);
        normalRewardParent.anchorMin = _normalCoffinAnchorMin;
        normalRewardParent.anchorMax = _normalCoffinAnchorMax;

        StopAllCoroutines();
    }

    public void OnClickNormalReward()
    {
        if (_rewardCollected)
        {
            return;
        }

        _rewardCollected = true;
        // The same multiplied amount is added to coins and reported as mission income. The mission
        // is flagged collected and saved before GoToMenu loads the next scene.
        _gman.PlayerData.coins += (_normalReward * _gman.GetRewardMultiplier());
        _gman.GotIncomeFromSource((_normalReward * _gman.GetRewardMultiplier()), "mission");

        if (_giveAllMissionRewards)
        {
            _gman.GiveRewards(_gman.currentMission, false);
        }
        _gman.currentMission.rewardCollected = true;
        _gman.SaveGame();
        AnalyticsController.Event("Reward collected", new[] { "Mission" }, new System.Collections.Generic.Dictionary<string, string>() { { "Double Reward", "false" } });

        // Set just before the scene change; nothing here clears it.
        _gman.showFlyingCoins = true;

        GoToMenu();
    }

    public void OnClickDoubleReward()
    {
        if (_rewardCollected)
        {
            return;
        }

        _rewardCollected = true;
        // Same sequence as OnClickNormalReward, but with the double amount and the analytics flag
        // "true".
        _gman.PlayerData.coins += (_doubleReward * _gman.GetRewardMultiplier());
        _gman.GotIncomeFromSource((_doubleReward * _gman.GetRewardMultiplier()), "mission");

        if (_giveAllMissionRewards)
        {
            _gman.GiveRewards(_gman.currentMission, false);
        }
        _gman.currentMission.rewardCollected = true;
        _gman.SaveGame();
        AnalyticsController.Event("Reward collected", new[] { "Mission" }, new System.Collections.Generic.Dictionary<string, string>() { { "Double Reward", "true" } });

        _gman.showFlyingCoins = true;

        GoToMenu();
    }

   

    void GoToMenu()
    {
        // Missions below id 20000 return through Main, ModeSelection and MissionMenu to
        // MissionSelection. Higher ids go through Main to SuperstarStadium. The list is cleared
        // first so entries from earlier visits don't pile up.
        if (_gman.currentMission.id < 20000)
        {
            _gman.initialMenuOrder.Clear();
            _gman.initialMenuOrder.Add(Menus.Main);
            _gman.initialMenuOrder.Add(Menus.ModeSelection);
            _gman.initialMenuOrder.Add(Menus.MissionMenu);
            _gman.initialMenuOrder.Add(Menus.MissionSelection);
        }
        else
        {
            _gman.initialMenuOrder.Clear();
            _gman.initialMenuOrder.Add(Menus.Main);
            _gman.initialMenuOrder.Add(Menus.SuperstarStadium);
        }


        // LoadScene only requests the load for a later frame, so the next line still runs here.
        SceneManager.LoadScene("Menu");
        SingletonBase<GameManager>.Instance.activeScene = Scenes.Menu;
    }

    IEnumerator Sparkle()
    {
        sparklePool = new DynamicGameObjectPool(sparklePrefab, 10, 2, doubleRewardCoffin);
        
        while(true)
        {
            yield return StartCoroutine(CoroutineUtils.WaitForUnscaledSeconds(.4f));

            Vector2 sparklePos = doubleRewardCoffin.anchoredPosition + new Vector2(Random.Range(-90, 90), Random.Range(-60, 60));
            GameObject sparkle = sparklePool.AcquireObject();
            RectTransform sparkleTransform = sparkle.GetComponent<RectTransform>();
            sparkleTransform.anchoredPosition = sparklePos;
        }
    }
}
