/*
 * Runs a five-day login reward strip. Init takes the running day number and the next reward time,
 * then picks the first panel for days 1–5 or a second panel for later days. It labels five slots
 * with day numbers and coin amounts and colors them as past, current or future. Enabling the
 * object after Init schedules GiveReward, which pays coins with a flying-coins effect, or on every
 * fifth day grants a random locked item and slides in the next five days. After the reward
 * animation, a per-second countdown and a spin button appear, and repeated taps on the image area
 * can show an exclamation bubble. Disabling resets the panel positions and requires Init again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class DailyRewardPopup : PopupBase
{
	public GameObject closeButton;
	public GameObject[] spinLights;
	public ParticleSystem[] sparkles;
	public GameObject timeUntilRewardObj;
	public GameObject spinButton;
	public GameObject exclamationBubble;

	public GameObject firstSetOfDaysPanel;
	public GameObject nextSetOfDaysPanel;
	public GameObject nextSetOfDaysAnimatedPanel;

	public GameObject flyingCoinsParticleSystemObj;

	public Sprite bgPastDay;
	public Sprite bgCurrentDay;
	public Sprite bgFutureDay;
	public Sprite underGlowCurrentDay;

	private GameObject _activeSetOfDays;
	private Text _timeUntilRewardLabel;

	/// <summary>
	/// 0 idle, 1 reward being given, 2 reward shown. Init is ignored at 1, RewardAnimationFinished
	/// returns early at 2, and image-area taps count only at 2.
	/// </summary>
	private int _state;
	/// <summary>
	/// _day is the running day given to Init; _dayIndex is its slot, 0 to 4, in the visible strip.
	/// </summary>
	private int _day;
	private int _dayIndex;

	private DateTime _nextRewardTime;

	private bool _initialized;

	private int _clicksOnImageAreacount = 0;
	private bool _showingBubble = false;

	protected override void Awake()
	{
		base.Awake ();
	}

	protected override void Start()
	{
		base.Start ();
		// The countdown text is found by the child name "Label" under timeUntilRewardObj.
		_timeUntilRewardLabel = timeUntilRewardObj.transform.FindChild ("Label").GetComponent<Text> ();
	}

	protected override void OnEnable()
	{
		// Enabling before Init does nothing, so Init must be called before the object is activated
		// for the reward to be given.
		if (!_initialized)
			return;

		base.OnEnable ();
		flyingCoinsParticleSystemObj.SetActive (false);
		closeButton.SetActive (true);
		// GiveReward runs 0.65 s later through Invoke, which follows scaled time.
		Invoke ("GiveReward", 0.65f);
	}

	protected override void OnDisable()
	{
		if (!_initialized)
			return;

		base.OnDisable ();
		// Stops the countdown and bubble coroutines; calls already scheduled with Invoke are not
		// stopped by this.
		StopAllCoroutines();
		_showingBubble = false;

		Vector2 v;

		v = firstSetOfDaysPanel.GetComponent<RectTransform>().anchoredPosition;
		// Puts the panels back at their starting x so the slide animations begin from the same
		// place next time; the animated panel waits at x 455.
		firstSetOfDaysPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, v.y);
		v = nextSetOfDaysPanel.GetComponent<RectTransform>().anchoredPosition;
		nextSetOfDaysPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, v.y);
		v = nextSetOfDaysAnimatedPanel.GetComponent<RectTransform>().anchoredPosition;
		nextSetOfDaysAnimatedPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(455, v.y);

		// Forces a fresh Init before the next OnEnable gives a reward.
		_initialized = false;
	}

	public void Init(int day, DateTime nextRewardTime)
	{
		// Ignored while a reward is being given, so the strip is not rebuilt in the middle of the
		// animation.
		if (_state == 1)
			return;

		_day = day;
		_nextRewardTime = nextRewardTime.Copy<DateTime>();

		closeButton.SetActive (false);
		timeUntilRewardObj.SetActive (false);
		spinButton.SetActive (false);
		exclamationBubble.SetActive (false);

		HideSpinLights();
		HideSparkles();

		SelectActiveSetOfDays (_day);

		// firstDay is the day shown in the strip's first slot. Day 7: 7/5 = 1, remainder 2,
		// firstDay 6. Day 10: 2 and 0 give 11, minus 5 gives 6, so day 10 stays in the 6–10 strip.
		// Day 5: 6 minus 5 gives 1.
		int days = day / 5;
		int remainder = day % 5;

		int firstDay = (days * 5) + 1;

		if (days > 0)
		{
			if (remainder == 0)
			{
				firstDay -= 5;
			}
		}

		// display labels
		GameObject[] dayObjects = GetDaysFromPanel (_activeSetOfDays);
		SetRunningDayLabels(dayObjects, firstDay);
		SetRunningRewardLabels (dayObjects, firstDay);

		// A remainder of 0 means the fifth slot, so -1 maps to 4; day 7 gives index 1 and day 10
		// gives 4.
		_dayIndex = remainder - 1;

		// set colors
		if (_dayIndex == -1)
		{
			_dayIndex = 4;
		}

		for (int i = 0; i < dayObjects.Length; i++)
		{
			Image baseImage = dayObjects[i].transform.FindChild("BaseImage").GetComponent<Image>();
			Image underglowImage = dayObjects[i].transform.FindChild("Glow").GetComponent<Image>();
			Image checkMark = dayObjects[i].transform.FindChild("CheckMark").GetComponent<Image>();
			underglowImage.enabled = false;
			checkMark.enabled = false;

			// The sparkles and spinLights arrays are indexed by slot, so each needs at least five
			// entries in slot order.
			if (i < _dayIndex)
			{
				baseImage.sprite = bgPastDay;
				checkMark.enabled = true;
				sparkles[i].enableEmission = true;
			}
			else if (i == _dayIndex)
			{
				baseImage.sprite = bgCurrentDay;
				underglowImage.enabled = true;
				underglowImage.sprite = underGlowCurrentDay;
				spinLights[i].SetActive(true);
			}
			else if (i > _dayIndex)
			{
				baseImage.sprite = bgFutureDay;
			}
		}

		_initialized = true;
	}

	/// <summary>
	/// Writes consecutive day numbers into the five slots, starting at firstDay.
	/// </summary>
	private void SetRunningDayLabels(GameObject[] days, int firstDay)
	{
		for (int i = 0; i < days.Length; i++)
		{
			Text dayText = days[i].transform.FindChild("DayLabel").GetComponent<Text>();
			dayText.text = (firstDay+i).ToString();
		}
	}

	private void SetRunningRewardLabels(GameObject[] days, int firstDay)
	{
		for (int i = 0; i < days.Length; i++)
		{
			Text rewardText = days[i].transform.FindChild("RewardLabel").GetComponent<Text>();
			int reward = GetRewardAmount(firstDay+i);
			// -1 from GetRewardAmount marks an item day, shown as "?".
			if (reward == -1)
			{
				rewardText.text = "?";
			}
			else
			{
				rewardText.text = reward.ToString();
			}
		}
	}

	private IEnumerator UpdateTimeField()
	{
		while (true)
		{
			DateTime timeNow =  GameManager.Instance.GetServerOrDeviceTime();
			TimeSpan timeUntilReward;

			// Compare returns -1 when the reward time is already past; the span is then clamped to
			// zero so no negative time is shown.
			if (DateTime.Compare(_nextRewardTime, timeNow) == -1)
			{
				// time is up, the next reward time is now
				timeUntilReward = TimeSpan.Zero;
			}
			else
			{
				timeUntilReward = _nextRewardTime - timeNow;
			}


			string textPart = LocalizationManager.Instance.GetString("next_reward_in");
			// Same ticks-to-DateTime trick as a clock face; 3 h 2 min left gives "03:02:00".
			string timePart = new DateTime(timeUntilReward.Ticks).ToString("HH:mm:ss");
			_timeUntilRewardLabel.text = textPart + " " + timePart;

			// WaitForSeconds follows scaled time.
			yield return new WaitForSeconds(1);
		}
	}

	private void GiveReward()
	{
		// Setting state 1 blocks Init until the reward cycle finishes.
		_state = 1;
		GameObject[] days = GetDaysFromPanel (_activeSetOfDays);

		int amount = GetRewardAmount (_day);

		// On item days, the win popup lasts animDuration, and the next five days slide in after
		// that same delay.
		if (amount == -1)
		{
			// give a car and spin animation should take in total 3 seconds
			float animDuration = 3f;
			TryGiveRewardItem (animDuration);
			Invoke ("SlideInNextSetOf5Days", animDuration);
			Invoke ("RewardAnimationFinished", 3.0f);
		}
		else
		{
			// Coins are added directly and reported as income from "daily reward".
			GameManager.Instance.PlayerData.coins+= amount;
			GameManager.Instance.GotIncomeFromSource(amount, "daily reward");

			// The coin effect starts from the current day's slot.
			flyingCoinsParticleSystemObj.transform.position = days[_dayIndex].GetComponent<RectTransform>().position;
			ParticleSystem ps = flyingCoinsParticleSystemObj.GetComponent<ParticleSystem>();
			flyingCoinsParticleSystemObj.SetActive (true);
			ps.Play ();
			// Waits for the particle system's duration plus half a second.
			Invoke ("RewardAnimationFinished", ps.duration+0.5f);
		}
	}

	private void RewardAnimationFinished()
	{
		// The guard makes this run only once per reward.
		if (_state == 2)
			return;
		Invoke ("ShowTimer", 0.3f);
		Invoke ("ShowSpinButton", 0.6f);
		GameObject[] days = GetDaysFromPanel (_activeSetOfDays);
		days [_dayIndex].transform.FindChild ("CheckMark").GetComponent<Image> ().enabled = true;
		// Unity cannot start a coroutine on an inactive object, so the countdown starts only if
		// the popup is still shown.
		if (gameObject.activeSelf)
		{
			StartCoroutine (UpdateTimeField ());
		}
		_state = 2;
	}

	private void ShowTimer()
	{
		timeUntilRewardObj.SetActive (true);
	}

	private void ShowSpinButton()
	{
		spinButton.SetActive (true);
	}

	private void ShowExitButton()
	{
		closeButton.SetActive (true);
	}

	public void OnClickExit()
	{
		// Returning to state 0 lets the next Init through.
		_state = 0;
		gameObject.SetActive (false);
	}

	public void OnClickCasino()
	{
		OnClickExit ();
		MenuHandlerScript.TransitionToNextScreen (Utils.Menus.Casino);
	}

	public void OnClickImageArea()
	{
		if (_state == 2)
		{
			// Every third tap while the reward is shown starts the bubble.
			_clicksOnImageAreacount++;
			if (_clicksOnImageAreacount > 2)
			{
				_clicksOnImageAreacount = 0;
				StartCoroutine (ShowExclamationBubble ());
			}
		}
	}

	private void SelectActiveSetOfDays(int day)
	{
		firstSetOfDaysPanel.SetActive (false);
		nextSetOfDaysPanel.SetActive (false);
		nextSetOfDaysAnimatedPanel.SetActive (false);

		// Days 1–5 use the first panel; every later day uses nextSetOfDaysPanel.
		if (day <= 5)
		{
			_activeSetOfDays = firstSetOfDaysPanel;
		}
		else
		{
			_activeSetOfDays = nextSetOfDaysPanel;
		}
		_activeSetOfDays.SetActive (true);
	}

	private IEnumerator ShowExclamationBubble()
	{
		// Only one bubble at a time; taps during its 3 seconds start nothing new.
		if (_showingBubble)
			yield break;

		_showingBubble = true;
		exclamationBubble.SetActive (true);
		Animator animator = exclamationBubble.GetComponent<Animator> ();

		animator.SetTrigger ("Show");
		yield return new WaitForSeconds (3f);
		animator.SetTrigger ("Hide");
		_showingBubble = false;
	}

	private void SlideInNextSetOf5Days()
	{
		GameObject[] days = GetDaysFromPanel (nextSetOfDaysAnimatedPanel);
		// The strip after an item day starts at _day + 1, so day 5 leads to days 6–10.
		SetRunningDayLabels (days, _day+1);
		SetRunningRewardLabels (days, _day+1);

		nextSetOfDaysAnimatedPanel.SetActive (true);
		nextSetOfDaysAnimatedPanel.GetComponent<Animator> ().SetTrigger ("SlideIn");
		_activeSetOfDays.GetComponent<Animator> ().SetTrigger ("SlideOut");
	}

	/// <summary>
	/// Slots are looked up by the child names Day1 to Day5, so every panel needs all five.
	/// </summary>
	private GameObject[] GetDaysFromPanel(GameObject panel)
	{
		GameObject[] days = new GameObject[5];
		Transform t = panel.transform;
		days[0] = t.FindChild("Day1").gameObject;
		days[1] = t.FindChild("Day2").gameObject;
		days[2] = t.FindChild("Day3").gameObject;
		days[3] = t.FindChild("Day4").gameObject;
		days[4] = t.FindChild("Day5").gameObject;

		return days;
	}

	// -1 means no coins but spinner
	private int GetRewardAmount(int day)
	{
		// Every multiple of 5, including 0, returns -1 before the switch. Days 1–4 and 6–9 have
		// set amounts, and any other day pays 400; day 11 pays 400 and day 15 gives -1.
		if (day % 5 == 0)
		{
			return -1;
		}

		switch (day)
		{
		case 1:
			return 100;
		case 2:
			return 150;
		case 3:
			return 200;
		case 4:
			return 250;
		case 6:
			return 300;
		case 7:
			return 325;
		case 8:
			return 350;
		case 9:
			return 375;
		default:
			return 400;
		}
	}

	/// <summary>
	/// Pairs an item type with its id so locked cars, helmets and levels can be drawn from one
	/// list.
	/// </summary>
	private class RewardItem
	{
		public Utils.ItemType itemType;
		public int id;

		public RewardItem(Utils.ItemType itemType, int id)
		{
			this.itemType = itemType;
			this.id = id;
		}
	}

	private void TryGiveRewardItem(float popupShowDuration)
	{
		// get the item from the item lists and give the item to the player. If there isn't enough items then play a coin animation
		// like all items are unlocked.

		HashSet<int> cars = GameManager.Instance.GetLockedItems(Utils.ItemType.Car, Utils.UnlockedBy.SlotMachine);
		HashSet<int> helmets = GameManager.Instance.GetLockedItems(Utils.ItemType.Helmet, Utils.UnlockedBy.SlotMachine);
		HashSet<int> levels = GameManager.Instance.GetLockedItems(Utils.ItemType.Level, Utils.UnlockedBy.SlotMachine);

		// When nothing is left to unlock, 500 coins and a text popup are given instead of an item.
		if (cars.Count + helmets.Count + levels.Count == 0)
		{
			Popup p = MenuHandlerScript.GetPopup(Utils.Popups.TextWithCoinShowerPopup);
			GameManager.Instance.PlayerData.coins += 500;
			GameManager.Instance.GotIncomeFromSource(500, "daily reward");
			p.Init("500", LocalizationManager.Instance.GetString("youve_already_unlocked"), string.Empty, string.Empty, string.Empty, null, default(Vector2), null, null, 2);
			MenuHandlerScript.ShowPopup(p, true);
			return;
		}

		// Flattening all three sets into one list gives every locked item the same chance whatever
		// its type; with 3 cars and 1 helmet, the helmet has a 1 in 4 chance.
		int[] carArray = new int[cars.Count];
		int[] helmetArray = new int[helmets.Count];
		int[] levelArray = new int[levels.Count];

		cars.CopyTo(carArray);
		helmets.CopyTo(helmetArray);
		levels.CopyTo(levelArray);

		List<RewardItem> list = new List<RewardItem>();
		foreach (int id in carArray)
		{
			list.Add(new RewardItem(Utils.ItemType.Car, id));
		}
		foreach (int id in helmetArray)
		{
			list.Add(new RewardItem(Utils.ItemType.Helmet, id));
		}
		foreach (int id in levelArray)
		{
			list.Add(new RewardItem(Utils.ItemType.Level, id));
		}

		// The integer Range excludes its upper bound, so the index runs from 0 to Count - 1.
		RewardItem rewardItem = list[UnityEngine.Random.Range(0, list.Count)];

		GameManager.Instance.AddItemToPlayersCollection(rewardItem.itemType, rewardItem.id, true);

		Sprite sprite = null;
		string name = string.Empty;
		Vector2 shardAmount = new Vector2(2f, 2f);

		// Only cars and levels get a sprite, so a helmet is added to the collection without a win
		// popup; cars show a shard amount of (2, 2) and levels (1, 1).
		if (rewardItem.itemType == Utils.ItemType.Car)
		{
			sprite = CasinoMenu.GetThumbSprite(CasinoMenu.Prize.Car, rewardItem.id);
			name = CasinoMenu.GetPrizeName(CasinoMenu.Prize.Car, rewardItem.id);
		}
		else if (rewardItem.itemType == Utils.ItemType.Level)
		{
			sprite = CasinoMenu.GetThumbSprite(CasinoMenu.Prize.Level, rewardItem.id);
			name = CasinoMenu.GetPrizeName(CasinoMenu.Prize.Level, rewardItem.id);
			shardAmount = new Vector2(1f, 1f);
		}

		if (sprite != null)
		{
			Popup p = MenuHandlerScript.GetPopup(Utils.Popups.WinPopup);
			p.Init(LocalizationManager.Instance.GetString("you_got"), LocalizationManager.Instance.GetString(name), string.Empty, string.Empty, string.Empty, sprite, shardAmount, null, null, popupShowDuration);
			MenuHandlerScript.ShowPopup(p, true);
		}

	}

	/// <summary>
	/// Clears current-day highlights left over from an earlier Init.
	/// </summary>
	private void HideSpinLights()
	{
		for (int i = 0; i < spinLights.Length; i++)
		{
			spinLights[i].SetActive(false);
		}
	}

	private void HideSparkles()
	{
		for (int i = 0; i < sparkles.Length; i++)
		{
			sparkles[i].enableEmission = false;
		}
	}

}
