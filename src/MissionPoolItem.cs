/*
 * Drives one card in the mission-pool ring. MissionPoolRingView instantiates the card, fills in id
 * and pool, and calls highlight as the ring selection changes. Start gives the card its own
 * sorting canvas and picks out its child images. It then applies any highlight state stored before
 * it ran, and shows either the lock or the completion counts. Update eases the content scale
 * toward the size chosen by highlight, and cycles the background screen through bgSprites with a
 * short crossfade between two stacked images. Refresh and SetGlowColor re-read pool after its lock
 * or progress changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class MissionPoolItem: MonoBehaviour
{
	public int id;
	public Sprite normalSprite;
	public Sprite highlightedSprite;
	public Image highlightImage;
	public Image lockImage;
	public Text completedMissionsText;
	public GameObject HCMissionTexts;
	public Text completedNormalMissionsText;
	public Text completedHCMissionsText;
	/// <summary>
	/// pool is assigned in code after instantiation rather than serialized, and Start dereferences
	/// it, so it must be set before the card's first frame.
	/// </summary>
	[System.NonSerialized]
	public Serializer.MissionPool pool;
	public bool usesHighlightImage = false;
	protected Canvas _canvas;
	public float fullSize = 1f;
	public float normalSize = 0.7f;
	public Text nameText;
	public Sprite[] bgSprites;
	/// <summary>
	/// _currentSize, _targetSize and _scaleSpeed drive the eased scale in Update: the size moves 5
	/// units per second, so a change from 0.7 to 1 takes about 0.06 s.
	/// </summary>
	float _currentSize = 0.7f;
	float _scaleSpeed = 5f;
	float _targetSize = 0.7f;
	GameObject _content;
	Image _image;
	Image _currentBgScreenImage;
	Image _previousBgScreenImage;
	int _currentIndex;
	int _previousIndex;
	/// <summary>
	/// Seconds each background sprite stays up; Start jitters this by up to 20% either way, and
	/// each new sprite fades in over _bgScreenFadeTime.
	/// </summary>
	float _bgScreenImageChangeTime = 2f;
	float _bgScreenFadeTime = 0.1f;
	float _bgScreenTimer;
	/// <summary>
	/// Stored by highlight even before Start has run, so Start can apply a selection made right
	/// after instantiation.
	/// </summary>
	bool _highlighted;
	public GameObject glow;

	void Start()
	{
		// A separate canvas with overrideSorting lets this card set its own draw order, and the
		// GraphicRaycaster added next keeps the card's UI clickable on that canvas.
		_canvas = gameObject.AddComponent<Canvas>();
		_canvas.overrideSorting = true;
		_content = transform.GetChild(0).gameObject;
		gameObject.AddComponent<GraphicRaycaster>();
	
		// Children are matched by exact name: "Image" gets the normal/highlighted sprite swap, and
		// "ScreenBG" becomes the lower of the two background layers.
		Image[] images = GetComponentsInChildren<Image>();
		foreach (Image image in images) {
			if (image.name == "Image") {
				_image = image;
			} else if(image.name == "ScreenBG") {
				_previousBgScreenImage = image;
			}
			// Each child animator restarts its current state at a random normalized time, so cards
			// in the ring do not animate in step.
			Animator animator = image.GetComponent<Animator>();
			if (animator != null) {
				animator.Play(animator.GetCurrentAnimatorStateInfo(0).fullPathHash,
					0,
					Random.Range(0f, 1f));
			}
		}
		if (_previousBgScreenImage != null) {
			// The clone sits one sibling above the original at the same position and scale, so
			// fading its alpha crossfades between the two sprites.
			_currentBgScreenImage = Instantiate<Image>(_previousBgScreenImage);
      _currentBgScreenImage.transform.parent = _previousBgScreenImage.transform.parent;
      _currentBgScreenImage.transform.SetSiblingIndex(_previousBgScreenImage.transform.GetSiblingIndex() + 1);
      _currentBgScreenImage.transform.position = _previousBgScreenImage.transform.position;
      _currentBgScreenImage.transform.localScale = _previousBgScreenImage.transform.localScale;
		}

		// Same branches as highlight, but the scale snaps to the final size instead of easing,
		// since the card is appearing for the first time.
		if (_highlighted)
		{
			if (usesHighlightImage)
			{
				if(highlightImage != null)
				highlightImage.enabled = true;
			}
			else
			{
				_image.sprite = highlightedSprite;
			}
			_currentSize = fullSize;
			_targetSize = fullSize;
			_content.transform.localScale = new Vector3(fullSize, fullSize, 1f);

		}
		else
		{
			if (usesHighlightImage)
			{
				if (highlightImage != null)
				highlightImage.enabled = false;
			}
			else
			{
				_image.sprite = normalSprite;
			}
			
			_currentSize = normalSize;
			_targetSize = normalSize;
			_content.transform.localScale = new Vector3(normalSize, normalSize, 1f);
		}

		// A locked pool shows only the lock; an open one hides the lock and shows finished-mission
		// counts.
		if (pool.lockOpened)
		{
			lockImage.gameObject.SetActive(false);
			SetCompletedMissionTexts();
		}
		else
		{
			completedMissionsText.gameObject.SetActive(false);
            if (HCMissionTexts != null) HCMissionTexts.SetActive(false);
		}

		SetGlowColor();

		// The upper layer starts on the first sprite and the lower on the last, matching the order
		// Update advances through; with 3 sprites, lower shows index 2 and upper index 0.
		_previousIndex = bgSprites.Length - 1;
		_currentBgScreenImage.sprite = bgSprites[_currentIndex];
		_previousBgScreenImage.sprite = bgSprites[_previousIndex];
		float delta = 0.2f;
		// Jitters the interval to between 80% and 120% of its value: with 2 s, 2 - 0.4 + Random(0,
		// 0.8) gives 1.6 to 2.4 s. The random initial timer keeps cards from switching together.
		_bgScreenImageChangeTime = _bgScreenImageChangeTime - _bgScreenImageChangeTime * delta + Random.Range(0, _bgScreenImageChangeTime*2f*delta);
		_bgScreenTimer = Random.Range(0f, _bgScreenImageChangeTime * 0.8f);
	}

	void Update()
	{
		// Steps the scale toward _targetSize and clamps at it, so it never overshoots.
		if (_targetSize > _currentSize)
		{
			_currentSize += _scaleSpeed * Time.deltaTime;
			if (_currentSize > _targetSize)
			{
				_currentSize = _targetSize;
			}
			_content.transform.localScale = new Vector3(_currentSize, _currentSize, 1f);
		}
		else if (_targetSize < _currentSize)
		{
			_currentSize -= _scaleSpeed * Time.deltaTime;
			if (_currentSize < _targetSize)
			{
				_currentSize = _targetSize;
			}
			_content.transform.localScale = new Vector3(_currentSize, _currentSize, 1f);
		}
		_bgScreenTimer -= Time.deltaTime;
		// On expiry the interval is added rather than reset, which keeps the cycle length steady
		// despite frame overshoot. The index wraps to 0 after the last sprite, the old upper
		// sprite moves down, and the new one starts transparent.
		if (_bgScreenTimer <= 0)
		{
			_bgScreenTimer += _bgScreenImageChangeTime;
			_currentIndex++;
			if (_currentIndex >= bgSprites.Length)
			{
				_currentIndex = 0;
			}
			_previousBgScreenImage.sprite = _currentBgScreenImage.sprite;
			_currentBgScreenImage.sprite = bgSprites[_currentIndex];
			_currentBgScreenImage.color = new Color(_currentBgScreenImage.color.r, _currentBgScreenImage.color.g, _currentBgScreenImage.color.b, 0);
		}
		// Alpha rises from 0 to 1 over the fade time after a switch: with a 2 s interval and a 0.1
		// s fade, a timer of 1.95 gives (2 - 1.95) / 0.1 = 0.5.
		float a = (_bgScreenImageChangeTime - _bgScreenTimer) / _bgScreenFadeTime;
		a = Mathf.Clamp(a, 0, 1);
		_currentBgScreenImage.color = new Color(_currentBgScreenImage.color.r, _currentBgScreenImage.color.g, _currentBgScreenImage.color.b, a);
	}

	/// <summary>
	/// Records the state, then returns early if Start has not yet found _image. Otherwise it swaps
	/// the sprite or toggles the highlight image, and sets the size Update eases toward.
	/// </summary>
	public void highlight(bool highlight)
	{
		_highlighted = highlight;
		if (_image == null)
		{
			return;
		}
		if (highlight)
		{
			if (usesHighlightImage)
			{
				if (highlightImage != null)
				highlightImage.enabled = true;
			}
			else
			{
				_image.sprite = highlightedSprite;
			}
			_targetSize = fullSize;
		}
		else
		{
			if (usesHighlightImage)
			{
				if(highlightImage != null)
				highlightImage.enabled = false;
			}
			else
			{
				_image.sprite = normalSprite;
			}
			_targetSize = normalSize;
		}
	}

	/// <summary>
	/// Unlike Start, the locked branch turns the lock image back on, so this can follow a change in
	/// the pool's lock state.
	/// </summary>
	public void Refresh()
	{
		if (pool.lockOpened)
		{
			lockImage.gameObject.SetActive(false);
			SetCompletedMissionTexts();
		}
		else
		{
			completedMissionsText.gameObject.SetActive(false);
			lockImage.gameObject.SetActive(true);
		}

		SetGlowColor();
	}

	/// <summary>
	/// Counts finished normal missions and finished hardcore versions separately, both against
	/// pool.missions.Count; 10 missions with 7 normal and 2 hardcore ids finished gives 7/10 and
	/// 2/10.
	/// </summary>
	void SetCompletedMissionTexts()
	{
        int normalMissionNumber = 0;
        int hardcoreMissionNumber = 0;
        for (int idx = 0; idx < pool.missions.Count; idx++)
        {
            Serializer.Mission mission = pool.missions[idx];
            if (pool.finishedMissionIds.Contains(mission.id))
                normalMissionNumber++;

            if (mission.hardcoreVersion != null && pool.finishedMissionIds.Contains(mission.hardcoreVersion.id))
                hardcoreMissionNumber++;
        }

        // The split normal/hardcore texts replace the single count only for the Classic, Halloween
        // and Dinosaurs pools. This happens once finishedMissionIds holds at least as many ids as
        // there are missions, and hardcore ids count toward that total too.
        if (pool.finishedMissionIds.Count >= pool.missions.Count
            && HCMissionTexts != null
            && (pool.id == Serializer.MissionPoolType.Classic || pool.id == Serializer.MissionPoolType.Halloween || pool.id == Serializer.MissionPoolType.Dinosaurs))
        {
            if (HCMissionTexts != null) HCMissionTexts.SetActive(true);
            completedMissionsText.gameObject.SetActive(false);
        }
        else
        {
            if (HCMissionTexts != null) HCMissionTexts.SetActive(false);
            completedMissionsText.gameObject.SetActive(true);
        }

        completedMissionsText.text = normalMissionNumber + "/" + pool.missions.Count;

        if (completedNormalMissionsText != null && completedHCMissionsText != null)
        {
            completedNormalMissionsText.text = normalMissionNumber + "/" + pool.missions.Count;
            completedHCMissionsText.text = hardcoreMissionNumber + "/" + pool.missions.Count;
        }
	}

	/// <summary>
	/// The glow is green once every mission in an open pool is unlocked, blue while some are still
	/// locked, and red for a locked pool; nothing changes without a glow object.
	/// </summary>
	public void SetGlowColor()
	{
		if (glow == null)
		{
			return;
		}
		
		Image image = glow.GetComponent<Image>();

		if (pool.lockOpened)
		{
			if (pool.missionsUnlocked >= pool.missions.Count)
			{
				image.color = new Color(0, 215f/255f, 132f/255f);
			}
			else
			{
				image.color = new Color(25f/255f, 111f/255f, 181f/255f);
			}
		}
		else
		{
			image.color = new Color(215f/255f, 16f/255f, 23f/255f);
		}
	}
}
