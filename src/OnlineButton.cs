/*
 * Raises or lowers the top edge of a mask according to the sprite state reported by the parent
 * button class. Normal restores the default offset, Highlighted and Pressed use highlightOffsetY,
 * and Disabled changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;


public class OnlineButton : MultiImageButton
{
    public RectTransform mask;
    public float highlightOffsetY;
    public float defaultOffsetY;


    protected override void Awake ()
    {
        base.Awake();
        // Overwrites any inspector value with the mask's current top offset, which Normal later
        // restores.
        defaultOffsetY = mask.offsetMax.y;
    }


    protected override void SpriteSwapped ( Selectable.SelectionState state )
    {
        base.SpriteSwapped( state );
        switch (state)
        {
            case Selectable.SelectionState.Normal:
                mask.offsetMax = new Vector2( mask.offsetMax.x, defaultOffsetY );
            break;

            case Selectable.SelectionState.Highlighted:
                mask.offsetMax = new Vector2( mask.offsetMax.x, highlightOffsetY );
            break;

            case Selectable.SelectionState.Pressed:
                mask.offsetMax = new Vector2( mask.offsetMax.x, highlightOffsetY );
            break;

            case Selectable.SelectionState.Disabled:
            break;
        }
    }
}
