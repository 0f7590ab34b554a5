using System.Collections.Generic;
using UnityEngine;

public partial class ArenaScrollView
{
    /// <summary>
    /// A null arena makes the "random" entry, which cycles through the thumbnails of the open
    /// arenas in the list. A locked arena that an achievement unlocks gets the info button.
    /// </summary>
    private GameObject CreateArenaScrollViewItem(Arena arena)
    {
        GameManager gman = GameManager.Instance;
        var sprites = new List<Sprite>();
        string name;
        bool hasButton = false;

        if (arena == null)
        {
            foreach (Arena openArena in _arenas)
            {
                if (gman.PlayerData.openLevelIds.Contains(openArena.id))
                    sprites.Add(AssetManager.Instance.GetSprite("level" + openArena.id));
            }
            name = LocalizationManager.Instance.GetString("random");
        }
        else
        {
            sprites.Add(AssetManager.Instance.GetSprite("level" + arena.id));
            name = LocalizationManager.Instance.GetString(arena.nameKey);
            hasButton = !gman.PlayerData.openLevelIds.Contains(arena.id)
                && StaticDataObjects.GetAchievementConditionForItem(Utils.ItemType.Level, arena.id) != null;
        }

        return CreateScrollViewItem(name, sprites.ToArray(), hasButton, arena == null ? 0 : arena.id);
    }
}
