/*
 * Runs the same frame cycling and red/blue recoloring as the SpriteRenderer version, but on a UI
 * Image. Its timer uses unscaled time, so the animation keeps going while Time.timeScale is zero
 * or slowed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

public class SimpleUIImageFrameAnimation : MonoBehaviour
{
    #region Inspector
    public Sprite[] animationFrames;
    public float timeBetweenFrames;
    #endregion

    int _nextFrame;
    float timer;
    Image _img;


    void Start()
    {
        // Requires an Image on the same object; every later step reads or writes its sprite.
        _img = transform.GetComponent<Image>();

        // Change frames to opponent colors in multiplayer
        if (!NetworkServer.active && NetworkClient.active && SingletonBase<GameManager>.Instance.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
        {
            // On a football client, goal_lights_red switches to blue frames and every other object
            // switches to red. The shown sprite is inverted right away so it matches before the
            // first Update.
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
            if (!NetworkClient.active || NetworkServer.active)
                ChangeFrameColors(true);
        }
        else if (NetworkClient.active && !NetworkServer.active)
        {
            if (_img.sprite.name.Contains("blue") || _img.sprite.name.Contains("red"))
                ChangeFrameColors(true);
        }
    }

    /// <summary>
    /// Each frame's name has the source color word replaced, and the AssetManager supplies the
    /// sprite of that name. A name without the word is looked up as is.
    /// </summary>
    void ChangeFrameColors(bool toRed)
    {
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
        var spriteName = _img.sprite.name;
        string newSpriteName = string.Empty;

        // Red is checked first, so only names with no red get their blue parts replaced.
        if (_img.sprite.name.Contains("red"))
        {
            newSpriteName = spriteName.Replace("red", "blue");
        }
        else
        {
            newSpriteName = spriteName.Replace("blue", "red");
        }

        _img.sprite = SingletonBase<AssetManager>.Instance.GetSprite(newSpriteName);
    }

    void Update()
    {
        // Unscaled delta keeps UI frames moving while the game is paused. The timer resets to 0 on
        // each swap, so any time beyond timeBetweenFrames is lost.
        timer += Time.unscaledDeltaTime;

        if (timer >= timeBetweenFrames)
        {
            _img.sprite = animationFrames[_nextFrame];
            _nextFrame++;

            if (_nextFrame >= animationFrames.Length)
            {
                _nextFrame = 0;
            }

            timer = 0;
        }
    }
}
