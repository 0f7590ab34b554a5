/*
 * Extends the button's state transition so that, before the base transition runs, each listed
 * image gets the sprite for the new state and each listed object moves to the anchored position
 * for that state. After every sprite swap the virtual SpriteSwapped hook is called with the state
 * actually shown, so subclasses can react; it runs once per swapped image. Disabled leaves both
 * images and positions as they were.
 */
using UnityEngine.UI;
using UnityEngine;
using System;


public class MultiImageButton : SoundButton
{
	#region ImageTypes

	[Serializable]
	public class SwappableImage
	{
		public Image image;
		public Sprite normalSprite;
		public Sprite disabledSprite;
		public Sprite highlightedSprite;
		public Sprite pressedSprite;
	}

	[Serializable]
	public class OffsettableObject
	{
		public GameObject obj;
		public Vector2 normalPos;
		public Vector2 pressedPos;
		public Vector2 highlightedPos;
	}

	#endregion


	public SwappableImage[] otherImagesToSwap;
	public OffsettableObject[] objectsToOffset;


	protected override void Awake()
	{
		base.Awake();
	}


	protected override void DoStateTransition ( SelectionState state, bool instant )
	{
		foreach (SwappableImage s in otherImagesToSwap)
		{
			// failsafe
			if ( s.image == null ) {
				continue;
			}

			switch (state)
			{
				case Selectable.SelectionState.Normal:
					if ( s.normalSprite != null ) {
						s.image.sprite = s.normalSprite;
						SpriteSwapped( Selectable.SelectionState.Normal );
					}
				break;

				case Selectable.SelectionState.Highlighted:
					if ( s.highlightedSprite != null )
					{
						s.image.sprite = s.highlightedSprite;
						SpriteSwapped( Selectable.SelectionState.Highlighted );
					}
					else if ( s.normalSprite != null )
					{
						s.image.sprite = s.normalSprite;
						SpriteSwapped( Selectable.SelectionState.Normal );
					}
				break;

				case Selectable.SelectionState.Pressed:
					if ( s.pressedSprite != null ) 
					{
						s.image.sprite = s.pressedSprite;
						SpriteSwapped( Selectable.SelectionState.Pressed );
					}
				break;

				case Selectable.SelectionState.Disabled:
				break;
			}
		}

		foreach ( OffsettableObject o in objectsToOffset )
		{
			// failsafe
			if ( o.obj == null ) {
				continue;
			}

			switch (state)
			{
				case Selectable.SelectionState.Normal:
					// GetComponent runs on every transition, so each listed object must carry a
					// RectTransform.
					o.obj.GetComponent<RectTransform>().anchoredPosition = o.normalPos;
				break;

				case Selectable.SelectionState.Highlighted:
					o.obj.GetComponent<RectTransform>().anchoredPosition = o.highlightedPos;
				break;

				case Selectable.SelectionState.Pressed: 
					o.obj.GetComponent<RectTransform>().anchoredPosition = o.pressedPos;
				break;

				case Selectable.SelectionState.Disabled:
				break;
			}
		}

		base.DoStateTransition( state, instant );
	}


	protected virtual void SpriteSwapped ( Selectable.SelectionState state )
	{

	}
}
