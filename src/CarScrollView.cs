/*
 * Builds the car picker for one player. CreateList collects and orders the listed cars and adds
 * one leading slot, so scroll index 0 gets a null car and index n gets _cars[n - 1]. ObjectAtIndex
 * builds item objects on demand and caches them by index. ItemSelected writes the chosen id into
 * the match settings for player 1 or 2, swaps that player's portrait, and records whether the
 * choice is usable. Unlock state is read from the player's openCarIds each time, so items built
 * while locked are patched when they are looked up again or refreshed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public partial class CarScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener
{
    private const bool HIDE_ACHIEVEMENT_CARS = false;

    public GameObject scrollViewItemPrefab;
    /// <summary>
    /// ItemSelected changes only one portrait, chosen by playerIndex: this one for player 1 and
    /// p2Portrait otherwise.
    /// </summary>
    public GameObject p1Portrait;
    public GameObject p2Portrait;

    public GameObject highlightImageObj;

    /// <summary>
    /// A value of 1 selects blue variants and writes p1Car; any other value is handled as player 2,
    /// with red variants and p2Car.
    /// </summary>
    public int playerIndex = 1;

    private bool _unlockedItemSelected = true;
    /// <summary>
    /// Set by each ItemSelected. It starts true, so it reads as usable before any selection has
    /// happened.
    /// </summary>
    public bool UnlockedItemSelected
    {
        get
        {
            return _unlockedItemSelected;
        }

        private set
        {
            _unlockedItemSelected = value;
        }
    }

    /// <summary>
    /// Cars in display order; entry i backs scroll index i + 1.
    /// </summary>
    private List<CarBehavior> _cars = new List<CarBehavior>();
    /// <summary>
    /// Item objects keyed by scroll index and filled lazily by ObjectAtIndex; ObjectHidden leaves
    /// entries in place.
    /// </summary>
    private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();

    /// <summary>
    /// Expects to run once per instance, since it appends to _cars without clearing it.
    /// </summary>
    public override void CreateList()
    {
        GameManager gman = GameManager.Instance;

        // Cars whose unlockedBy is Unknown are left out of the list entirely; every other car is
        // listed, locked or not.
        foreach (CarBehavior car in StaticDataObjects.Cars)
        {
            if (car.unlockedBy == CarUnlockType.Unknown)
                continue;

            _cars.Add(car);
        }

        //sort by unlocked
        _cars.Sort((x, y) => {
            // Unlocks are looked up in openCarIds during the sort, so the order reflects the
            // unlocks that exist when CreateList runs.
            bool xUnlocked = gman.PlayerData.openCarIds.Contains(x.id);
            bool yUnlocked = gman.PlayerData.openCarIds.Contains(y.id);

            if (xUnlocked && !yUnlocked)
                return -1;
            if (!xUnlocked && yUnlocked)
                return 1;

            //then theme
            int xTheme = (int) x.theme;
            int yTheme = (int) y.theme;

            if (xTheme != yTheme)
                return xTheme - yTheme;

            //then id

            return x.id.CompareTo(y.id);
        });

        // The extra slot is index 0. For example, 12 listed cars give an itemCount of 13.
        itemCount = _cars.Count + 1;
        // Registers this view as its own listener, which it implements through ItemSelected.
        listener = this;
        CurrentItem = 0;
    }

    /// <summary>
    /// Shows the red id 0 portrait in player 2's slot. The white tint clears a black tint left by a
    /// locked selection.
    /// </summary>
    public void SetDefaultP2Portrait()
    {
        Image img = p2Portrait.GetComponent<Image>();
        Sprite s = Resources.Load<Sprite>("Character Portraits/character_portrait_0_red");
        img.sprite = s;
        img.color = Color.white;
    }

    //Callbacks

    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache)
    {
        GameObject go;
        try
        {
            go = _itemCache[index];

            //update icon for in case it got unlocked
            CarSelectionScrollViewItem item = go.GetComponent<CarSelectionScrollViewItem>();
            // isLocked is not cleared here, so this check repeats on each cached lookup until
            // Refresh clears it.
            if (item.isLocked && GameManager.Instance.PlayerData.openCarIds.Contains(item.objectId))
            {
                item.infobuttonObj.SetActive(false);
                item.nameObj.SetActive(true);
                (item.imageObj.GetComponent<Image>()).color = Color.white;
            }

        }
        catch (KeyNotFoundException)
        {
            go = null;
        }

        if (go == null && loadIfNotInCache)
        {
            // Index 0 builds the null-car entry, and index n uses _cars[n - 1]; with 12 cars,
            // index 12 maps to _cars[11].
            go = CreateCarScrollViewItem(playerIndex == 1, index == 0 ? null : _cars[index - 1]);
            _itemCache[index] = go;
        }

        return go;
    }

    /// <summary>
    /// Hidden items keep their GameObject and stay in _itemCache.
    /// </summary>
    public override void ObjectHidden(GameObject item)
    {
    }

    /// <summary>
    /// An item is marked locked only when its id is non-zero and missing from openCarIds, so id 0
    /// is never locked. The fourth argument is true when more than one sprite is given.
    /// </summary>
    private GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue)
    {
        GameObject gObj = Instantiate(scrollViewItemPrefab);

        CarSelectionScrollViewItem item = gObj.GetComponent<CarSelectionScrollViewItem>();
        item.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, objectId != 0 && !GameManager.Instance.PlayerData.openCarIds.Contains(objectId), Utils.ItemType.Car, isBlue);
        item.objectId = objectId;

        return gObj;
    }

    /// <summary>
    /// The portrait resource name is built from the id and side; id 7 for player 2 loads
    /// character_portrait_7_red. A locked item with a non-zero id shows that sprite tinted black.
    /// </summary>
    public void ItemSelected(GameObject item, ScrollViewBehavior sender)
    {
        CarSelectionScrollViewItem carItem = item.GetComponent<CarSelectionScrollViewItem>();

        if (playerIndex == 1)
        {
            GameManager.Instance.matchSettings.p1Car = carItem.objectId;

            Image img = p1Portrait.GetComponent<Image>();
            Sprite s = Resources.Load<Sprite>("Character Portraits/character_portrait_" + carItem.objectId + "_blue");
            img.sprite = s;

            if (carItem.isLocked && carItem.objectId != 0)
                img.color = Color.black;
            else
                img.color = Color.white;

        }
        else
        {
            GameManager.Instance.matchSettings.p2Car = carItem.objectId;
            Image img = p2Portrait.GetComponent<Image>();
            Sprite s = Resources.Load<Sprite>("Character Portraits/character_portrait_" + carItem.objectId + "_red");
            img.sprite = s;

            if (carItem.isLocked && carItem.objectId != 0)
                img.color = Color.black;
            else
                img.color = Color.white;
        }

        // This is computed from openCarIds rather than carItem.isLocked, so a car unlocked after
        // its item was built still counts as usable.
        UnlockedItemSelected = carItem.objectId == 0 || GameManager.Instance.PlayerData.openCarIds.Contains(carItem.objectId);
    }

    void OnEnable()
    {
        // Re-applies the current selection each time the view is enabled, building the item if
        // needed. This keeps the match settings and portrait in line with the shown item.
        ItemSelected(ObjectAtIndex(CurrentItem, true), this);
    }

    public override void ScrollUpdate()
    {
        base.ScrollUpdate();
    }

    /// <summary>
    /// The null checks here and in the next two helpers let the view work without a highlight
    /// object.
    /// </summary>
    void Highlight()
    {
        if (highlightImageObj != null)
            highlightImageObj.SetActive(true);
    }

    /// <summary>
    /// Needs an Animator with a Reset trigger on the highlight object.
    /// </summary>
    void ResetAnimation()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
        }
    }

    void UnHighlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(false);
        }
    }

    /// <summary>
    /// Returns to index 0 after the base refresh.
    /// </summary>
    public void Refresh()
    {
        base.Refresh();
        CurrentItem = 0;

        //fix owned ones
        foreach (GameObject gObj in _itemCache.Values)
        {
            if (gObj.GetComponent<CarSelectionScrollViewItem>().isLocked && GameManager.Instance.PlayerData.openCarIds.Contains(gObj.GetComponent<CarSelectionScrollViewItem>().objectId))
            {
                gObj.GetComponent<CarSelectionScrollViewItem>().isLocked = false;
                // The label text is reset from the item's name once the car is open.
                gObj.GetComponent<CarSelectionScrollViewItem>().nameObj.GetComponent<Text>().text = gObj.GetComponent<CarSelectionScrollViewItem>().name;
            }
        }
    }
}
