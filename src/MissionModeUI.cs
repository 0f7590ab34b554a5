using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the mission pop-up with its title, name and description through an animator bool.
/// </summary>
public class MissionModeUI : MonoBehaviour
{
    // public instance variables
    public Animator popUpAnimator;
    public Text progressText;
    public LocalizedLabel missionTitleText;
    public LocalizedLabel missionNameText;
    public LocalizedLabel missionDescriptionText;
    public float timeToShow = 2f;

    // instance variables
    private int _showParam;
    
    private void Awake()
    {
        // The parameter hash is cached once so each show or hide avoids a string lookup.
        _showParam = Animator.StringToHash("show");
    }

    private void Start()
    {
        // The HUD holds this panel in every match; it shows the current mission at scene start
        // when a mission is played.
        GameManager gman = SingletonBase<GameManager>.Instance;
        if (gman.currentMission == null || !gman.currentMission.active)
        {
            gameObject.SetActive(false);
            return;
        }
        ShowMissionPopUp(false);
        StartCoroutine(HideMissionPopUp(timeToShow));
    }

    public void ShowMissionPopUp(bool missionCompleted)
    {
        if (missionCompleted == true)
        {
            missionTitleText.SetKey("mission_complete");
        }
        else
        {
            missionNameText.SetKey(SingletonBase<GameManager>.Instance.currentMission.missionName);

            // Descriptions with placeholders are filled from missionDescriptionReplaceStrings.
            if (SingletonBase<GameManager>.Instance.currentMission.missionDescriptionReplaceStrings != null)
            {
                missionDescriptionText.SetKey(
                    SingletonBase<GameManager>.Instance.currentMission.missionDescription,
                    SingletonBase<GameManager>.Instance.currentMission.missionDescriptionReplaceStrings
                    );
            }
            else
            {
                missionDescriptionText.SetKey(SingletonBase<GameManager>.Instance.currentMission.missionDescription);    
            }
        }

        popUpAnimator.SetBool(_showParam, true);
    }

    // this is made for user invoking misison popup
    public void ShowMissionPopup()
    {
        popUpAnimator.SetBool(_showParam, true);
    }

    // this is for pressing a button to hide mission popup
    public void HideMissionPopup()
    {
        popUpAnimator.SetBool(_showParam, false);
    }

    // this is for hiding mission popup withen certin time
    private IEnumerator HideMissionPopUp(float delay)
    {
        float timeElapsed = 0f;

        while (timeElapsed < delay)
        {
            timeElapsed += Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }

        popUpAnimator.SetBool(_showParam, false);
    }
}
