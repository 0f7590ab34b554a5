/*
 * Two-player mode selection. Local play goes to car selection, and local football loads the Game
 * scene with both players human. The Wi-Fi options set a multiplayer mode, show the sibling
 * MultiplayerInfoScreen and ask the NetworkConnector on GameManager to find a game. On entry the
 * screen reports why the last network match ended, unless the player left on their own, and then
 * clears that information.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ModeSelectionMenu2P : MenuScreenBase
{
	GameObject _multiplayerInfoScreen;
	/// <summary>
	/// Finds the parent's child named "MultiplayerInfoScreen" once and caches it.
	/// </summary>
	GameObject GetMultiplayerInfoScreen() {
		if(_multiplayerInfoScreen == null) {
            _multiplayerInfoScreen = transform.parent.FindChild("MultiplayerInfoScreen").gameObject;
		}
		return _multiplayerInfoScreen;
	}

    /// <summary>
    /// Empty override, so the base handler lookup and the missing-handler error are skipped;
    /// MenuHandlerScript still finds the handler lazily.
    /// </summary>
    protected override void Start() {
    }

    protected override void OnEnable() {
        base.OnEnable();
    }

    public override void DidEnterMenu() {
        base.DidEnterMenu();
        // Only these three errors open the info screen; the two opponent-left cases differ only by
        // the mid-game flag passed on.
        if(!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.OpponentLeft) {
            GetMultiplayerInfoScreen().SetActive(true);
            GetMultiplayerInfoScreen().GetComponent<MultiplayerInfoScreen>().ShowOpponentLeftScreen(false);
        } else if(!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.OpponentLeftMidGame) {
            GetMultiplayerInfoScreen().SetActive(true);
            GetMultiplayerInfoScreen().GetComponent<MultiplayerInfoScreen>().ShowOpponentLeftScreen(true);
        } else if(!MyNetworkManager.disconnectionInfo.disconnectedMyself && MyNetworkManager.disconnectionInfo.error == MultiplayerErrors.NetworkProblem) {
            GetMultiplayerInfoScreen().SetActive(true);
            GetMultiplayerInfoScreen().GetComponent<MultiplayerInfoScreen>().ShowDisconnectedScreen();
        }
        // Reset after reading, so the same disconnection is reported only once.
        MyNetworkManager.disconnectionInfo.error = MultiplayerErrors.None;
        MyNetworkManager.disconnectionInfo.disconnectedMyself = false;
    }

    public void OnClickLocal() {
		_gman.selectedGameMode = Utils.GameMode.Classic;
		// Both helmets are reset to 0 for local classic play.
		_gman.matchSettings.p1Helmet = 0;
		_gman.matchSettings.p2Helmet = 0;
		TransitionToNextScreen(Utils.Menus.CarSelection);
    }

    public void OnClickFootball() {
	    SetupFootballMode();
		_gman.matchSettings.gameMode = Utils.GameMode.Football;
		_gman.matchSettings.demoMode = false;
		// Two players on this device.
		_gman.matchSettings.p2AIOn = false;
		SceneManager.LoadScene("Game");
		SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;
    }

	/// <summary>
	/// Shared by local and Wi-Fi football: both cars are set to 1 and the level to 94. Helmets are
	/// drawn with System.Random, whose Next excludes 966, giving values from 940 to 965.
	/// </summary>
	private void SetupFootballMode() {
		_gman.selectedGameMode = Utils.GameMode.Football;
		SingletonBase<AudioManager>.Instance.ChangeMusic(SingletonBase<AudioManager>.Instance.basicMusicFile);
		_gman.footballScore1 = 0;
		_gman.footballScore2 = 0;
		SingletonBase<GameManager>.Instance.currentMission = null;
		_gman.matchSettings.p1Car = 1;
		_gman.matchSettings.p2Car = 1;
		System.Random rand = new System.Random ();
		_gman.matchSettings.level = 94;
		int randomHelmet1 = rand.Next(940, 966);
		int randomHelmet2 = rand.Next(940, 966);
		_gman.matchSettings.p1Helmet = randomHelmet1;
		_gman.matchSettings.p2Helmet = randomHelmet2;
	}

	public void OnClickWifi() {
		// The level is reset to 0 before matchmaking starts.
		_gman.matchSettings.level = 0;
		_gman.multiplayerSettings.multiplayerMode = GameManager.MultiplayerMode.Classic;
		_gman.selectedGameMode = Utils.GameMode.Multiplayer;
		GameObject infoScreenGO = GetMultiplayerInfoScreen();
		infoScreenGO.SetActive(true);
		SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().FindGame(infoScreenGO);
	}

	public void OnClickWifiFootball() {
		// Keeps the car, level and helmet settings from SetupFootballMode for the network football
		// match.
		SetupFootballMode();
		_gman.multiplayerSettings.multiplayerMode = GameManager.MultiplayerMode.Football;
		_gman.selectedGameMode = Utils.GameMode.Multiplayer;
		GameObject infoScreenGO = GetMultiplayerInfoScreen();
		infoScreenGO.SetActive(true);
		SingletonBase<GameManager>.Instance.GetComponent<NetworkConnector>().FindGame(infoScreenGO);
	}
}
