/*
 * Fills a scroll list with arenas taken from StaticDataObjects.Levels. It skips levels marked
 * NotInMenu and, in Koth mode, levels not allowed there, and it puts an extra entry with no arena
 * at index 0. Items are built on demand and cached by index through ObjectAtIndex, which the base
 * class calls while placing items. The class is its own listener, so each selection writes the
 * chosen level id into the match settings and records whether that level is unlocked. Refresh
 * rebuilds the list when the game mode has changed, and it unlocks cached items whose level has
 * opened since they were built.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public partial class ArenaScrollView : ScrollViewBehavior, ScrollViewBehavior.Listener
{
    public GameObject scrollViewItemPrefab;
    public GameObject highlightImageObj;
    private const bool HIDE_ACHIEVEMENT_LEVELS = false;

    private bool _unlockedItemSelected = true;
    public bool UnlockedItemSelected
    {
        get { return _unlockedItemSelected; }
        private set { _unlockedItemSelected = value; }
    }
    
    private List<Arena> _arenas = new List<Arena>();
    /// <summary>
    /// Built items keyed by list index: index 0 is the entry without an arena, and index i holds
    /// _arenas[i - 1].
    /// </summary>
    private Dictionary<int, GameObject> _itemCache = new Dictionary<int, GameObject>();
    
    /// <summary>
    /// The game mode the list was filtered for; Refresh compares it with the current mode to decide
    /// whether to rebuild.
    /// </summary>
    private Utils.GameMode _selectedGameMode;

    public override void CreateList()
    {
        GameManager gman = GameManager.Instance;
        _arenas.Clear();
        _selectedGameMode = GameManager.Instance.matchSettings.gameMode;
        foreach (Arena item in StaticDataObjects.Levels)
        {
            // Don't display levels that are not implemented in menu
            if (item.unlockedBy == Utils.UnlockMethod.NotInMenu)
            {
                continue;
            }
            if (_selectedGameMode == Utils.GameMode.Koth && !item.allowedInKothMode)
            {
                continue;
            }
            _arenas.Add(item);
        }

        // Open levels come first, then levels sorted by the integer value of their theme, then by
        // id. For example, a closed arena with id 1 and theme 0 sorts after an open arena with id
        // 3 and theme 2.
        _arenas.Sort(delegate(Arena x, Arena y) {
            bool xOpen = gman.PlayerData.openLevelIds.Contains(x.id);
            bool yOpen = gman.PlayerData.openLevelIds.Contains(y.id);

            if (xOpen && !yOpen)
            {
                return -1;
            } 
            else if (!xOpen && yOpen) 
            {
                return 1;
            }
            else
            {
                int xTheme = (int)x.theme;
                int yTheme = (int)y.theme;
                if (xTheme != yTheme)
                {
                    return (xTheme - yTheme);
                }

                return (x.id.CompareTo(y.id));
            }
        });

        // The +1 is for the entry at index 0 that has no arena; ItemCountChanged must follow so
        // the scroll bounds use the new count.
        itemCount = _arenas.Count + 1;
        ItemCountChanged();
        // Set before CurrentItem so that the setter's UpdateDelegate can report the selection back
        // to ItemSelected.
        listener = this;
        CurrentItem = 0;
    }

    public override GameObject ObjectAtIndex(int index, bool loadIfNotInCache)
    {
        GameObject retObj;
        try
        {
            // The indexer throws on a missing key, and the catch turns that into null so the lazy
            // load below can run.
            retObj = _itemCache[index];

            var scScript = retObj.GetComponent<CarSelectionScrollViewItem>();

            // An item built while locked whose level has since opened is shown as open here: the
            // info button is hidden, the name is shown and the image tint is reset. isLocked
            // itself is cleared only in Refresh.
            if (scScript.isLocked && GameManager.Instance.PlayerData.openLevelIds.Contains(scScript.objectId))
            {
                scScript.infobuttonObj.SetActive(false);
                scScript.nameObj.SetActive(true);
                scScript.imageObj.GetComponent<Image>().color = Color.white;
            }
        }
        catch (KeyNotFoundException)
        {
            retObj = null;
        }

        if (retObj == null && loadIfNotInCache)
        {
            // Index 0 is the entry without an arena, so it gets null instead of an arena.
            Arena arena = (index == 0) ? null : _arenas[index - 1];
            retObj = CreateArenaScrollViewItem(arena);

            _itemCache[index] = retObj;
        }

        return retObj;
    }

    public override void ObjectHidden(GameObject item)
    {
        
    }

    private GameObject CreateScrollViewItem(string name, Sprite[] sprites, bool hasButton, int objectId)
    {
        GameObject instance = Instantiate(scrollViewItemPrefab);
        CarSelectionScrollViewItem scScript = instance.GetComponent<CarSelectionScrollViewItem>();
        // The item is locked when the level id is nonzero and missing from the player's open
        // levels; the fifth argument is true when more than one sprite is given.
        scScript.CreateScrollViewItem(name, sprites, hasButton, sprites.Length > 1,
            (objectId != 0 && ! GameManager.Instance.PlayerData.openLevelIds.Contains(objectId)),
            Utils.ItemType.Level, false
        );
        scScript.objectId = objectId;

        // There are not cups to pass to level items.
        if (scScript.trophyImage != null && scScript.trophyLabel != null)
        {
            scScript.trophyImage.SetActive(false);
            scScript.trophyLabel.SetActive(false);
        }
        return instance;
    }

    public void SetKothModeLevels(bool kothModeLevels)
    {
    }

    public void ItemSelected(GameObject item, ScrollViewBehavior sender)
    {
        var scScript = item.GetComponent<CarSelectionScrollViewItem>();
        
        GameManager.Instance.matchSettings.level = scScript.objectId;
        // Id 0, used by the entry without an arena, always counts as unlocked.
        UnlockedItemSelected = (scScript.objectId == 0 ||
                                GameManager.Instance.PlayerData.openLevelIds.Contains(scScript.objectId));
    }

    public void Refresh()
    {
        // The base Refresh deactivates every child item; the CurrentItem assignment below places
        // the visible items again and reactivates them.
        base.Refresh();

        if (GameManager.Instance.matchSettings.gameMode != _selectedGameMode)
        {
            // The cached items were filtered for the old mode, so the cache is dropped and the
            // list is rebuilt.
            _itemCache.Clear();
            CreateList();
        }

        CurrentItem = 0;

        foreach (var entry in _itemCache.Values)
        {
            var scScript = entry.GetComponent<CarSelectionScrollViewItem>();
            // Clears the lock on items whose level opened after they were built and sets their
            // label text from the component's name.
            if (scScript.isLocked && GameManager.Instance.PlayerData.openLevelIds.Contains(scScript.objectId))
            {
                scScript.isLocked = false;
                scScript.nameObj.GetComponent<Text>().text = scScript.name;
            }
        }
    }

    public override void ScrollUpdate()
    {
        base.ScrollUpdate();
    }

    private void Highlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(true);
        }
    }

    private void ResetAnimation()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.GetComponent<Animator>().SetTrigger("Reset");
        }
    }

    private void UnHighlight()
    {
        if (highlightImageObj != null)
        {
            highlightImageObj.SetActive(false);
        }
    }
}
