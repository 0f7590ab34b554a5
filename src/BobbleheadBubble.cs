/*
 * Shows one promotion item in a speech bubble. Refresh activates it, calls the item's OnShow and
 * sets a localized title, then either fills the buttons and replay thumbnail at once or, when
 * useScaleAnimation is on, hides them while Update grows the bubble along scaleCurve and calls
 * SetupItems once the timer reaches 1. Hide makes Update play the curve backwards at double speed
 * and then deactivate the object. The button handlers hand the IMenuScreen found in Start to the
 * item's delegates.
 */
using Networking;
using UnityEngine;
using UnityEngine.UI;

public class BobbleheadBubble : MonoBehaviour 
{
	public Text textElement;
	public GameObject button1;
	public Text button1Text;
	public GameObject button2;
	public Text button2Text;
	public GameObject replayImage;
	public Text replayText;
	public SoundButton dismissButton;

	/// <summary>
	/// Set by Refresh; Start deactivates the bubble if no item is assigned by the time it runs.
	/// </summary>
	public Utils.PromotionItem item = null;
    private IMenuScreen _parentMenu;

    #region Scale animation
    /// <summary>
    /// Runs from 0 to 1 for both the grow and the shrink animation, advanced by scaleSpeed per
    /// second.
    /// </summary>
    private float _timer = 0;
    public bool useScaleAnimation = false;
    public AnimationCurve scaleCurve;
    public float scaleSpeed = 1;
    #endregion Scale animation

    private bool _setupDone = false;
    private bool _hiding = false;

    void Start()
    {
        _parentMenu = GetComponentInParent<IMenuScreen>();
        if (item == null)
        {
            gameObject.SetActive(false);
        }
    }

	public void Hide()
    {
        _timer = 0;
        _hiding = true;
        // Setting _setupDone keeps Update out of the grow branch, so only the shrink branch runs.
        _setupDone = true;
	}

	public void Refresh(Utils.PromotionItem item)
	{
        this.gameObject.SetActive(true);
        item.OnShow();


        _timer = 0;
        // Clearing both flags restarts the grow animation from scale curve time 0.
        _setupDone = false;
        _hiding = false;
		this.item = item;

		this.dismissButton.enabled = item.dismissable;

		LocalizationManager lm = SingletonBase<LocalizationManager>.Instance;
		//Change title
		if (item.textKeys != null && item.textKeys.Length > 0)
		{
			textElement.text = lm.GetString(item.textKeys[0]);
			textElement.gameObject.SetActive(true);
		}
		else
		{
			textElement.gameObject.SetActive(false);
		}

		// When replace strings exist, this overwrites the plain title with a formatted version of
		// the same first key.
		if (item.promotionItemDescriptionReplaceStrings != null && item.promotionItemDescriptionReplaceStrings.Length > 0)
		{
			textElement.text = lm.GetFormattedString(item.textKeys[0], item.promotionItemDescriptionReplaceStrings);
		}


        // With animation on, buttons and replay stay hidden until Update finishes growing and
        // calls SetupItems.
        if (useScaleAnimation)
        {
            replayImage.SetActive(false);
            button1.SetActive(false);
            button2.SetActive(false);
        }
        else
        {
            SetupItems();
        }
	}

    private void SetupItems()
    {
        LocalizationManager lm = SingletonBase<LocalizationManager>.Instance;
        //Change Button Text
        if (item.btn1Delegate != null && item.btn1TextKey != null)
        {
            button1Text.text = lm.GetString(item.btn1TextKey);

            //Center button if the other one is inactive
            if (item.btn2Delegate == null)
            {
                // Setting x to 0 centers the lone button in its parent.
                button1.transform.localPosition = new Vector2(0, button1.transform.localPosition.y);
            }

            button1.SetActive(true);
        }
        else
        {
            button1.SetActive(false);
        }

        if (item.btn2Delegate != null && item.btn2TextKey != null)
        {
            button2Text.text = lm.GetString(item.btn2TextKey);
            button2.SetActive(true);
        }
        else
        {
            button2.SetActive(false);
        }

       
        if (item.loadedVideo != null)
        {
            replayImage.GetComponent<RawImage>().texture = item.loadedVideo.thumbImage;
            replayText.text = item.loadedVideo.title;
            replayImage.GetComponent<ConstantWiggleMovement>().Reset();
            replayImage.SetActive(true);
        }
        else
        {
            replayImage.SetActive(false);
        }
        // Stops Update's grow branch from running again.
        _setupDone = true;
    }

    void Update()
    {
        if (!_setupDone && !_hiding && useScaleAnimation)
        {
            // With scaleSpeed 1 at 60 frames per second, the timer reaches 1 after about 60
            // frames.
            _timer += Time.deltaTime * scaleSpeed;
            float scale = scaleCurve.Evaluate(_timer);
            transform.localScale = new Vector3(scale, scale, 1);
            if (_timer >= 1)
            {
                SetupItems();
            }
        }
        else if (_hiding)
        {
            // Double speed: with scaleSpeed 1 the shrink takes about half a second; the timer is
            // clamped to 1, so the last scale is scaleCurve at 0.
            _timer += Time.deltaTime * scaleSpeed * 2;
            if (_timer >= 1)
            {
                _hiding = false;
                _timer = 1f;
                gameObject.SetActive(false);
            }
            float scale = scaleCurve.Evaluate(1 - _timer);
            transform.localScale = new Vector3(scale, scale, 1);
        }

    }

	public void Btn1Selected()
    {
        // The button is only shown when btn1Delegate is set, per SetupItems.
        item.btn1Delegate(_parentMenu);
	}
	public void Btn2Selected()
    {
        item.btn2Delegate(_parentMenu);
	}
	public void ReplayButtonSelected()
	{
		// Returns quietly when there is no item or no loaded video.
		if (item == null || item.loadedVideo == null) {
			return;
		}

		Everyplay.PlayVideoWithURL(item.loadedVideo.videoURL);
	}
}
