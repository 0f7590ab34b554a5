/*
 * Shared behaviour for animated menu screens that sit under a MenuHandler. Show activates the
 * object and fires the Animator's "Show" trigger, and Hide fires "Hide". The transition-finished
 * callbacks report back to the handler, and OutTransitionFinished also deactivates the object.
 * Navigation requests go straight to the handler, which is looked up lazily in the parent
 * hierarchy. Once a screen has come in, DidEnterMenu drains the pending rewards held on the
 * GameManager and queues one handler popup per item. While a screen is enabled, it also listens
 * for in-app purchase events and shows a coin popup for each one.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(CanvasGroup))]
public class MenuScreenBase : MonoBehaviour, IMenuScreen
{
	/// <summary>
	/// Selected through the EventSystem on the first Update after each enable; a null value clears
	/// the selection.
	/// </summary>
	public GameObject firstSelectedButton = null;
	/// <summary>
	/// Set on the screen that shows the daily login reward when the menu starts.
	/// </summary>
	public DailyRewardPopup dailyRewardPopup;

	MenuHandler _menuHandlerScript;
	/// <summary>
	/// Looked up on the first read if it is not cached yet. Because of this, subclasses that
	/// override Start without calling base still get the handler through this getter.
	/// </summary>
	protected MenuHandler MenuHandlerScript
	{
		get { 
			if(_menuHandlerScript == null) {
				_menuHandlerScript = GetComponentInParent<MenuHandler>();
			}
			return _menuHandlerScript;
		}
		private set {
			_menuHandlerScript = value;
		}
	}
	protected RectTransform _rectTransform;
	protected Animator _animator;
	protected CanvasGroup _canvasGroup;
	protected GameManager _gman;

	/// <summary>
	/// Caches the required components. It also switches the shared match settings into demo mode
	/// whenever any screen wakes.
	/// </summary>
	protected virtual void Awake() {
		_animator = GetComponent<Animator>();
		_rectTransform = GetComponent<RectTransform>();
		_canvasGroup = GetComponent<CanvasGroup>();
		_gman = GameManager.Instance;
		_gman.matchSettings.demoMode = true;
	}

	protected virtual void Start() {
		// Reassigns the handler and logs an error if the Canvas has none; every later call through
		// MenuHandlerScript depends on it.
		MenuHandlerScript = GetComponentInParent<MenuHandler>();
		if(MenuHandlerScript == null) Debug.LogError("MenuHandler was not found. There has to be a MenuHandler component in the Canvas");
	}

	/// <summary>
	/// Arms the one-shot OnFirstFrame call and subscribes to purchase events. OnDisable
	/// unsubscribes, so only enabled screens show the purchase popup.
	/// </summary>
	protected virtual void OnEnable() {
		_firstFrame = true;
		AnalyticsController.IapBought += ShowIapBoughtPopup;
	}

	protected virtual void OnDisable() {
		AnalyticsController.IapBought -= ShowIapBoughtPopup;
	}

	private bool _firstFrame = false;
	/// <summary>
	/// Runs OnFirstFrame once per activation, on the first Update after OnEnable. Subclasses that
	/// override Update must call base to keep this behaviour.
	/// </summary>
	protected virtual void Update() {
		if(_firstFrame) {
			OnFirstFrame();
			_firstFrame = false;
		}
	}

	/*Overriden in Menus that need this*/
	protected virtual void OnAppleTVBackButtonClick() {
		TransitionToPreviousScreen();
	}

	protected virtual void OnFirstFrame() {
		EventSystem.current.SetSelectedGameObject(firstSelectedButton);
	}

	/// <summary>
	/// The object is activated before the trigger is set, because OutTransitionFinished leaves
	/// screens inactive.
	/// </summary>
	public virtual void Show() {
		gameObject.SetActive(true);
		_animator.SetTrigger("Show");
	}

	public virtual void Hide() {
		_animator.SetTrigger("Hide");
	}

	public virtual void TransitionToNextScreen(Utils.Menus toMenu) {
		MenuHandlerScript.TransitionToNextScreen(toMenu);
	}

	public virtual void TransitionToPreviousScreen() {
		MenuHandlerScript.TransitionToPreviousScreen();
	}

	/// <summary>
	/// Tells the handler that the incoming transition has ended, and only then lets DidEnterMenu
	/// queue the reward popups.
	/// </summary>
	protected virtual void InTransitionFinished() {
		MenuHandlerScript.ToTransitionFinished();
		DidEnterMenu();
	}

	/// <summary>
	/// The handler is told first, then the screen deactivates itself; Show is what reactivates it.
	/// </summary>
	public virtual void OutTransitionFinished() {
        MenuHandlerScript.FromTransitionFinished();
        gameObject.SetActive(false);
    }

	public virtual void WillEnterMenu() {}

	/// <summary>
	/// Once a screen is in, it shows what the game has given since: items unlocked by the
	/// statistics, gifts, completed challenges and, on the screen that has it, the daily reward.
	/// </summary>
	public virtual void DidEnterMenu() {
		// Each unlock condition returned by CheckUnlockConditions gets its own item-unlocked
		// popup.
		ShowRewardPopupsFromUnlockConditions(_gman.CheckUnlockConditions());
		foreach(Serializer.GiftItem gift in _gman.gifts) {
			ShowGiftPopup(gift);
		}
		// The list is cleared after the loop, so each gift popup is queued once; gifts added later
		// wait for the next screen that is entered.
		_gman.gifts.Clear();
		// A finished sports challenge first plays the completed state on this screen's child
		// challenge panel, if there is one, and then queues its reward popup. The field is cleared
		// so it is shown only once.
		if(_gman.CompletedSportsChallenge != null) {
			var panel = GetComponentInChildren<DailyChallengePopUpScript>();
			if(panel != null) {
				panel.ShowCompleted();
				panel.beginAndHidePopUp();
			}
			ShowDailyChallengeRewardPopup(_gman.CompletedSportsChallenge);
			_gman.CompletedSportsChallenge = null;
		}
		// Both kinds of challenge can be pending together, which gives two reward popups in one
		// call.
		if(_gman.CompletedDailyChallenge != null) {
			ShowDailyChallengeRewardPopup(_gman.CompletedDailyChallenge);
			_gman.CompletedDailyChallenge = null;
		}
		DateTime nextRewardTime;
		int day;
		// Because && short-circuits, TakeDailyRewardDay is only called on screens that have a
		// popup assigned. A day of 0 or less leaves the popup hidden. Example: a returned day of 3
		// initializes the popup with day 3 and the returned next reward time.
		if(dailyRewardPopup != null && (day = _gman.TakeDailyRewardDay(out nextRewardTime)) > 0) {
			dailyRewardPopup.Init(day, nextRewardTime);
			dailyRewardPopup.gameObject.SetActive(true);
		}
	}

	public virtual void DidExitMenu() {}



	/// <summary>
	/// Line breaks in the localized description become spaces before the text goes into the popup;
	/// an empty list queues nothing.
	/// </summary>
	private void ShowRewardPopupsFromUnlockConditions(List<StaticDataObjects.AchievementCondition> unlockedConditions) {
		if(unlockedConditions.Count > 0) {
			foreach(StaticDataObjects.AchievementCondition condition in unlockedConditions) {
				var description = condition.GetLocalizedDescription();
				description = description.Replace("\n", " ");
				ShowRewardPopup(condition.itemTypeToBeUnlocked, condition.itemToBeUnlockedID, description);
			}
		}
	}

	/// <summary>
	/// Cars and helmets use a 1.5x thumbnail scale and levels use 1x.
	/// </summary>
	private void ShowRewardPopup(Utils.ItemType itemType, int id, string description) {
		var popup = MenuHandlerScript.GetPopup(Utils.Popups.ItemUnlockedPopup);
        var btnCallback = new Popup.BtnDelegate(() => { popup.Hide(); });

        // Prize type starts as Car with a 1.5 scale. Any item type other than Level or Helmet
        // keeps these defaults, not just Car.
        var prizetype = CasinoMenu.Prize.Car;
        string titleLocalizationKey = StaticDataObjects.GetLocalizationKeyForItem(itemType, id);
        var scale = new Vector2(1.5f, 1.5f);
        if(itemType == Utils.ItemType.Car)
            prizetype = CasinoMenu.Prize.Car;
        else if(itemType == Utils.ItemType.Level) {
            prizetype = CasinoMenu.Prize.Level;
            scale = Vector2.one;
        }
        else if(itemType == Utils.ItemType.Helmet)
            prizetype = CasinoMenu.Prize.Helmet;

        // The thumbnail comes from CasinoMenu, chosen by prize type and item id.
        var thumbSprite = CasinoMenu.GetThumbSprite(prizetype, id);

        popup.Init(
            SingletonBase<LocalizationManager>.Instance.GetString("you_got"),
            SingletonBase<LocalizationManager>.Instance.GetString(titleLocalizationKey),
            description,
            string.Empty, string.Empty,
            thumbSprite, scale, btnCallback);

        MenuHandlerScript.ShowPopup(popup, false);
    }

	/// <summary>
	/// Builds the completion popup with two reward labels and callbacks. It then hides the second
	/// button and image and centres the first pair, so only button 1 is offered.
	/// </summary>
	private void ShowDailyChallengeRewardPopup(Serializer.DailyChallenge challenge) {
		var popup = MenuHandlerScript.GetPopup(Utils.Popups.DailyChallengeReward);
		var localization = SingletonBase<LocalizationManager>.Instance;
		var gman = SingletonBase<GameManager>.Instance;
        // Button 1 hands the challenge's rewards to GiveRewards and logs a non-doubled collection.
        var btnCallback1 = new Popup.BtnDelegate(() => { 
			gman.GiveRewards(challenge.rewards, true, "daily challenge");
			AnalyticsController.Event("Reward collected", new []{"Daily Challenge"}, new Dictionary<string, string>{{"Double Reward", "false"}});
			popup.Hide(); 
		});

		// Button 2 adds the coin reward times the reward multiplier directly to the player's
		// coins, reports the income and saves.
		var btnCallback2 = new Popup.BtnDelegate(() => {
			int amount = challenge.CoinRewardAmount() * gman.GetRewardMultiplier();
			gman.PlayerData.coins += amount;
			SingletonBase<GameManager>.Instance.GotIncomeFromSource(amount, "daily challenge");
			gman.SaveGame();
			AnalyticsController.Event("Reward collected", new []{"Daily Challenge"}, new Dictionary<string, string>{{"Double Reward", "true"}});
			popup.Hide();
		});

		// Descriptions that have replacement strings go through GetFormattedString; otherwise the
		// key is looked up plainly.
		string desc = challenge.descriptionReplaceStrings != null ? localization.GetFormattedString(challenge.descriptionKey, challenge.descriptionReplaceStrings) : localization.GetString(challenge.descriptionKey);

		// Example: a coin reward of 50 with a multiplier of 2 shows "100" here and "200" in the
		// second label.
		string moneyString1 = (challenge.CoinRewardAmount() * gman.GetRewardMultiplier()).ToString();

		string moneyString2 = (challenge.CoinRewardAmount() * gman.GetRewardMultiplier() * 2).ToString();

		popup.Init(localization.GetString("daily_challenge_complete"), desc, moneyString1, moneyString2, string.Empty, null, default(Vector2), btnCallback1, btnCallback2);
		popup.button2Obj.SetActive(false);
		popup.image2Obj.SetActive(false);

		// Setting x to 0 while keeping y moves the remaining button and image to the horizontal
		// centre.
		var button1RectTrans = popup.button1Obj.GetComponent<RectTransform>();
		button1RectTrans.anchoredPosition = new Vector2(0.0f, button1RectTrans.anchoredPosition.y);

		var image1RectTrans = popup.imageObj.GetComponent<RectTransform>();
		image1RectTrans.anchoredPosition = new Vector2(0.0f, image1RectTrans.anchoredPosition.y);

		MenuHandlerScript.ShowPopup(popup, false);
	}

	/// <summary>
	/// Shows the bought pack's coins over its name; the coins were added before the event.
	/// </summary>
	private void ShowIapBoughtPopup(string name, int coinAmount) {
		// Every enabled screen holds its own subscription, so each enabled screen queues its own
		// popup for one purchase.
		var popup = MenuHandlerScript.GetPopup(Utils.Popups.TextWithCoinShowerPopup);
		var btnCallback = new Popup.BtnDelegate(() => { popup.Hide(); });
		popup.Init(coinAmount.ToString(), name, string.Empty, string.Empty, string.Empty, null, default(Vector2), btnCallback);
		MenuHandlerScript.ShowPopup(popup, false);
	}

	/// <summary>
	/// Car gifts use the car's nameKey plus "_blue_built" as the sprite name and the car's
	/// localization key as text. Level gifts use "level" plus the level id and the level's name
	/// key. Helmet gifts only log an error, leaving the thumbnail and item text null, and so does
	/// any other type.
	/// </summary>
	private void ShowGiftPopup(Serializer.GiftItem item) {
		var popup = MenuHandlerScript.GetPopup(Utils.Popups.Gift);
		Sprite thumbnail = null;

		string itemDescription = null;

		if(item.type == Serializer.Mission.RewardType.Car) {
			var car = SingletonBase<GameManager>.Instance.GetCar(item.value);
			var carName = car.nameKey;
			thumbnail = SingletonBase<AssetManager>.Instance.GetSprite(carName + "_blue_built");
			itemDescription = SingletonBase<LocalizationManager>.Instance.GetString(car.localizationKey);
		}
		else if(item.type == Serializer.Mission.RewardType.Level) {
			var level = SingletonBase<GameManager>.Instance.GetLevel(item.value);
			thumbnail = SingletonBase<AssetManager>.Instance.GetSprite("level" + level.id);
			itemDescription = SingletonBase<LocalizationManager>.Instance.GetString(level.nameKey);
		} else if(item.type == Serializer.Mission.RewardType.Helmet) {
			Debug.LogError("Helmet gift not implemented in MenuScreenBase.cs");
		}

        var btnCallback = new Popup.BtnDelegate(() => { popup.Hide(); });
		// The gift's topic and description are localization keys; the item text is passed as it
		// is.
		popup.Init(
      		SingletonBase<LocalizationManager>.Instance.GetString(item.topic),
			SingletonBase<LocalizationManager>.Instance.GetString(item.description),
            itemDescription,
            string.Empty, string.Empty,
            thumbnail, default(Vector2), btnCallback);

		MenuHandlerScript.ShowPopup(popup, false);
	}
}
