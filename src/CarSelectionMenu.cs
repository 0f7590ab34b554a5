/*
 * Runs the pre-match menu where players pick cars, helmets and an arena from five scroll lists,
 * then starts the match. OnEnable lays out the lists for one human against the CPU or for two
 * humans. OnClickTapToJoin and OnClickUseCPU later switch player 2 between human and CPU through
 * _gman.matchSettings.p2AIOn. SwapCarsToHelmets flips the shared showCars flag and reads p2AIOn to
 * decide whether a red list appears. OnClickPlay writes the final settings, loads the game scene
 * and sends analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class CarSelectionMenu : MenuScreenBase {

	public GameObject chooseHelmetButton;
	public Sprite helmetUpImage;
	public Sprite helmetDownImage;
	public Sprite carUpImage;
	public Sprite carDownImage;

	public GameObject enableBlueCarsScrollButton;
	public GameObject enableRedCarsScrollButton;
	public GameObject enableBlueHelmetsScrollButton;
	public GameObject enableRedHelmetsScrollButton;
	public GameObject enableArenasScrollButton;

	public GameObject scrollViewCarsBlue; 
	public GameObject scrollViewCarsRed;
	public GameObject scrollViewHelmetsBlue;
	public GameObject scrollViewHelmetsRed;
	public GameObject scrollViewArenas;

	public GameObject tapToJoinButton;
	public Image scrollViewBgRed;
	public Sprite bgGray;
	public Sprite bgRed;
	public GameObject useCPUButton;
	public Text cpuOrP2Text;
	public GameObject caption;
	public GameObject startGameButton;

	private LocalizationManager lman;

	/// <summary>
	/// True while the car lists are shown and false while the helmet lists are; SwapCarsToHelmets
	/// toggles it and OnEnable resets it to true.
	/// </summary>
	private bool showCars = true;
	private bool _resourcesLoaded;

	private int _activeBlueCarID;
	private int _activeRedCarID;
	private int _activeBlueHelmetID;
	private int _activeRedHelmetID;
	private int _activeArena;
	

	
	bool _scrollListButtonSelected;
	bool _submitButtonDown;
	/// <summary>
	/// When true, the back button closes the scroll lists instead of leaving the screen.
	/// </summary>
	bool _scrollListActive;

	public GameObject carSelectionScrollViewItemPrefab;


	protected override void Update()
	{
		base.Update();

		// Checked every frame: the start button is interactable only when all five lists (arena,
		// both car lists, both helmet lists) report an unlocked item selected, so one locked pick
		// blocks starting.
		if (
			scrollViewArenas.GetComponent<ArenaScrollView>().UnlockedItemSelected
			&& scrollViewCarsBlue.GetComponent<CarScrollView>().UnlockedItemSelected
			&& scrollViewCarsRed.GetComponent<CarScrollView>().UnlockedItemSelected
			&& scrollViewHelmetsBlue.GetComponent<HelmetScrollView>().UnlockedItemSelected
			&& scrollViewHelmetsRed.GetComponent<HelmetScrollView>().UnlockedItemSelected
			)
			startGameButton.GetComponent<SoundButton>().interactable = true;
		else
			startGameButton.GetComponent<SoundButton>().interactable = false;

	}

	public override void Show()
	{
		base.Show();
		// Each list is refreshed every time the screen is shown, after the base screen logic has
		// run.
		scrollViewArenas.GetComponent<ArenaScrollView>().Refresh();
		scrollViewCarsBlue.GetComponent<CarScrollView>().Refresh();
		scrollViewCarsRed.GetComponent<CarScrollView>().Refresh();
		scrollViewHelmetsBlue.GetComponent<HelmetScrollView>().Refresh();
		scrollViewHelmetsRed.GetComponent<HelmetScrollView>().Refresh();
		
		if (SingletonBase<GameManager>.Instance.PlayerData.gamePhase  <= 0)
			GetComponent<Animator>().SetTrigger("OnBoard");
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		lman = SingletonBase<LocalizationManager>.Instance;

		var gman = SingletonBase<GameManager>.Instance;

		// The match copies the mode chosen before this menu.
		gman.matchSettings.gameMode = gman.selectedGameMode;

		// Layout depends on who controls each car; when player 1 is CPU-controlled neither branch
		// runs and the lists keep their current arrangement and visibility.
		if (gman.matchSettings.p1AIOn == false && gman.matchSettings.p2AIOn == true)
		{
			scrollViewCarsBlue.SetActive(true);
			scrollViewHelmetsBlue.SetActive(false);
			scrollViewCarsRed.SetActive(false);
			scrollViewHelmetsRed.SetActive(false);

			OnClickUseCPU();


			// With only one player choosing, the blue helmet list is moved onto the red helmet
			// list's slot.
			RectTransform blueHelmetsRt = scrollViewHelmetsBlue.transform as RectTransform;
			RectTransform targetListRt = scrollViewHelmetsRed.transform as RectTransform;

			blueHelmetsRt.anchorMin = targetListRt.anchorMin;
			blueHelmetsRt.anchorMax = targetListRt.anchorMax;
			// Anchors are copied first, then the parent changes, then the world position is
			// copied, so the list lands exactly on the target whatever its old parent was.
			blueHelmetsRt.parent = targetListRt.parent;
			blueHelmetsRt.position = targetListRt.position;

			showCars = true;

			// Player 2's car and helmet go back to 0; OnClickPlay reports a car ID of 0 as
			// "random".
			_gman.matchSettings.p2Car = 0;
			_gman.matchSettings.p2Helmet = 0;

			// The blue helmets enable button takes the red cars enable button's place, using the
			// same anchor, parent and position steps.
			RectTransform buttonUpRt = enableBlueHelmetsScrollButton.GetComponent<RectTransform>();
			RectTransform targetButtonUpRt = enableRedCarsScrollButton.GetComponent<RectTransform>();
			buttonUpRt.anchorMin = targetButtonUpRt.anchorMin;
			buttonUpRt.anchorMax = targetButtonUpRt.anchorMax;
			buttonUpRt.parent = targetButtonUpRt.parent;
			buttonUpRt.position = targetButtonUpRt.position;

			positionEnableScrolllistButtons();
		}
		else if (gman.matchSettings.p1AIOn == false && gman.matchSettings.p2AIOn == false)
		{
			scrollViewCarsBlue.SetActive(true);
			scrollViewHelmetsBlue.SetActive(false);
			scrollViewCarsRed.SetActive(true);
			scrollViewHelmetsRed.SetActive(false);

			// With two humans, the blue helmet list sits where the blue car list is, so swapping
			// to helmets replaces the blue cars in place.
			RectTransform blueHelmetsRt = scrollViewHelmetsBlue.transform as RectTransform;
			RectTransform targetListRt = scrollViewCarsBlue.transform as RectTransform;

			blueHelmetsRt.anchorMin = targetListRt.anchorMin;
			blueHelmetsRt.anchorMax = targetListRt.anchorMax;
			blueHelmetsRt.parent = targetListRt.parent;
			blueHelmetsRt.position = targetListRt.position;
	  
			showCars = true;


			RectTransform buttonUpRt = enableBlueHelmetsScrollButton.GetComponent<RectTransform>();
			RectTransform targetButtonUpRt = enableBlueCarsScrollButton.GetComponent<RectTransform>();
			buttonUpRt.anchorMin = targetButtonUpRt.anchorMin;
			buttonUpRt.anchorMax = targetButtonUpRt.anchorMax;
			buttonUpRt.parent = targetButtonUpRt.parent;
			buttonUpRt.position = targetButtonUpRt.position;

			positionEnableScrolllistButtons();
		}

		// After either branch, all five enable-list buttons are hidden every time the menu is
		// enabled.
		enableBlueCarsScrollButton.SetActive(false);
		enableRedCarsScrollButton.SetActive(false);
		enableBlueHelmetsScrollButton.SetActive(false);
		enableRedHelmetsScrollButton.SetActive(false);
		enableArenasScrollButton.SetActive(false);
	}

	protected override void OnAppleTVBackButtonClick()
	{
		// While a scroll list is active, back returns focus to firstSelectedButton and closes the
		// lists; only otherwise does it leave the screen.
		if (_scrollListActive == true)
		{
			EventSystem.current.SetSelectedGameObject(firstSelectedButton);
			disableAllScrollLists();
		}
		else
		{
			TransitionToPreviousScreen();
		}

	}

	private void SetupFootballMode()
	{
		// Called only from OnClickPlay when the mode is already Football, so this assignment keeps
		// the same value.
		_gman.selectedGameMode = Utils.GameMode.Football;
		SingletonBase<AudioManager>.Instance.ChangeMusic(SingletonBase<AudioManager>.Instance.basicMusicFile);
		_gman.footballScore1 = 0;
		_gman.footballScore2 = 0;

		SingletonBase<GameManager>.Instance.currentMission = null;

		// A helmet of -1 (each car's own) is written for both players just before a football
		// match starts.
		_gman.matchSettings.p1Helmet = -1;
		_gman.matchSettings.p2Helmet = -1;

	}

	// START SCROLLVIEW METHODS =================================================================================================================

	public void setArenaScrollActive()
	{

	}

	public void setBlueCarsScrollActive()
	{

	}

	public void setBlueHelmetsScrollActive()
	{

	}


	public void setRedCarsScrollActive()
	{

	}

	public void setRedHelmetsScrollActive()
	{

	}

	public void positionEnableScrolllistButtons()
	{

	}


	public void disableAllScrollLists()
	{

		// Each of the five lists gets the same four steps: touch and input control switched off,
		// touch from anywhere allowed, and any ongoing touches cancelled.
		ScrollViewBehavior carsBlueSVB = scrollViewCarsBlue.GetComponent<ScrollViewBehavior>();
		carsBlueSVB.touchEnabled = false;
		carsBlueSVB.inputControlEnabled = false;
		carsBlueSVB.allowTouchFromAnywhere = true;
		carsBlueSVB.CancelAllTouches();

		ScrollViewBehavior carsRedSVB = scrollViewCarsRed.GetComponent<ScrollViewBehavior>();
		carsRedSVB.touchEnabled = false;
		carsRedSVB.inputControlEnabled = false;
		carsRedSVB.allowTouchFromAnywhere = true;
		carsRedSVB.CancelAllTouches();

		ScrollViewBehavior helmetsBlueSVB = scrollViewHelmetsBlue.GetComponent<ScrollViewBehavior>();
		helmetsBlueSVB.touchEnabled = false;
		helmetsBlueSVB.inputControlEnabled = false;
		helmetsBlueSVB.allowTouchFromAnywhere = true;
		helmetsBlueSVB.CancelAllTouches();

		ScrollViewBehavior helmetsRedSVB = scrollViewHelmetsRed.GetComponent<ScrollViewBehavior>();
		helmetsRedSVB.touchEnabled = false;
		helmetsRedSVB.inputControlEnabled = false;
		helmetsRedSVB.allowTouchFromAnywhere = true;
		helmetsRedSVB.CancelAllTouches();

		ScrollViewBehavior arenaSVB = scrollViewArenas.GetComponent<ScrollViewBehavior>();
		arenaSVB.touchEnabled = false;
		arenaSVB.inputControlEnabled = false;
		arenaSVB.allowTouchFromAnywhere = true;
		arenaSVB.CancelAllTouches();

	}
	// END SCROLLVIEW METHODS =================================================================================================================

	public void OnClickTapToJoin()
	{
		// Hands player 2 to a human: the red car list, the use-CPU button, the red background and
		// the "P2" label appear; OnClickUseCPU undoes each of these.
		tapToJoinButton.SetActive(false);
		_gman.matchSettings.p2AIOn = false;
		scrollViewCarsRed.SetActive(true);
		useCPUButton.SetActive(true);
		scrollViewBgRed.sprite = bgRed;
		cpuOrP2Text.text = "P2";
	}

	public void OnClickUseCPU()
	{
		tapToJoinButton.SetActive(true);
		_gman.matchSettings.p2AIOn = true;
		scrollViewCarsRed.SetActive(false);
		useCPUButton.SetActive(false);
		scrollViewBgRed.sprite = bgGray;
		cpuOrP2Text.text = "CPU";

		// Besides reversing OnClickTapToJoin, the red car list is reset to its first item.
		scrollViewCarsRed.GetComponent<CarScrollView>().CurrentItem = 0;
		
	}

	public void OnClickPlay()
	{
		// Football setup runs before gameMode is copied into matchSettings.
		if (_gman.selectedGameMode == Utils.GameMode.Football)
			SetupFootballMode();
		
		_gman.matchSettings.gameMode = _gman.selectedGameMode;
		// Every screen's Awake puts the menu's demo mode back on; the match is a real one.
		_gman.matchSettings.demoMode = false;

		// LoadScene completes on a later frame, so the lines below still run in this scene.
		SceneManager.LoadScene("Game");
		SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;

		// An ID of 0 is reported as "random"; any other ID is looked up for its nameKey. Example:
		// p1Car 0 and level 3 send Car "random" and Level GetLevel(3).nameKey.
		string carName1 = _gman.matchSettings.p1Car == 0 ? "random" : _gman.GetCar(_gman.matchSettings.p1Car).nameKey;
		string carName2 = _gman.matchSettings.p2Car == 0 ? "random" : _gman.GetCar(_gman.matchSettings.p2Car).nameKey;
		string levelName = _gman.matchSettings.level == 0 ? "random" : _gman.GetLevel(_gman.matchSettings.level).nameKey;

		var analytics = "Car Selection P1";
		// Every event goes under the path Game, Start; the P1 car and level events always go out,
		// the P2 car event only when player 2 is human.
		string[] eventPath = { "Game", "Start"};
		Dictionary<string, string> analyticsParameter = new Dictionary<string, string>();
		analyticsParameter.Add("Car", carName1);
		AnalyticsController.Event(analytics, eventPath, analyticsParameter);
		
		analytics = "Level Selection";
		analyticsParameter = new Dictionary<string, string>();
		analyticsParameter.Add("Level", levelName);
		AnalyticsController.Event(analytics, eventPath, analyticsParameter);
		
		if (_gman.matchSettings.p2AIOn == false)
		{
			analytics = "Car Selection P2";
			analyticsParameter = new Dictionary<string, string>();
			analyticsParameter.Add("Car", carName2);
			AnalyticsController.Event(analytics, eventPath, analyticsParameter);
			
			Debug.Log("Log car p1 " + carName1 + " car p2 " + carName2 + " level " + levelName);
		}
		else
		{
			Debug.Log("Log car p1 " + carName1 + " level " + levelName);
		}
	}
	

	public void SwapCarsToHelmets()
	{
		// showCars starts true, so the first call switches to the helmet lists.
		showCars = !showCars;

		if (showCars == true)
		{
			// SpriteState is a struct, so it is copied, changed and assigned back. While cars are
			// shown the toggle button wears the helmet images, and while helmets are shown it
			// wears the car images; red lists appear only when player 2 is human.
			SpriteState st = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
			st.pressedSprite = helmetDownImage;
			chooseHelmetButton.GetComponent<SoundButton>().spriteState = st;
			chooseHelmetButton.GetComponent<Image>().sprite = helmetUpImage;
			scrollViewCarsBlue.SetActive(true);
			scrollViewCarsRed.SetActive(!_gman.matchSettings.p2AIOn);
			scrollViewHelmetsBlue.SetActive(false);
			scrollViewHelmetsRed.SetActive(false);

		}
		else
		{
			SpriteState st = chooseHelmetButton.GetComponent<SoundButton>().spriteState;
			st.pressedSprite = carDownImage;
			chooseHelmetButton.GetComponent<SoundButton>().spriteState = st;
			chooseHelmetButton.GetComponent<Image>().sprite = carUpImage;
			scrollViewCarsBlue.SetActive(false);
			scrollViewCarsRed.SetActive(false);
			scrollViewHelmetsBlue.SetActive(true);
			scrollViewHelmetsRed.SetActive(!_gman.matchSettings.p2AIOn);
		}

	}

}
