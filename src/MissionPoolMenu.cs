/*
 * Mission pool screen drawn over a shared BackgroundScene. Entering a pool stores it on
 * GameManager, switches the background to the pool's level in King of the Hill mode, changes the
 * music and moves on to mission selection. Going back restores the scene's own level and mode.
 * Locked pools can be bought with coins. The BackgroundScene is found once and then cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionPoolMenu : MenuScreenBase
{
	public MissionPoolRingView ringView;
    public Text             titleText;
    public Text             coinText;
    public Text             keyText;
	public Button       playButton;
	public Button 		unlockButton;
	public GameObject	lockedInfo;
	public Text 		unlockPriceLabel;
	public Text 		unlockButtonPriceLabel;

    BackgroundScene _bgScene;
    int _currentBGLevel;
    public void EnterSelectedMissionPool() {
		SingletonBase<GameManager>.Instance.CurrentMissionPool = ringView.CurrentPool;
        // Called for its side effect: the first lookup records the scene's level in
        // _currentBGLevel, which ChangeBGLevel compares against.
        BgScene();
        // A pool background id of 0 means the scene's own level is used, which ChangeBGLevel then
        // skips as unchanged.
        int missionScreenBGLevel = ringView.CurrentPool.menuBackgroundLevelID != 0 ? ringView.CurrentPool.menuBackgroundLevelID : BgScene().bgLevelID;
        ChangeBGLevel(missionScreenBGLevel, Utils.GameMode.Koth);
        MenuHandlerScript.TransitionToNextScreen(Utils.Menus.MissionSelection);
		string musicFile = SingletonBase<GameManager>.Instance.CurrentMissionPool.musicFile;
		// Pools without a music file fall back to the basic track.
		if(musicFile == null) {
			musicFile = SingletonBase<AudioManager>.Instance.basicMusicFile;
		}
        SingletonBase<AudioManager>.Instance.ChangeMusic(musicFile);
    }

    public void IAPOnClick() {
		MenuHandlerScript.TransitionToNextScreen(Utils.Menus.IAPShop);
	}

	public void UnlockSelectedMissionPool() {
		// The price shown on the button is paid (with too few coins, the shop opens) and the game
		// saved at once. The item and buttons are then refreshed so the lock display changes
		// straight away.
		if (_gman.PlayerData.coins < ringView.CurrentPool.unlockPrice) {
			IAPOnClick();
			return;
		}
		_gman.PlayerData.coins -= ringView.CurrentPool.unlockPrice;
		coinText.text = _gman.PlayerData.coins.ToString();
		ringView.CurrentPool.lockOpened = true;
		SingletonBase<GameManager>.Instance.SaveGame ();
		MissionPoolItem item = ringView.ObjectAtIndex(ringView.CurrentItem, false).GetComponent<MissionPoolItem>();
		item.Refresh ();
		ringView.RefreshButtons (ringView.CurrentPool);
	}

    public override void WillEnterMenu() {
        base.WillEnterMenu();
        BgScene().MoveCamera(true);
        titleText.font = SingletonBase<LocalizationManager>.Instance.GetCurrentFontFamily();
	}

    public override void DidEnterMenu() {
        base.DidEnterMenu();
		coinText.text = SingletonBase<GameManager>.Instance.PlayerData.coins.ToString ();
		AnalyticsController.Event("Enter Mission Pool Menu", new []{"Menu"});
	}

    public override void Hide() {
        base.Hide();
        BgScene().MoveCamera(false);
    }

    /// <summary>
    /// After the handler goes back, restores the scene's level and mode and then its background
    /// cars.
    /// </summary>
    public override void TransitionToPreviousScreen() {
        base.TransitionToPreviousScreen();
        ChangeBGLevel(BgScene().bgLevelID, BgScene().gameMode);
        BgScene().LoadBGCars();
    }

    /// <summary>
    /// Returns early when the level is already shown, even if the mode differs, so the scene is not
    /// reloaded. Otherwise the match settings are set to demo mode on this level and mode before
    /// Retry and loading new random cars.
    /// </summary>
    void ChangeBGLevel(int level, Utils.GameMode gameMode) {
		if(level == _currentBGLevel) return;
        _gman.matchSettings.level = level;
        _gman.matchSettings.demoMode = true;
		_gman.matchSettings.gameMode = gameMode;
		_currentBGLevel = level;
        BgScene().Retry();
        BgScene().LoadRandomCars();
    }

    BackgroundScene BgScene() {
        if(_bgScene != null) return _bgScene;
        _bgScene = FindObjectOfType<BackgroundScene>();
		_currentBGLevel = _bgScene.bgLevelID;
        return _bgScene;
    }
}
