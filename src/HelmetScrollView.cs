/*
 * Builds the helmet picker for one player. CreateList copies every helmet sorted by id and adds a
 * leading slot. Items are built on demand from AssetManager sprites and localized names, then
 * cached by scroll index. Index 0 becomes an entry named by the "random" string key, which carries
 * five helmet sprites and id 0. ItemSelected stores the chosen helmet id in the match settings for
 * the player and records whether the helmet is in openHelmetIds. No portrait is changed, and
 * cached items keep the lock state they were built with.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System.Text;

public class HelmetScrollView : ScrollViewBehavior,  ScrollViewBehavior.Listener
{
    private const bool HIDE_ACHIEVEMENT_HELMETS = false;

    public GameObject scrollViewItemPrefab;

    /// <summary>
    /// A value of 1 picks blue sprites and p1Helmet; any other value picks red sprites and
    /// p2Helmet.
    /// </summary>
    public int playerIndex = 1;

    /// <summary>
    /// Helmets in id order; scroll index n shows _helmets[n - 1].
    /// </summary>
    List<StaticDataObjects.Helmet> _helmets = new List<StaticDataObjects.Helmet>();

    Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();

    public GameObject highlightImageObj;

    bool _unlockedItemSelected = true;
    /// <summary>
    /// True when the last selected id is 0 or is in openHelmetIds.
    /// </summary>
    public bool UnlockedItemSelected
    {
        get
        {
            return this._unlockedItemSelected;
        }

        private set
        {
            this._unlockedItemSelected = value;
        }
    }

    public override void CreateList()
    {
        GameManager gman = GameManager.Instance;

        // Locked helmets are listed too. This appends, so CreateList expects to run once per
        // instance.
        _helmets.AddRange(StaticDataObjects.Helmets);

        // Only the id decides the order.
        _helmets.Sort((x, y) =>
        {
            return (x.id.CompareTo(y.id));
        });

        // For example, 8 helmets give an itemCount of 9, with index 0 as the random entry.
        itemCount = _helmets.Count + 1;
        listener = this;
        CurrentItem = 0;
    }

    //Callbacks

    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache)
    {
        GameObject go;
        try
        {
            go = _itemCache[index];
            // Looking the entry up throws KeyNotFoundException for an index that was never built,
            // and the catch turns that into null.
            CarSelectionScrollViewItem item = go.GetComponent<CarSelectionScrollViewItem>();

        }
        catch (KeyNotFoundException)
        {
            go = null;
        }


        if (go == null && loadIfNotInCache)
        {
            // Index 0 passes null, which CreateHelmetScrollViewItem turns into the random entry.
            go = CreateHelmetScrollViewItem(playerIndex == 1, index == 0 ? null : _helmets[index - 1]);
            _itemCache[index] = go;
        }


        return go;
    }

    public override void ObjectHidden(GameObject item)
    {
    }

    /// <summary>
    /// The sprite key is "helmet" + id + side, so id 3 for player 2 gives helmet3Red. A null helmet
    /// gets helmet1 through helmet5 in the player's colour.
    /// </summary>
    GameObject CreateHelmetScrollViewItem(bool isBlue, StaticDataObjects.Helmet helmet)
    {
        StringBuilder sb = new StringBuilder();
        string gridName = string.Empty;

        var sprites = new List<Sprite>();
        // Stays false, so no helmet item gets a button.
        bool hasButton = false;

        sb.Append("helmet");

        if (helmet == null)
        {
            string color = "Blue";
            if (!isBlue)
                color = "Red";

            for (int i = 1; i < 6; i++)
            {
                sprites.Add(AssetManager.Instance.GetSprite("helmet" + i + color));
            }

            gridName = LocalizationManager.Instance.GetString("random");
        }
        else
        {
            sb.Append(helmet.id.ToString());
            if (isBlue)
            {
                sb.Append("Blue");
            }
            else
            {
                sb.Append("Red");
            }

            sprites.Add(AssetManager.Instance.GetSprite(sb.ToString()));
            gridName = LocalizationManager.Instance.GetString(helmet.name);
        }

        // objectId 0 marks the random entry, and CreateScrollViewItem never locks id 0.
        return CreateScrollViewItem(gridName, sprites.ToArray(), hasButton, helmet == null ? 0 : helmet.id, isBlue);
    }

    GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId, bool isBlue)
    {
        GameObject gObj = Instantiate(scrollViewItemPrefab);

        CarSelectionScrollViewItem item = gObj.GetComponent<CarSelectionScrollViewItem>();

        // The fourth argument is true only for the random entry's five sprites. An item is locked
        // when its id is non-zero and absent from openHelmetIds.
        item.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1, objectId != 0 && !GameManager.Instance.PlayerData.openHelmetIds.Contains(objectId), Utils.ItemType.Helmet, isBlue);
        item.objectId = objectId;

        return gObj;
    }

    /// <summary>
    /// The id is stored even when the helmet is locked; UnlockedItemSelected tells whether the
    /// selection is usable.
    /// </summary>
    public void ItemSelected(GameObject item, ScrollViewBehavior sender)
    {
        CarSelectionScrollViewItem carItem = item.GetComponent<CarSelectionScrollViewItem>();

        if (playerIndex == 1)
        {
            GameManager.Instance.matchSettings.p1Helmet = carItem.objectId;
        }
        else
        {
            GameManager.Instance.matchSettings.p2Helmet = carItem.objectId;
        }

        UnlockedItemSelected = carItem.objectId == 0 || GameManager.Instance.PlayerData.openHelmetIds.Contains(carItem.objectId);
    }

    public override void ScrollUpdate()
    {
        base.ScrollUpdate();
    }

    void Highlight()
    {
        if (highlightImageObj != null)
            highlightImageObj.SetActive(true);
    }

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
    /// Returns to the random entry at index 0.
    /// </summary>
    public void Refresh()
    {
        base.Refresh();
        CurrentItem = 0;
    }
}
