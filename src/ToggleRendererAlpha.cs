/*
 * Fades a sprite in while the parent car's input is outside a ±0.1 dead zone and fades it out
 * otherwise. Alpha moves by speed per second, stays between minAlpha and maxAlpha and keeps the
 * sprite's original RGB. With toggleOnlyForward, only one direction counts: negative input for
 * player 1, positive input for any other player.
 */
using UnityEngine;

public class ToggleRendererAlpha : MonoBehaviour
{
    // Inspector
    public float maxAlpha = 1f;
    public float minAlpha = 0f;
    public float speed = 1f;
    public bool toggleOnlyForward = false;

    // Private
    float _alpha;
    /// <summary>
    /// Found in Awake on this object or a parent; Update reads its Input and player every frame.
    /// </summary>
    CarBehavior _car;
    SpriteRenderer _spriteRenderer;
    Color _origColor;

    void Awake()
    {
        _car = GetComponentInParent<CarBehavior>();
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _origColor = _spriteRenderer.color;
    }

    void Update()
    {
        float input = _car.Input;

        if (toggleOnlyForward)
        {
            if (_car.GetPlayer() == 1)
            {
                if (input < -0.1)
                    LerpAlpha(1);
                else
                    LerpAlpha(-1);
            }
            else
            {
                if (input > 0.1)
                    LerpAlpha(1);
                else
                    LerpAlpha(-1);
            }

            return;
        }


        if (input < -0.1 || input > 0.1)
        {
            LerpAlpha(1);
        }
        else
        {
            LerpAlpha(-1);
        }
    }

    void LerpAlpha(int dir)
    {
        if (dir == 1)
        {
            _alpha += Time.deltaTime * speed;
            // Example: speed 2 at 0.05 s per frame moves alpha by 0.1, so a full fade from 0 to 1
            // takes ten frames (0.5 s).
            _alpha = Mathf.Clamp(_alpha, minAlpha, maxAlpha);
        }
        else
        {
            _alpha -= Time.deltaTime * speed;
            _alpha = Mathf.Clamp(_alpha, minAlpha, maxAlpha);
        }

        // Uses the RGB cached in Awake, so any later change to the sprite's RGB is overwritten
        // each frame.
        _spriteRenderer.color = new Color(_origColor.r, _origColor.g, _origColor.b, _alpha);
    }
}
