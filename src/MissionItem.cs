/*
 * Drives one mission card. On Start it adds its own Canvas with override sorting and a
 * GraphicRaycaster, sets fonts, works out whether the mission is completed and tints the static
 * and border effects to match. Ids of 20000 and up are checked with IsDailyMissionCompleted; lower
 * ids are checked against the current pool's finishedMissionIds. ResetCardInfo refills the texts,
 * reward amounts and chest visuals, and SetDecorations toggles the gift, key and golden parts.
 * Update eases the content scale toward the size Highlight picks. The skip button spends coins to
 * skip the mission and asks the parent MissionRingView to refresh and move.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;

public class MissionItem : MonoBehaviour
{
    const bool HIDE_REWARDS = false;

    const bool DISABLE_SCREEN_STATIC = true;

    /// <summary>
    /// Highlight compares this with missionsUnlocked - 1, so the skip button only shows on the card
    /// whose id equals that value.
    /// </summary>
    public int id;
    /// <summary>
    /// When null, the card gets no mission text, colour or decorations.
    /// </summary>
    [HideInInspector] public Serializer.Mission mission;
    [HideInInspector] public bool locked = false;

    public Text nameText;
    public Text descriptionText;
    public Text closedPrizeText;
    public Text openPrizeText;
    public GameObject closedChest;
    public GameObject openChest;
    public GameObject openChestTop;
    public GameObject lockIcon;
    public GameObject giftBase, keyBase;
    public GameObject gift, key;
    public GameObject giftCheckMark, keyCheckMark;
    public GameObject staticEffect, borderEffect;
    public GameObject goldenBorder;
    public GameObject normalCardBase, hcCardBase;
    public Sprite normalKeyBaseSprite, normalGiftBaseSprite, hcKeyBaseSprite, hcGiftBaseSprite;
    public GameObject goldenChest, goldenRibbonCard;

    /// <summary>
    /// When true, Start skips colouring and decorations, and ResetCardInfo returns at once.
    /// </summary>
    public bool staticContent = false;

    public GameObject skipButton;

    /// <summary>
    /// Added in Start with overrideSorting, which gives the card its own sort order independent of
    /// the parent canvas.
    /// </summary>
    protected Canvas _canvas;
    /// <summary>
    /// The first child, which Update scales; it is only assigned in Start.
    /// </summary>
    private GameObject _content;
    /// <summary>
    /// Taken in Awake. Without a child Image, Highlight stores only the flag and leaves the size
    /// and skip button unchanged.
    /// </summary>
    private Image _image;

    public float fullSize = 1f, normalSize = .7f;

    private bool _highlighted = false;
    /// <summary>
    /// At 5 units per second, easing from 0.7 to 1 takes about 0.06 seconds.
    /// </summary>
    private float _currentSize = .7f, _scaleSpeed = 5f, _targetSize = .7f;

    [HideInInspector] public Button playMissionButton;

    /// <summary>
    /// True when this mission is the pool's final entry, matched by reference; the skip button
    /// never shows on that card.
    /// </summary>
    private bool _lastMission = false;

    void Awake()
    {
        _image = GetComponentInChildren<Image>();
    }

    void Start()
    {
        _canvas = gameObject.AddComponent<Canvas>();

        _canvas.overrideSorting = true;

        _content = transform.GetChild(0).gameObject;

        if (nameText != null)
        {
            nameText.font = LocalizationManager.Instance.GetCurrentFontFamily();
        }

        if (descriptionText != null)
        {
            descriptionText.font = LocalizationManager.Instance.GetCurrentFontFamily();
        }

        GameManager gman = GameManager.Instance;
        bool isCompleted = false;

        if (mission != null)
        {
            // Ids from 20000 up count as daily missions. Lower ids count as completed only when a
            // pool exists and lists them as finished.
            if (mission.id >= 20000)
            {
                isCompleted = gman.IsDailyMissionCompleted(mission);
            }
            else
            {
                if (gman.CurrentMissionPool != null && gman.CurrentMissionPool.finishedMissionIds.Contains(mission.id))
                {
                    isCompleted = true;
                }
            }
        }

        _lastMission = (mission != null && gman.CurrentMissionPool != null && gman.CurrentMissionPool.missions[gman.CurrentMissionPool.missions.Count - 1] == mission);

        // A nested Canvas needs its own raycaster for its buttons to receive pointer events.
        gameObject.AddComponent<GraphicRaycaster>();

        // Applies any highlight state set before Start. The next lines snap the scale to the
        // target, so the card appears without easing.
        Highlight(_highlighted);

        _currentSize = _targetSize;
        _content.transform.localScale = new Vector3(_currentSize, _currentSize, 1f);

        staticEffect.SetActive(false);
        Animator sanim = staticEffect.GetComponent<Animator>();
        if (sanim != null)
        {
            // Starts the static animation at a random point in its current state, so cards do not
            // play it in step.
            sanim.Play(sanim.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, UnityEngine.Random.Range(0f, sanim.GetCurrentAnimatorStateInfo(0).length));
        }

        // Locked wins over completed, completed over daily, and the blue is for everything else; a
        // completed daily mission, such as id 20005, is green.
        if (!staticContent && mission != null)
        {
            if (locked)
            {
                SetCardColor(new Color(215f / 255f, 16f / 255f, 23f / 255f));
            }
            else if (isCompleted)
            {
                SetCardColor(new Color(0f, 215f / 255f, 132f / 255f));
            }
            else if (mission.id >= 20000)
            {
                SetCardColor(new Color(112f / 255f, 249f / 255f, 226f / 255f));
            }
            else
            {
                SetCardColor(new Color(25f / 255f, 111f / 255f, 181f / 255f));
            }

            SetDecorations();
        }
    }

    /// <summary>
    /// Works out completion the same way as Start, then rewrites the labels and colours. A locked
    /// card hides its description and shows the "locked" string key.
    /// </summary>
    public void ResetCardInfo()
    {
        if (staticContent) return;

        bool isCompleted = false;

        if (mission != null)
        {
            if (mission.id >= 20000)
            {
                isCompleted = GameManager.Instance.IsDailyMissionCompleted(mission);
            }
            else
            {
                if (GameManager.Instance.CurrentMissionPool != null &&
                GameManager.Instance.CurrentMissionPool.finishedMissionIds.Contains(mission.id))
                {
                    isCompleted = true;
                }
            }
        }

        if (locked)
        {
            nameText.text = LocalizationManager.Instance.GetString("locked");
            descriptionText.gameObject.SetActive(false);
            SetCardColor(new Color(215f / 255f, 16f / 255f, 23f / 255f));

            if (lockIcon != null)
            {
                lockIcon.SetActive(true);
            }
        }
        else
        {
            if (mission != null)
            {
                nameText.text = LocalizationManager.Instance.GetString(mission.missionName);
                // Missions with replacement strings use the formatted description. Both branches
                // require descriptionText to be assigned.
                if (mission.missionDescriptionReplaceStrings != null && descriptionText != null)
                {
                    descriptionText.gameObject.SetActive(true);
                    descriptionText.text = LocalizationManager.Instance.GetFormattedString(
                        mission.missionDescription,
                        mission.missionDescriptionReplaceStrings
                    );
                }
                else if (descriptionText != null)
                {
                    descriptionText.gameObject.SetActive(true);
                    descriptionText.text = LocalizationManager.Instance.GetString(mission.missionDescription);
                }

                if (isCompleted)
                {
                    SetCardColor(new Color(0f, 215f / 255f, 132f / 255f));
                }
                else if (mission.id >= 20000)
                {
                    SetCardColor(new Color(112f / 255f, 249f / 255f, 226f / 255f));
                }
                else
                {
                    SetCardColor(new Color(25f / 255f, 111f / 255f, 181f / 255f));
                }

                if (lockIcon != null)
                {
                    lockIcon.SetActive(false);
                }
            }
        }

        if (mission != null)
        {
            // The shown reward is the base amount, or the completed amount, times
            // GetRewardMultiplier; 50 coins with a multiplier of 2 shows 100.
            int coinReward = isCompleted ?
                mission.CoinRewardAmountForCompletedMission() * GameManager.Instance.GetRewardMultiplier() :
                mission.CoinRewardAmount() * GameManager.Instance.GetRewardMultiplier();

            if (openPrizeText != null)
            {
                openPrizeText.text = coinReward.ToString();
            }

            if (closedPrizeText != null)
            {
                closedPrizeText.text = coinReward.ToString();
            }

            // The open chest shows only for a completed mission whose reward is still uncollected;
            // every other state shows the closed chest.
            if (mission.completed && !mission.rewardCollected)
            {
                if (closedChest != null)
                {
                    closedChest.SetActive(false);
                }

                if (openChest != null && openChestTop != null)
                {
                    openChest.SetActive(true);
                    openChestTop.SetActive(true);
                }
            }
            else
            {
                if (openChest != null && openChestTop != null)
                {
                    openChest.SetActive(false);
                    openChestTop.SetActive(false);
                }

                if (closedChest != null)
                {
                    closedChest.SetActive(true);
                }
            }
        }

        SetDecorations();
    }

    /// <summary>
    /// Both staticEffect and borderEffect must carry an Image component.
    /// </summary>
    void SetCardColor(Color c)
    {
        staticEffect.GetComponent<Image>().color = c;
        borderEffect.GetComponent<Image>().color = c;
    }

    /// <summary>
    /// For a completed mission, the gift and key icons are replaced by check marks. A base is
    /// hidden when the mission has no reward of that kind.
    /// </summary>
    void SetDecorations()
    {
        bool isCompleted = false;

        if (mission != null)
        {
            if (mission.id >= 20000)
            {
                isCompleted = GameManager.Instance.IsDailyMissionCompleted(mission);
            }
            else
            {
                if (GameManager.Instance.CurrentMissionPool != null &&
                GameManager.Instance.CurrentMissionPool.finishedMissionIds.Contains(mission.id))
                {
                    isCompleted = true;
                }
            }
        }

        // Completion is worked out before this check, which then ends the method for a card with
        // no mission.
        if (mission == null)
            return;

        int keyrewardamount = mission.KeyRewardAmount();

        if(mission.HasGiftReward())
        {
            giftBase.SetActive(true);
            if (isCompleted)
            {
                gift.SetActive(false);
                giftCheckMark.SetActive(true);
            }
            else
            {
                gift.SetActive(true);
                giftCheckMark.SetActive(false);
            }
        }
        else
        {
            giftBase.SetActive(false);
        }

        if (keyrewardamount > 0)
        {
            keyBase.SetActive(true);
            if (isCompleted)
            {
                key.SetActive(false);
                keyCheckMark.SetActive(true);
            }
            else
            {
                key.SetActive(true);
                keyCheckMark.SetActive(false);
            }
        }
        else
        {
            keyBase.SetActive(false);
        }

        // Epic missions show the golden border, plus the golden chest and ribbon when those are
        // assigned.
        if (mission.epic)
        {
            goldenBorder.SetActive(true);

            if (goldenChest != null)
            {
                goldenChest.SetActive(true);
            }

            if (goldenRibbonCard != null)
            {
                goldenRibbonCard.SetActive(true);
            }
        }
        else
        {
            goldenBorder.SetActive(false);

            if (goldenChest != null)
            {
                goldenChest.SetActive(false);
            }

            if (goldenRibbonCard != null)
            {
                goldenRibbonCard.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Moves _currentSize toward _targetSize by _scaleSpeed per second and clamps at the target, so
    /// the scale never overshoots; nothing changes once the two are equal.
    /// </summary>
    void Update()
    {
        if (_targetSize > _currentSize)
        {
            _currentSize += _scaleSpeed * Time.deltaTime;

            if (_currentSize > _targetSize)
                _currentSize = _targetSize;

            _content.transform.localScale = new Vector3(_currentSize, _currentSize, 1);
        }
        else if (_targetSize < _currentSize)
        {
            _currentSize -= _scaleSpeed * Time.deltaTime;

            if (_currentSize < _targetSize)
                _currentSize = _targetSize;

            _content.transform.localScale = new Vector3(_currentSize, _currentSize, 1);
        }

    }

    /// <summary>
    /// The flag is stored before the _image check, so Start can apply it later.
    /// </summary>
    public void Highlight(bool highlight)
    {
        _highlighted = highlight;

        if (_image == null)
        {
            return;
        }
        if (highlight)
        {
            _targetSize = fullSize;
            staticEffect.SetActive(false);

            // Skip is offered only for an unlocked, unfinished, non-final mission on the card at
            // missionsUnlocked - 1. CurrentMissionPool is read without a null check here, so a
            // pool must exist when such a card is highlighted.
            if (!locked && skipButton != null && mission != null && !GameManager.Instance.CurrentMissionPool.finishedMissionIds.Contains(mission.id) && !_lastMission && id == GameManager.Instance.CurrentMissionPool.missionsUnlocked - 1)
            {
                skipButton.SetActive(true);
            }
            else if (skipButton != null)
            {
                skipButton.SetActive(false);
            }
        }
        else
        {
            _targetSize = normalSize;
            staticEffect.SetActive(false);

            if (skipButton != null)
            {
                skipButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Skipping costs what the mission pays and opens the next card, which the ring then moves to.
    /// </summary>
    public void SkipButtonSelected()
    {
        GameManager gman = GameManager.Instance;
        // The price is the base reward without the multiplier. With too few coins nothing changes;
        // a price of 50 against 30 coins returns at once.
        int price = mission.CoinRewardAmount();
        if (gman.PlayerData.coins < price)
        {
            return;
        }
        gman.PlayerData.coins -= price;
        gman.SkipMission(mission);

        // Needs a MissionRingView among the card's parents. RefreshCards runs before the move, so
        // the ring has the new state when it looks for the last open mission.
        MissionRingView ringView = GetComponentInParent<MissionRingView>();
        ringView.RefreshCards();
        ringView.MoveToLastOpenMission();
    }
}
