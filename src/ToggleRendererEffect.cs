/*
 * Shows the renderer only while the parent car's input is outside the ±0.1 dead zone. With
 * toggleOnlyForward, it shows only for negative input on player 1 and positive input on other
 * players. It is an instant on/off version of ToggleRendererAlpha.
 */
using UnityEngine;

public class ToggleRendererEffect : MonoBehaviour
{
    // Inspector
    public bool toggleOnlyForward;

    CarBehavior _car;
    Renderer _renderer;

    void Start()
    {
        // Looked up in Start, so Update needs a CarBehavior on this object or a parent and a
        // Renderer on this object.
        _car = GetComponentInParent<CarBehavior>();
        _renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        float input = _car.Input;

        if (toggleOnlyForward)
        {
            if (_car.GetPlayer() == 1)
            {
                if (input < -0.1)
                {
                    // enabled is written only when the state actually has to change.
                    if (!_renderer.enabled)
                        _renderer.enabled = true;
                }
                else if (_renderer.enabled)
                {
                    _renderer.enabled = false;
                }
            }
            else
            {
                if (input > 0.1)
                {
                    if (!_renderer.enabled)
                        _renderer.enabled = true;
                }
                else if (_renderer.enabled)
                {
                    _renderer.enabled = false;
                }
            }

            return;
        }


        // Both comparisons are strict, so an input of exactly ±0.1 counts as idle and hides the
        // renderer.
        if (input < -0.1f || input > 0.1f)
        {
            if (!_renderer.enabled)
                _renderer.enabled = true;
        }
        else if (_renderer.enabled)
        {
            _renderer.enabled = false;
        }
    }
}
