/*
 * Builds and animates one entry of a selection scroll list. CreateScrollViewItem fills in the
 * image, the name or "locked" text and an optional info button, and stores the sprite set. Update
 * animates only after that call, since it reads the image and sprites stored there. The info
 * button opens a popup with the item's achievement condition.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CarSelectionScrollViewItem : ScrollViewItem
{
    public GameObject nameObj;
    public GameObject infobuttonObj;
    public GameObject imageObj;
    public GameObject questionMark;
    public GameObject trophyImage;
    public GameObject trophyLabel;
    public int objectId;
    [HideInInspector] public string name;
    public bool isLocked;
    private Image _image;
    [HideInInspector] public Sprite[] sprites;
    private bool rotate;
    private float _rotateInterval = .5f;
    private float _timer;
    private int _frame;

    private Sprite[] rotatingSprites;

    private MenuHandler _menuHandlerScript;

    /// <summary>
    /// Elapsed time is unscaled so frames keep turning while the game is paused or slowed.
    /// </summary>
    private void Update()
    {
        if (rotate)
        {
            // Example with three sprites: every 0.5 s the image takes frame 0, 1, 2, then 0 again;
            // frame 0 is already showing, so it stays up about a second the first time.
            _timer += Time.unscaledDeltaTime;
            if (_timer >= _rotateInterval)
            {
                _timer = 0;
                // Size follows each frame's own pixel rect, so frames of different sizes are not
                // stretched.
                _image.rectTransform.sizeDelta = new Vector2(rotatingSprites[_frame].rect.width, rotatingSprites[_frame].rect.height);
                _image.sprite = rotatingSprites[_frame];
                _frame++;
                if (_frame >= rotatingSprites.Length)
                    _frame = 0;
            }
        }
    }

    public void CreateScrollViewItem(string name, Sprite[] sprite, bool hasButton, bool hasQuestionMark, bool locked, Utils.ItemType itemType,     bool            isBlue)
    {
        this.name = name;
        this.isLocked = locked;

         if (sprite == null) Debug.LogError("No sprite for: " + name);
            _image = imageObj.GetComponent<Image>();
            _image.rectTransform.sizeDelta = new Vector2(sprite[0].rect.width, sprite[0].rect.height);
        // Red-side helmets are mirrored by negating the x scale; locked items are tinted black.
        if (itemType == Utils.ItemType.Helmet && !isBlue)
            _image.rectTransform.localScale = new Vector2(-_image.rectTransform.localScale.x,  _image.rectTransform.localScale.y);
            if (locked)
                _image.color = Color.black;

        // Without an info button the label shows the localized "locked" text for locked items;
        // with one, the name is stored but hidden.
        if (!hasButton)
        {
            infobuttonObj.SetActive(false);
            if (locked)
                nameObj.GetComponent<Text>().text = SingletonBase<LocalizationManager>.Instance.GetString("locked");
            else
                nameObj.GetComponent<Text>().text = name;
        }
        else
        {
            nameObj.GetComponent<Text>().text = name;
            nameObj.SetActive(false);
            infobuttonObj.GetComponent<Button>().onClick.AddListener(() => ShowAchievementItemPopup(name, itemType, objectId, sprite[0]));
        }

        if (!hasQuestionMark)
            questionMark.SetActive(false);

        SetImageContent(sprite[0]);

        // Only two or more sprites start the cycling in Update.
        if (sprite.Length > 1)
        {
            rotatingSprites = sprite;
            rotate = true;
        }

    }

    private void ShowAchievementItemPopup(string title, Utils.ItemType type, int id, Sprite sprite)
    {
        // The MenuHandler is looked up in the parents on first use and kept.
        if (_menuHandlerScript == null)
            _menuHandlerScript = GetComponentInParent<MenuHandler>();
        var p = _menuHandlerScript.GetPopup(Utils.Popups.ImageWithDescriptionPopup);

        Popup.BtnDelegate onConfirm = delegate {p.Hide();};

        var c = StaticDataObjects.GetAchievementConditionForItem(type, objectId);
        // Items with no achievement condition get an empty description; line breaks become spaces.
        var desc = c == null ? string.Empty : c.GetLocalizedDescription();
        desc = desc.Replace("\n", " ");
        // Popup sprite scale is 1.5 by default, 1 for levels and 4 for helmets.
        var spriteSize = new Vector2(1.5f, 1.5f);
        if (type == Utils.ItemType.Level)
            spriteSize = Vector2.one;
        else if (type == Utils.ItemType.Helmet)
            spriteSize = new Vector2(4f, 4f);

        p.Init(SingletonBase<LocalizationManager>.Instance.GetString(title), desc, string.Empty, string.Empty, string.Empty, sprite,
            spriteSize, onConfirm);

        _menuHandlerScript.ShowPopup(p, false);
    }

    private void SetImageContent(Sprite sprite)
    {
        _image.rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        _image.sprite = sprite;
        // A LayoutElement, when present, gets the sprite's size as its preferred size, so a parent
        // layout gives the entry the space the image takes.
        var le = GetComponent<LayoutElement>();
        if (le != null)
        {
            le.preferredWidth = sprite.rect.width;
            le.preferredHeight = sprite.rect.height;
        }
    }
}
