/*
 * Single-player mode selection. Classic and King of the Hill set the mode and go to car selection,
 * and Mission goes to the mission menu. Football sets up a match against the CPU and loads the
 * Game scene directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModeSelectionMenu : MenuScreenBase
{
	const bool DISABLE_MISSION_POOL_MENU = false;

	public GameObject missionButton,
	kothButton,
	classicButton;
	public GameObject missionText,
	kothText,
	classicText;

	protected override void Awake() {
		base.Awake();
	}

	public override void DidEnterMenu() {
		base.DidEnterMenu();
		AnalyticsController.Event("Enter Mode Selection Menu", new []{"Menu"});
	}

	public void OnClickClassic() {
		_gman.selectedGameMode = Utils.GameMode.Classic;
		TransitionToNextScreen(Utils.Menus.CarSelection);
	}

	public void OnClickFootball() {
		_gman.selectedGameMode = Utils.GameMode.Football;
		SingletonBase<AudioManager>.Instance.ChangeMusic(SingletonBase<AudioManager>.Instance.basicMusicFile);
		_gman.footballScore1 = 0;
		_gman.footballScore2 = 0;
		SingletonBase<GameManager>.Instance.currentMission = null;

		_gman.matchSettings.demoMode = false;
		// One player against the CPU, also after a two player match.
		_gman.matchSettings.p2AIOn = true;
		// One of the two arena levels is picked at random.
		int[] possibleArenas = new int[]{ 94, 95 };
		int randomArenaIndex = UnityEngine.Random.Range(0, possibleArenas.Length);
		_gman.matchSettings.level = possibleArenas[randomArenaIndex];
		// The integer form of Random.Range excludes its upper bound, so both helmets fall between
		// 940 and 965.
		int randomHelmet1 = UnityEngine.Random.Range(940, 966);
		int randomHelmet2 = UnityEngine.Random.Range(940, 966);
		_gman.matchSettings.p1Helmet = randomHelmet1;
		_gman.matchSettings.p2Helmet = randomHelmet2;
		_gman.matchSettings.gameMode = Utils.GameMode.Football;
		AnalyticsController.Event("Started Football", new []{"Game"});
		SceneManager.LoadScene ("Game");
		SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;
	}

	public void OnClickMission() {
		// Marks this guide item as seen before the mission menu opens.
		SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Add("DinosaurPoolGuide01");
		TransitionToNextScreen(Utils.Menus.MissionMenu);
	}

    public void OnClickKingOfTheHill() {
		_gman.selectedGameMode = Utils.GameMode.Koth;
		TransitionToNextScreen(Utils.Menus.CarSelection);
	}
}
