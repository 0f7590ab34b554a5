/*
 * In Start, if enabled and the device supports it, swaps the renderer to a bumped material using a
 * normal map found by sprite name. It can then also swap in the "_light" variant of the sprite.
 */
using UnityEngine;

public class NormalMapMaterial : MonoBehaviour
{
    public bool loadLightSprites;
    public bool enableNormalMaps;

    void Start()
    {
        if (enableNormalMaps && SingletonBase<GameManager>.Instance.DeviceCanHandleNormalMaps())
        {
            LoadNormalMaps();
            if(loadLightSprites)
                LoadLightSprites();
        }
    }

    void LoadNormalMaps()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        string name = spriteRenderer.sprite.name;
        // Name tries for a hypothetical "crate_red_light": "crate_red_normal", then
        // "crate_redNormal", then "crate_normal" after the colour suffixes are removed.
        name = name.Replace("_light", string.Empty);

        Texture normalMap = Resources.Load<Texture>("NormalMaps/" + name + "_normal");
        if(normalMap == null)
        {
            normalMap = Resources.Load<Texture>("NormalMaps/" + name + "Normal");
        }

        if(normalMap == null)
        {
            name = name.Replace("_red", string.Empty);
            name = name.Replace("_blue", string.Empty);
            normalMap = Resources.Load<Texture>("NormalMaps/" + name + "_normal");
        }

        if (normalMap == null)
        {
            Debug.LogWarning("Couldn't find normal map for " + name);
        }
        else
        {
            // Creates a new material for each renderer, so objects do not share a normal-map
            // assignment.
            Material material = new Material(Shader.Find("Custom/Custom-DoubleFaced-Alpha-Bumped"));
            material.SetTexture("_BumpMap", normalMap);
            spriteRenderer.material = material;
        }
    }

    void LoadLightSprites()
    {
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        string name = spriteRenderer.sprite.name;
        // For a hypothetical "car_red" it tries "car_red_light", then "car_light".
        Sprite sprite = AssetManager.Instance.GetSprite(name + "_light");
        if(sprite == null)
        {
            name = name.Replace("_red", string.Empty);
            name = name.Replace("_blue", string.Empty);
            sprite = AssetManager.Instance.GetSprite(name + "_light");
        }

        if(sprite == null)
        {
            // Falls back to the current sprite's name; if it exists, the sprite is reset to its
            // current asset.
            sprite = AssetManager.Instance.GetSprite(spriteRenderer.sprite.name);
        }

        if(sprite == null)
        {
            Debug.LogWarning("Couldn't find light version of the sprite for: " + name);
        }
        else
        {
            spriteRenderer.sprite = sprite;
        }

    }
}
