/*
 * Shows the daily sports challenge in a popup that is opened and closed through the animator's
 * Show and Hide triggers. While the player data says a new challenge is pending, a coroutine ticks
 * once per unscaled second and writes a countdown. Once the opening time has passed, it asks
 * GameManager for a new challenge and redraws the panel. Otherwise the panel shows the current
 * challenge's description, the progress of its first end condition and its reward. The timerOn
 * flag keeps UpdateChallengeDetails from starting a second countdown loop while one is running.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class DailyChallengePopUpScript : MonoBehaviour
{
	public Animator animator;
	public LocalizedLabel text;
	public LocalizedLabel completedText;
	public GameObject challengeDetailsTimeText;
	public GameObject details;

	public GameObject challengeDetailsTitle;
	public GameObject challengeDetailsTime;
	public GameObject challengeDetailsReward;
	public GameObject challengeDetailsStatus;

	public Image CoinIcon;
	public Image UpgradeIcon;

	/// <summary>
	/// True only while the UpdateTimeField loop is running.
	/// </summary>
	private bool timerOn = false;
	private string core = string.Empty;

	private void Start ()
	{
		StartCoroutine(UpdateTimeField());
		UpdateChallengeDetails();
	}

	public void beginPopUp ()
	{
		UpdateChallengeDetails();
		// Resetting the opposite trigger first stops a Hide that was set but not yet consumed from
		// firing right after Show.
		animator.ResetTrigger("Hide");
		animator.SetTrigger("Show");
	}

	public void hidePopUp ()
	{
		animator.ResetTrigger("Show");
		animator.SetTrigger("Hide");
	}

	public void beginAndHidePopUp ()
	{
		animator.ResetTrigger("Hide");
		animator.SetTrigger("Show");
		// Hides after about two seconds, but only if the animator has reached its Wait state by
		// then.
		StartCoroutine(DelayedHide(2.0f));
	}

    public void resetState()
    {
		completedText.gameObject.SetActive(false);
		challengeDetailsTitle.SetActive(true);
		challengeDetailsStatus.SetActive(true);

		text.gameObject.SetActive(false);
        details.SetActive(true);
    }

    public void ShowCompleted()
    {
        // Hides the title and status and fills the main text from the challenge just completed,
        // which is read from GameManager rather than from the player's current daily challenge.
        challengeDetailsStatus.SetActive(false);
        challengeDetailsTitle.SetActive(false);
        text.SetKey(GameManager.Instance.CompletedSportsChallenge.descriptionKey, GameManager.Instance.CompletedSportsChallenge.descriptionReplaceStrings);
        text.gameObject.SetActive(true);
        completedText.gameObject.SetActive(true);
    }

    private IEnumerator DelayedHide (float time)
	{
		float timer = time;
		// Counts down in 0.2-second unscaled steps, so the wait still advances when Time.timeScale
		// is zero; 2.0 gives ten steps.
		while (timer > 0.0f)
		{
			timer -= 0.2f;
			yield return CoroutineUtils.WaitForUnscaledSeconds(0.2f);
		}

		// If layer 0 is in any state other than Wait, nothing is hidden.
		if (animator.GetCurrentAnimatorStateInfo(0).IsName("Wait"))
		{
			hidePopUp();
		}
	}

	private IEnumerator UpdateTimeField ()
	{
		// When the waiting flag clears, the loop ends and timerOn goes false, so a later
		// UpdateChallengeDetails can start it again.
		while ((GameManager.Instance.PlayerData.waitingForNewLevel == true))
		{
			timerOn = true;
			if (SetTimerLabel())
			{
				// A true result means the opening time passed and GameManager was asked for a new
				// challenge, so the panel returns to its detail layout and is refreshed.
				resetState();
				UpdateChallengeDetails();
			}
			yield return CoroutineUtils.WaitForUnscaledSeconds(1.0f);
		}
		timerOn = false;
	}
	
	private bool SetTimerLabel ()
	{
        DateTime timeNow = GameManager.Instance.GetServerOrDeviceTime();

        // A negative result means the stored opening time is earlier than now.
        if (DateTime.Compare(GameManager.Instance.PlayerData.newSportsChallengeTime, timeNow) < 0)
        {
			GameManager.Instance.UpdateDailySportsChallenge(false);
			return true;
		}
		else
		{
			if (GameManager.Instance.PlayerData.waitingForNewLevel == true)
			{
                // The remaining span's ticks are placed on a DateTime so HH:mm:ss can format it; 1
                // h 5 min 9 s left gives "01:05:09", and 25 h left shows as "01:00:00" because
                // only the time of day is formatted.
                string timeString = new DateTime((GameManager.Instance.PlayerData.newSportsChallengeTime - timeNow).Ticks).ToString("HH:mm:ss");
				challengeDetailsTimeText.GetComponent<LocalizedLabel>().SetKey("new_challenge_opens_in", new string[]{ timeString });
			}
		}
        return false;
	}

	public void UpdateChallengeDetails()
	{
		if (GameManager.Instance.PlayerData.waitingForNewLevel == false)
		{
			// Only the first end condition and the first reward are read, so the challenge needs
			// at least one of each.
			challengeDetailsTitle.GetComponent<LocalizedLabel>().SetKey(GameManager.Instance.PlayerData.dailySportsChallenge.descriptionKey, GameManager.Instance.PlayerData.dailySportsChallenge.descriptionReplaceStrings);

			// update text such as 0/4
			challengeDetailsStatus.GetComponent<Text>().text = GameManager.Instance.PlayerData.dailySportsChallenge.endConditions[0].amountComplete.ToString() + "/" + GameManager.Instance.PlayerData.dailySportsChallenge.endConditions[0].amountRequired.ToString();

			// update rewards
			CoinIcon.enabled = true;
			// The upgrade icon is chosen from the first reward's characterId.
			UpgradeIcon.GetComponent<UpgradeImageSelector>().SetImage(GameManager.Instance.PlayerData.dailySportsChallenge.rewards[0].characterId);
			// Switching which parent is active swaps between the reward row and the countdown row.
			challengeDetailsReward.transform.parent.gameObject.SetActive(true);
			challengeDetailsTimeText.transform.parent.gameObject.SetActive(false);

		}
		else
		{
			// Starts the countdown only when no loop is running, so two loops never write the
			// label together.
			if (timerOn == false)
			{
				StartCoroutine(UpdateTimeField());
			}

			challengeDetailsReward.transform.parent.gameObject.SetActive(false);
			challengeDetailsTimeText.transform.parent.gameObject.SetActive(true);
			text.gameObject.SetActive(false);
		}
	}

}
