/*
 * A UI bar whose text and button action are set by Init and applied each time the object is
 * enabled. OnEnable writes the stored strings and adds one click listener. OnDisable removes all
 * listeners and clears the delegate, so the action must be set again before each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class Slider : MonoBehaviour
{
    private BtnDelegate btnDelegate;
    public GameObject contentTextObj;
    public GameObject descriptionTextObj;
    public GameObject buttonObj;

    private string content;
    private string description;

    private void OnEnable()
    {
        if (contentTextObj != null)
            contentTextObj.GetComponent<Text>().text = content;

        if (descriptionTextObj != null)
            descriptionTextObj.GetComponent<Text>().text = description;

        // The listener reads the field when clicked, so it calls whatever delegate is stored at
        // that moment.
        if (buttonObj != null && btnDelegate != null)
        {
            var ButtonComp = buttonObj.GetComponent<Button>();
            ButtonComp.onClick.AddListener(() =>
                {
                    btnDelegate();
                }
            );
        }
    }

    private void OnDisable()
    {
        // Cleared so a later enable without a new Init or setButtonDelegate adds no listener.
        btnDelegate = null;

        if (buttonObj != null)
            buttonObj.GetComponent<Button>().onClick.RemoveAllListeners();
    }

    /// <summary>
    /// Has no visible effect on an already enabled bar until it is disabled and enabled again.
    /// </summary>
    public void Init(string content = "", string description = "", BtnDelegate btnDelegate = null)
    {
        this.content = content;
        this.description = description;
        this.btnDelegate = btnDelegate;
    }

    public void setButtonDelegate(BtnDelegate btnDelegate)
    {
        this.btnDelegate = btnDelegate;
    }

    public delegate void BtnDelegate();
}
