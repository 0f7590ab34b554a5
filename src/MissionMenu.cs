/*
 * Mission selection screen. On entry it shows the normal and hardcore mode buttons only for some
 * mission pools, and sets which of them can be clicked from the MissionRingView. Switching modes
 * flips every card under scrollViewMissions: Update turns them to 90 degrees, switches the ring
 * view's mode and refreshes it, then turns them back to 0 and re-enables the other mode button.
 * Playing a mission replaces the selected mission with its instantiated copy, makes player 1 human
 * and player 2 AI, and loads the Game scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;



public class MissionMenu : MenuScreenBase {
    public Text             titleText;
    public Text             coinText;
    public Text             keyText;
    public Button       normalModeButton;
    public Button       hardcoreModeButton;
	public Transform    scrollViewMissions;

	bool	rotatingRight              = false;
	bool	rotatingLeft               = false;
	private float   rotationSpeed      = 9f;
	float   lastAngle;
	bool	hardcoreActive;
	/// <summary>
	/// Both mode buttons are shown only for the Basic, Halloween and Dinosaurs pools; the button
	/// for the mode that is already on is made non-interactable.
	/// </summary>
	public override void WillEnterMenu() {
		base.WillEnterMenu();
		var currentMissionPool = SingletonBase<GameManager>.Instance.CurrentMissionPool;
		if(currentMissionPool.id == Serializer.MissionPoolType.Basic || currentMissionPool.id == Serializer.MissionPoolType.Halloween || currentMissionPool.id == Serializer.MissionPoolType.Dinosaurs) {
			normalModeButton.gameObject.SetActive(true);
			hardcoreModeButton.gameObject.SetActive(true);
		} else {
			normalModeButton.gameObject.SetActive(false);
			hardcoreModeButton.gameObject.SetActive(false);
		}
		MissionRingView view         = FindObjectOfType<MissionRingView>();
		if(view.hardcoreMissionsOn)
		{
			hardcoreModeButton.interactable = false;
			normalModeButton.interactable = true;
		}
		else
		{
            hardcoreModeButton.interactable = true;
            normalModeButton.interactable = false;
		}

        // Automatically switch to hc mode after normal mode was done.
		if(currentMissionPool.finishedMissionIds.Count >= currentMissionPool.missions.Count &&
		   currentMissionPool.hardcoreMissionsUnlocked <= 1 && !view.hardcoreMissionsOn &&
		   SingletonBase<GameManager>.Instance.currentMission != null &&
		   SingletonBase<GameManager>.Instance.currentMission.completed)
		{
            StartCoroutine(ShowHCMissionsAfterSeconds(2.0f));
		}
	}

    IEnumerator ShowHCMissionsAfterSeconds(float seconds) {
        yield return new WaitForSeconds(seconds);
		showHardcoreMissions();
    }

    public override void DidEnterMenu() {
        base.DidEnterMenu();
		AnalyticsController.Event("Enter Mission Menu", new []{"Menu"});
	}

    public override void Show() {
        base.Show();
		coinText.text = SingletonBase<GameManager>.Instance.PlayerData.coins.ToString();
    }

    public void IAPOnClick() {
		MenuHandlerScript.TransitionToNextScreen(Utils.Menus.IAPShop);
	}

    /// <summary>
    /// In debug builds the completion check is skipped; otherwise an unfinished pool shows the info
    /// popup instead of starting the flip.
    /// </summary>
    public void showHardcoreMissions() {
        Serializer.MissionPool pool = SingletonBase<GameManager>.Instance.CurrentMissionPool;
        if(Debug.isDebugBuild) {
        } else if(pool.finishedMissionIds.Count < pool.missions.Count) {
            ShowHardcoreInfoPopUp();
            return;
        }
		rotatingRight = true;
		hardcoreModeButton.interactable = false;
		hardcoreActive = true;
    }

	/// <summary>
	/// There is no completion check here, so the flip always starts.
	/// </summary>
	public void showNormalMissions() {
        rotatingRight = true;
		normalModeButton.interactable = false;
		hardcoreActive = false;
	}

	/// <summary>
	/// Cards turn by rotationSpeed degrees per Update call, not scaled by frame time. From 0, ten
	/// calls reach 90; the mode swap then happens, and the return turn starts within the same call.
	/// </summary>
	protected override void Update() {
		base.Update();
		if(rotatingRight)
		{
			foreach (Transform child in scrollViewMissions)
			{
				child.localEulerAngles = new Vector3(child.localEulerAngles.x, child.localEulerAngles.y + rotationSpeed, child.localEulerAngles.z); 
				
				// Every child that reaches 90 sets the ring view's mode and refreshes its cards.
				if(child.localEulerAngles.y >= 90f)
				{
					child.localEulerAngles = new Vector3(child.localEulerAngles.x, 90f, child.localEulerAngles.z); 
					rotatingRight = false;
					rotatingLeft = true;
					MissionRingView ringView         = FindObjectOfType<MissionRingView>();
					ringView.hardcoreMissionsOn = hardcoreActive;
					ringView.RefreshCardsWithoutMovingToBeginning();
				}
			}
		}
		
		if(rotatingLeft)
		{
			// Euler angles wrap into the 0-360 range, so stepping below 0 reads as a large angle,
			// and a value above the previous one marks the crossing. Example: 0 minus 9 reads as
			// 351, which is above 0, so the card snaps to 0.
			foreach (Transform child in scrollViewMissions)
			{
				lastAngle = child.localEulerAngles.y;
				child.localEulerAngles = new Vector3(child.localEulerAngles.x, child.localEulerAngles.y - rotationSpeed, child.localEulerAngles.z); 

				if(lastAngle < child.localEulerAngles.y)
				{
					child.localEulerAngles = new Vector3(child.localEulerAngles.x, 0, child.localEulerAngles.z); 
					rotatingLeft = false;

					// Re-enables the button for the mode that is now off, so the player can switch
					// back.
					if(hardcoreActive)
						normalModeButton.interactable = true;
					else
						hardcoreModeButton.interactable = true;
				}
				
			}
		}
	}

    /// <summary>
    /// Locked missions are ignored unless ALL_MISSIONS_OPEN is set. The selected mission on
    /// GameManager is replaced by its instantiated copy, which is marked active before the Game
    /// scene loads.
    /// </summary>
    public void PlaySelectedMission() {
		if(SingletonBase<GameManager>.Instance.IsMissionLocked(SingletonBase<GameManager>.Instance.currentMission) && !MissionRingView.ALL_MISSIONS_OPEN) {
			return;
		}

		SingletonBase<GameManager>.Instance.currentMission = SingletonBase<GameManager>.Instance.currentMission.instantiatedMission();
		var instantiatedMission = SingletonBase<GameManager>.Instance.currentMission;
        instantiatedMission.active = true;
        if(instantiatedMission == null) {
            Debug.LogError("Mission missing");
            return;
        }
        AnalyticsController.Event("Mission Started", new [] {"Mission"}, new Dictionary<string, string> {{"id", instantiatedMission.id.ToString()}});
        // Player 1 is human, player 2 is AI and demo mode is off, so the Game scene runs a real
        // match.
        SingletonBase<GameManager>.Instance.matchSettings.p1AIOn = false;
        SingletonBase<GameManager>.Instance.matchSettings.p2AIOn = true;
		SingletonBase<GameManager>.Instance.matchSettings.demoMode = false;
        UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
        SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;
    }

    public void ShowHardcoreInfoPopUp() {
        var popup = MenuHandlerScript.GetPopup(Utils.Popups.Info);
        var btnCallback = new Popup.BtnDelegate(() => { popup.Hide(); });

        popup.Init(
            SingletonBase<LocalizationManager>.Instance.GetString("hardcore"),
            SingletonBase<LocalizationManager>.Instance.GetString("complete_mission_pool_to_open_hc"),
            string.Empty, string.Empty, string.Empty, null, default(Vector2), btnCallback);

        MenuHandlerScript.ShowPopup(popup, false);
	}
}
