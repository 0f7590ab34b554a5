/*
 * Applies the same input-driven alpha fade as ToggleRendererAlpha to a TrailRenderer's material
 * color. A pure dead-zone check is used unless toggleOnlyForward limits it to one direction per
 * player.
 */
using UnityEngine;

public class ToggleTrailRendererAlpha : MonoBehaviour
{
    // Inspector
    public float maxAlpha = 1f;
    public float minAlpha = 0f;
    public float speed = 1f;
    public bool toggleOnlyForward = false;

    // Private
    float _alpha;
    CarBehavior _car;
    TrailRenderer _trailRenderer;
    Color _origColor;

    void Awake()
    {
        _car = GetComponentInParent<CarBehavior>();
        _trailRenderer = GetComponent<TrailRenderer>();
        // Reading .material gives this renderer its own material instance, so fading this trail
        // leaves other renderers sharing the asset unchanged.
        _origColor = _trailRenderer.material.color;
    }

    void Update()
    {
        // Read every frame. The ±0.1 thresholds are strict, so an input of exactly 0.1 fades the
        // trail out.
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
            // Clamping after every step keeps alpha between the limits, so holding input longer
            // doesn't delay the fade-out afterwards.
            _alpha = Mathf.Clamp(_alpha, minAlpha, maxAlpha);
        }
        else
        {
            _alpha -= Time.deltaTime * speed;
            _alpha = Mathf.Clamp(_alpha, minAlpha, maxAlpha);
        }

        // RGB comes from the material color cached in Awake; only alpha changes.
        _trailRenderer.material.color = new Color(_origColor.r, _origColor.g, _origColor.b, _alpha);
    }
}
