/*
 * Fades a group of sprites together: Start collects the SpriteRenderer of each direct child, and
 * SetOpacity writes one alpha to all of them and remembers it for GetOpacity.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChildOpacity : MonoBehaviour
{
    private List<SpriteRenderer> _childRenderers = new List<SpriteRenderer>();
    private float _opacity = 1;

    // Use this for initialization
    void Start()
    {
        foreach (Transform child in transform)
        {
            SpriteRenderer renderer = child.GetComponent<SpriteRenderer>();

            if (renderer != null)
            {
                _childRenderers.Add(renderer);
            }
        }

        _opacity = 1;
    }

    public void SetOpacity(float newOpacity)
    {
        // Only alpha is replaced, so each renderer's own tint is kept; children added after Start
        // are not affected.
        for (int i = 0; i < _childRenderers.Count; i++)
        {
            SpriteRenderer renderer = _childRenderers[i];
            Color newColor = renderer.color;
            newColor.a = newOpacity;
            _childRenderers[i].color = newColor;
        }

        _opacity = newOpacity;
    }

    public float GetOpacity()
    {
        return _opacity;
    }
}
