/*
 * Shows the daily mission screen with a countdown to midnight and a mission card that flips to
 * reveal today's mission. Each entry builds a fresh card, face down unless debug test mode is on.
 * DidEnterMenu starts a 0.5-second delay, after which Update turns the card to 90 degrees, swaps
 * in today's mission, and turns it back. When the turn back passes 0, OpenTodaysMission opens the
 * card: it enables play, requests the replay video and saves. PlayMission then starts the match
 * with player two under AI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.UI;

public class SuperstarStadiumMenu : MenuScreenBase {
	public Text coinText;
	public Button playMissionButton;
	public GameObject scrollViewItemPrefab;
	public Text timeLabel;
	public GameObject animatedParent;
	public MissionVideoQuery videoQuery;
	public GameObject titleImage;
	public Text titleText;
	public Text underTitleText;
	public GameObject replayBase;

	/// <summary>
	/// Card for today's mission; rebuilt on every WillEnterMenu.
	/// </summary>
	MissionItem _missionCard;

	/// <summary>
	/// Flip state: rotatingRight turns the card to 90 degrees, rotatingLeft turns it back, and
	/// OpenTodaysMission clears both.
	/// </summary>
	bool rotatingRight;
	bool rotatingLeft;
	float lastAngle;
	float rotationSpeed = 5.0f;

	public override void WillEnterMenu() {
		base.WillEnterMenu();
		// English shows the title image; other languages show the two text labels instead.
		if ( (SingletonBase<LocalizationManager>.Instance.GetCurrentLanguage()) == (LocalizationManager.Languages.English))
		{
			titleText.gameObject.SetActive(false);
			underTitleText.gameObject.SetActive(false);
			titleImage.SetActive(true);
		}
		else
		{
			titleText.gameObject.SetActive(true);
			underTitleText.gameObject.SetActive(true);
			titleImage.SetActive(false);
		}
		// Destroys the previous card so re-entering the menu does not stack cards.
		if ( _missionCard != null )
		{
			Destroy(_missionCard.gameObject);
		}
		_missionCard = CreateMissionItem();

		SingletonBase<GameManager>.Instance.PlayerData.seenGuideItems.Add("DailyMissionGuide");
	}

	public override void TransitionToPreviousScreen()
	{
		base.TransitionToPreviousScreen();
		// Snaps the card open, so saving and enabling the play button still happen when the flip
		// is cut short.
		GameObject objectToRotate = _missionCard.gameObject;
		OpenTodaysMission(objectToRotate);
	}

	private IEnumerator ShowNewMissionAfterSeconds(float seconds) {
		yield return new WaitForSeconds(seconds);
		// Starts the flip after the delay set in DidEnterMenu.
		rotatingRight = true;
	}

	public override void DidEnterMenu() {
		base.DidEnterMenu();
		StartCoroutine(ShowNewMissionAfterSeconds(0.5f));
	}

	// Use this for initialization
	protected override void Start() {
		base.Start();
	}

	// Update is called once per frame
	protected override void Update() {
		base.Update();

		//time format string
		System.DateTime currentTime = SingletonBase<GameManager>.Instance.GetServerOrDeviceTime();
		System.DateTime today = currentTime.Date;
		System.DateTime diffTomorrow = today.AddDays(1);
		System.TimeSpan untilTomorrow = diffTomorrow - currentTime;
		// Formats the span as a clock time through a DateTime built from its ticks. Example: at
		// 22:15:30 the span is 1:44:30, shown as 01:44:30.
		var formattedTime = new System.DateTime(untilTomorrow.Ticks).ToString("HH:mm:ss");
		timeLabel.text = formattedTime;

		GameObject objectToRotate = _missionCard.gameObject;
		if ( rotatingRight ) {

			//start rotating the card to the right untill it reaches 90
			objectToRotate.transform.localEulerAngles = new Vector3(objectToRotate.transform.localEulerAngles.x, objectToRotate.transform.localEulerAngles.y + rotationSpeed, objectToRotate.transform.localEulerAngles.z);
			// Turns 5 degrees per frame, so reaching 90 takes 18 frames; the step is per frame,
			// not per second.
			if (objectToRotate.transform.localEulerAngles.y >= 90 )
			{
				objectToRotate.transform.localEulerAngles = new Vector3(objectToRotate.transform.localEulerAngles.x, 90, objectToRotate.transform.localEulerAngles.z);
				rotatingRight = false;
				rotatingLeft = true;
				// The mission is swapped at 90 degrees, while the card is edge-on.
				_missionCard.mission = SingletonBase<GameManager>.Instance.GetDailyMission(SingletonBase<GameManager>.Instance.GetServerOrDeviceTime());
				_missionCard.ResetCardInfo();
			}
		}

		if ( rotatingLeft ) 
		{
			// localEulerAngles.y reads back in 0..360, so stepping 5 below 0 gives 355. The angle
			// rising from one frame to the next, such as 0 to 355, marks the end of the turn.
			lastAngle = objectToRotate.transform.localEulerAngles.y;
			//Start Rotating the card back untill it reaches 0
			objectToRotate.transform.localEulerAngles = new Vector3(objectToRotate.transform.localEulerAngles.x, objectToRotate.transform.localEulerAngles.y - rotationSpeed, objectToRotate.transform.localEulerAngles.z);
			//stop rotating when we reach 0
			if ( lastAngle < objectToRotate.transform.localEulerAngles.y )
			{
				OpenTodaysMission(objectToRotate);
			}
		}
	}

	public void OpenTodaysMission(GameObject objectToRotate)
	{
		objectToRotate.transform.localEulerAngles = new Vector3(objectToRotate.transform.localEulerAngles.x, 0, objectToRotate.transform.localEulerAngles.z);
		rotatingLeft = false;
		rotatingRight = false;
		playMissionButton.interactable = true;
		replayBase.SetActive(true);
		// The video request and save happen only once the card is fully open.
		videoQuery.GetVideoForMission(_missionCard.mission);
		SingletonBase<GameManager>.Instance.SaveGame();
	}

	public override void Show() {
		base.Show();
		coinText.text = SingletonBase<GameManager>.Instance.PlayerData.coins.ToString();
	}

	public void PlayMission() {
		if ( _missionCard != null ) {

			SingletonBase<GameManager>.Instance.currentMission = _missionCard.mission.instantiatedMission();

			var mission = SingletonBase<GameManager>.Instance.currentMission;

			mission.active = true;
		
			// Player one is human, player two is AI, and demo mode is off.
			_gman.matchSettings.p1AIOn = false;
			_gman.matchSettings.p2AIOn = true;
			_gman.matchSettings.demoMode = false;
		
			SceneManager.LoadScene("Game");
			// LoadScene completes on the next frame, so this assignment still runs first.
			SingletonBase<GameManager>.Instance.activeScene = Utils.Scenes.Main;
		}
	}

	MissionItem CreateMissionItem() {
		//create backing scroll view item
		GameObject scrollViewItemObj = Instantiate(scrollViewItemPrefab);
		// Setting parent keeps the world transform, so scale and local position are set afterward.
		scrollViewItemObj.transform.parent = animatedParent.transform;
		scrollViewItemObj.transform.localScale = new Vector3(1f, 1f, 1f);
		scrollViewItemObj.transform.localPosition = new Vector3(0f, -15f, 0f);

		MissionItem scrollViewItem = scrollViewItemObj.GetComponent<MissionItem>();
		scrollViewItem.fullSize = 1f;
		scrollViewItem.normalSize = 1f;
		//set the item's mission
		if ( SingletonBase<GameManager>.Instance.dailyMissionTestModeOn && Debug.isDebugBuild)
		{
			//testing mode
			scrollViewItem.mission = SingletonBase<GameManager>.Instance.GetDailyMission(SingletonBase<GameManager>.Instance.dailyMissionTestDate);
		}
		else
		{
			// Face down until the flip (ShowNewMissionAfterSeconds) shows today's mission.
			scrollViewItem.mission = null;
		}
		scrollViewItem.locked = false;
		scrollViewItem.ResetCardInfo();

		scrollViewItem.playMissionButton = playMissionButton;

		// Asks for a video only when a mission is set and the replay area is shown; the face-down
		// card waits for OpenTodaysMission.
		if (videoQuery != null && scrollViewItem != null && scrollViewItem.mission != null && replayBase.activeInHierarchy) {
			videoQuery.GetVideoForMission(scrollViewItem.mission);
		}

		return scrollViewItem;
	}

}
