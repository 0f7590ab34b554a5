/*
 * Cycles a SpriteRenderer through a sprite array at a fixed interval of scaled time. Before that,
 * Start may swap every frame for its red or blue counterpart by replacing the color word in the
 * sprite name and fetching that name from the AssetManager. Which swap happens depends on the
 * network role. A pure client in football mode inverts the colors. A mirrored object on a host or
 * offline gets red frames. An unmirrored pure client turns sprites named red or blue to red.
 */
using UnityEngine;
using UnityEngine.Networking;

public class SimpleFrameAnimation : MonoBehaviour
{
    #region Inspector
    public Sprite[] animationFrames;
    public float timeBetweenFrames;
    #endregion

    int _nextFrame;
    float timer;
    SpriteRenderer _spriteRenderer;


    void Start()
    {
        // Requires a SpriteRenderer on the same object; Update and SetOpacity use it without
        // checks.
        _spriteRenderer = transform.GetComponent<SpriteRenderer>();

        // Change frames to opponent colors in multiplayer
        if (!NetworkServer.active && NetworkClient.active && SingletonBase<GameManager>.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
        {
            // On a football client, the object named goal_lights_red gets blue frames and every
            // other object gets red. The sprite currently shown is swapped too, so the image
            // matches before Update's first frame change.
            if (gameObject.name.Equals("goal_lights_red"))
            {
                ChangeFrameColors(false);
            }
            else
            {
                ChangeFrameColors(true);
            }

            ChangeStartingFrame();

        }
        else if (transform.localScale.x < 0)
        {
            // A negative x scale marks a mirrored object. It is recolored to red only when this
            // instance isn't a pure client.
            if (!NetworkClient.active || NetworkServer.active)
                ChangeFrameColors(true);
        }
        else if (NetworkClient.active && !NetworkServer.active)
        {
            // Outside football mode, a pure client makes all frames red if the current sprite's
            // name contains blue or red.
            if (_spriteRenderer.sprite.name.Contains("blue") || _spriteRenderer.sprite.name.Contains("red"))
                ChangeFrameColors(true);
        }
    }

    void ChangeFrameColors(bool toRed)
    {
        // Builds a new array instead of editing the serialized one. A name without the source
        // color is looked up unchanged; for example, with toRed, "x_blue_1" becomes "x_red_1".
        var newFrames = new Sprite[animationFrames.Length];
        var original = toRed ? "blue" : "red";
        var newColor = toRed ? "red" : "blue";

        for (var i = 0; i < animationFrames.Length; i++)
        {
            var spriteName = animationFrames[i].name;
            spriteName = spriteName.Replace(original, newColor);

            newFrames[i] = SingletonBase<AssetManager>.Instance.GetSprite(spriteName);
        }

        animationFrames = newFrames;
    }

    void ChangeStartingFrame()
    {
        var spriteName = _spriteRenderer.sprite.name;
        string newSpriteName = string.Empty;

        // Red is checked first, so a name containing both words has only its red parts changed.
        if (_spriteRenderer.sprite.name.Contains("red"))
        {
            newSpriteName = spriteName.Replace("red", "blue");
        }
        else
        {
            newSpriteName = spriteName.Replace("blue", "red");
        }

        _spriteRenderer.sprite = SingletonBase<AssetManager>.Instance.GetSprite(newSpriteName);
    }

    void Update()
    {
        // The frame advances at most once per Update, and resetting the timer to 0 drops any
        // overshoot. For example, at 0.1 s between frames and 0.03 s per Update, the sprite
        // changes every fourth Update (0.12 s).
        timer += Time.deltaTime;

        if (timer >= timeBetweenFrames)
        {
            _spriteRenderer.sprite = animationFrames[_nextFrame];
            _nextFrame++;

            if (_nextFrame >= animationFrames.Length)
            {
                _nextFrame = 0;
            }

            timer = 0;
        }
    }

    public void SetOpacity(float opacity)
    {
        // Changes only alpha and keeps the tint. Frame swaps don't touch color, so the opacity
        // persists.
        Color c = _spriteRenderer.color;
        c.a = opacity;
        _spriteRenderer.color = c;
    }
}
