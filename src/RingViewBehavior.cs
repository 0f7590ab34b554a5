/*
 * Places a list of GameObjects on an ellipse around this transform and scrolls them by touch, with
 * optional wrap-around, momentum and rubber-band ends. All motion reduces to one float,
 * _currentPosition, on a line where item i rests at i * _distanceBetweenItems + _springLength. The
 * touch handlers set it while a finger drags, and ScrollUpdate advances a small state machine of
 * momentum, timed eased moves and springs using Time.deltaTime. After each step ScrollUpdate
 * derives the current item, tells the listener when it changes and places every item by its
 * distance from that position. Start must run before scrolling, because it calls CreateList and
 * derives spacing and bounds from itemCount.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public abstract class RingViewBehavior : TouchArea
{
	public enum ListType
	{
		Helmets,
		Cars,
		Levels
	}

	public enum NonLinearType
	{
		None,
		Exponential,
		Split
	}

	public interface Listener
	{
		void ItemSelected(GameObject item, RingViewBehavior sender);
	}

	/// <summary>
	/// Phases of ScrollUpdate: None holds still, Sliding coasts on momentum, and CameraWaiting then
	/// CameraMoving run a timed move to one item. The two spring states carry the list past an end
	/// and back when repeating is off.
	/// </summary>
	private enum ScrollState
	{
		None,
		Sliding,
		CameraWaiting,
		CameraMoving,
		EnteringSpring,
		ReturningSpring
	}

	/// <summary>
	/// Caps the fling speed and also converts between momentum and spring displacement: a delta of
	/// 40 corresponds to a full _springLength past a bound.
	/// </summary>
	private const float MAX_SCROLL_SWIPING_DELTA = 40;

	public bool snapToClosest = true;
	public bool vertical = false; // true na vertikalu
	public bool repeating = true;
	public NonLinearType nonlinear = NonLinearType.None;
	public float distanceModifier = 1.3f; // experimental multiplier for distancing items
	public Vector2 splitPosition = new Vector2(0.5f,0.8f);
	public float itemScaleFactor = 1;
	public float minObjectScale = 0.5f;
	public float minObjectOpacity = 0.5f;
	public float ringWidth = 300;
	public float ringHeight = 80;
	[HideInInspector]
	public float fullScrollingLength;
	
	public Listener listener = null;

	protected List<GameObject> _items = new List<GameObject>();
	
	public int visibleItemCount = 10; // NOT in world units
	protected int itemCount;
	
	private int _currentItem = 0;
	
	/// <summary>
	/// Starts at -1, which no valid index equals, so the first UpdateDelegate notifies a listener
	/// that is set.
	/// </summary>
	protected int _previousItem = -1;
	
	protected float _scrollMinPosition;
	protected float _scrollMaxPosition;
	
	/// <summary>
	/// -2 means no finger is tracked; TouchBegan ignores new touches until this is back at -2.
	/// </summary>
	private int _currentTouchIndex = -2;
	protected float _springLength = 1;
	protected float _fullScrollingLength;
	protected float _distanceItemVisible;
	protected float _distanceBetweenItems = 75;
	private bool _touchMovedEnoughToStartScrolling = false;
	private float _distanceToStartScrolling = 3;
	/// <summary>
	/// Finger travel between the last two moves. After release it is reused as momentum in position
	/// units per 1/60 s, and in ReturningSpring as the overshoot on the scale of
	/// MAX_SCROLL_SWIPING_DELTA.
	/// </summary>
	private float _swipingDelta;
	private int _deltaDataCount;
	private float _currentPosition = 30;

	private ScrollState _scrollState = ScrollState.None;
	private float _swipeStartPosition;
	private float _swipeStartListPosition;
	private float _swipeLastPosition;
	private float _cameraMoveTimePosition;
	private float _cameraMoveTime;
	private float _cameraStartingPosition;
	private float _cameraMovementLength;
	private float _cameraMovementPosition;
	private int _cameraTargetItem;
	private float _cameraWaitTime;
	private float _snapSpeed = 1;
	private bool _fingerIdleCounterEnabled;
	private int _fingerIdleCounter;

	
	public int CurrentItem
	{
		get 
		{
			return _currentItem;
		}
		// Jumps straight to the item without animation. The index is clamped into [0, itemCount -
		// 1] (7 with 5 items selects 4), momentum is dropped, and the move clock is pushed past
		// its duration so a running CameraMoving ends at the next ScrollUpdate.
		set
		{
			int lastItem = itemCount-1;
			int newValue = Mathf.Min(lastItem,value);
			newValue = Mathf.Max(newValue,0);
			_cameraMoveTimePosition = _cameraMoveTime + 1;
			_swipingDelta = 0;
			_currentItem = newValue;
			_currentPosition = _springLength + newValue * _distanceBetweenItems;
			UpdateDelegate();
			UpdateItemPositions();
		}
	}
	
	public int ItemCount 
	{
		get 
		{
			return itemCount;
		}
	}
	public float SpringLength
	{
		get {
			return _springLength;
		}
		// Moves both scroll bounds with the new spring; _fullScrollingLength keeps the value Start
		// gave it.
		set {
			_springLength = value;
			_scrollMinPosition = _springLength;
			_scrollMaxPosition = _fullScrollingLength + _springLength;
		}
	}
	
	// LIST TO IMPLEMENT BY WHATEVER YOU WANT
	public abstract void CreateList();
	
	public abstract void AfterStart();
		
	public abstract GameObject ObjectAtIndex(int index, bool loadIfNotInCache);
		// IMPLEMENT by position
		
	public abstract void ObjectHidden(GameObject item);
		// Implement how to handle removal from screen

	private void Start()
	{
		// itemCount must hold the final count when CreateList returns, as every length below is
		// derived from it.
		CreateList();
		float itemAngle = 0;
		
		// Spacing is the sine of the angle one item takes on a ring of visibleItemCount items;
		// with 10 visible that is sin(0.628) ≈ 0.588.
		if (nonlinear == NonLinearType.None)
			itemAngle = 	Mathf.Sin((2*Mathf.PI)/visibleItemCount);
		else if(nonlinear == NonLinearType.Exponential)
			itemAngle = Mathf.Sin(Mathf.Pow(2*Mathf.PI/visibleItemCount, distanceModifier));
		else if(nonlinear == NonLinearType.Split)
		{
			float linear = Mathf.Sin((2*Mathf.PI)/visibleItemCount);
			Vector2 p0 = new Vector2(0,0);
			Vector2 p1 = splitPosition;
			float k = (p1.y - p0.y)/(p1.x-p0.x);
			float n = splitPosition.y - k*splitPosition.x;
			// The line runs through the origin, so n is 0 and this scales the linear value by
			// splitPosition.y / splitPosition.x; the defaults give 1.6 * 0.588 ≈ 0.94.
			itemAngle = k*linear + n;
		}

		
		// With the defaults (10 visible, width 300, no nonlinearity) items sit ≈ 88.2 apart and
		// the spring is ≈ 61.7, so 5 items give bounds ≈ 61.7 to ≈ 414.4.
		_distanceBetweenItems = itemAngle*(ringWidth/2);
		
		_springLength = _distanceBetweenItems * 0.7f;
		_fullScrollingLength =  (itemCount-1) * _distanceBetweenItems;
		
		_scrollMinPosition = _springLength;
		_scrollMaxPosition = _fullScrollingLength + _springLength;
		// Half the visible count in spacings, ≈ 441 with the defaults; items farther than this
		// from the position are hidden.
		_distanceItemVisible = visibleItemCount/2f  * _distanceBetweenItems;
		AfterStart();
	}
	
   /// <summary>
   /// Sealed, so subclasses cannot override it further. Each call first derives the current item
   /// from the position, then steps the active state, then notifies and lays out the items.
   /// </summary>
   public override sealed void ScrollUpdate()
   {
	   if (repeating)
	   {
		   // Rounds to the nearest item, taking the floor before dividing: position 150 with
		   // spacing 88.2 and spring 61.7 gives 88 / 88.2 + 0.5 ≈ 1.5, item 1.
		   float item = Mathf.Floor(_currentPosition - _springLength) / _distanceBetweenItems + 0.5f;
		   int temp;
		   if (item < 0)
		   {
			   temp = (int)Mathf.Floor(item);
			   // A position before the first item rounds to a negative index and wraps to the end:
			   // position 0 gives -62 / 88.2 + 0.5 ≈ -0.2, floor -1, plus 5 items gives item 4.
			   if (temp < 0)
				   temp+= itemCount;
		   }
		   else
			   temp = (int)item;
		   _currentItem = temp % itemCount;

	   }
	   else
	   {
		   // Without wrapping, the index is clamped to the items, as the list may spring past either
		   // end.
		   _currentItem =
			   Mathf.Min(Mathf.Max((int) (Mathf.Floor(_currentPosition - _springLength)/_distanceBetweenItems + 0.5f), 0), itemCount - 1);
	   }
		if (_scrollState == ScrollState.Sliding)
		{
			// While repeating, passing a bound shifts the position by one full ring, itemCount *
			// spacing, so the same items stay in place; without repeating, the spring takes over.
			if (_swipingDelta < 0 && _currentPosition < _scrollMinPosition)
			{
				if (repeating)
					_currentPosition +=  _fullScrollingLength + _distanceBetweenItems;
				else
					_scrollState = ScrollState.EnteringSpring;
			}
			else if (_swipingDelta > 0 && _currentPosition > _scrollMaxPosition)
			{
				if (repeating)
					_currentPosition -=  _fullScrollingLength  + _distanceBetweenItems;
				else
					_scrollState = ScrollState.EnteringSpring;
			}
			else
			{
				// Momentum moves the list delta units per 1/60 s and loses about three times its
				// value per second, so it decays at roughly the same rate whatever the frame rate.
				_currentPosition += _swipingDelta * Time.deltaTime*60;
				_swipingDelta -= _swipingDelta * Time.deltaTime*3;
				// Once the coast slows below _snapSpeed, the list eases onto the item already
				// under the position.
				if (snapToClosest && Mathf.Abs(_swipingDelta) < _snapSpeed)
					GoToItem(_currentItem);
			}
		}
		else if(_scrollState == ScrollState.CameraWaiting)
		{
			_cameraWaitTime -= Time.deltaTime;
			// When the delay set by GoToItemAfterTime runs out, the timed move starts from
			// wherever the list is at that moment.
			if (_cameraWaitTime <= 0)
				GoToItem(_cameraTargetItem,_cameraMoveTime);
		}
		else if(_scrollState == ScrollState.CameraMoving)
		{
			_cameraMoveTimePosition += Time.deltaTime;
			if (_cameraMoveTimePosition >= _cameraMoveTime)
				_scrollState = ScrollState.None;
			
			// Cosine ease from 0 to 1 over _cameraMoveTime: it starts and ends slowly and has
			// covered half of _cameraMovementLength at the halfway time.
			_currentPosition =  _cameraStartingPosition + (-Mathf.Cos(_cameraMoveTimePosition/_cameraMoveTime*Mathf.PI)+1)/2*  _cameraMovementLength;

		}
		else if(_scrollState == ScrollState.EnteringSpring)
		{
			// While the remaining momentum, scaled to spring units, still reaches past the bound,
			// the list keeps coasting outward at half the sliding rate. A fling back inward from
			// past a bound coasts until it is that far inside it.
			if ((((_currentPosition - _scrollMaxPosition) > _swipingDelta/MAX_SCROLL_SWIPING_DELTA*_springLength) && _swipingDelta < 0)
		    || (((_currentPosition - _scrollMinPosition) < _swipingDelta/MAX_SCROLL_SWIPING_DELTA*_springLength) && _swipingDelta > 0)
		    || (_currentPosition > _scrollMaxPosition && (_currentPosition - _scrollMaxPosition) < _swipingDelta/MAX_SCROLL_SWIPING_DELTA*_springLength)
		    || (_currentPosition < _scrollMinPosition && (_currentPosition - _scrollMinPosition) > _swipingDelta/MAX_SCROLL_SWIPING_DELTA*_springLength))
			{
				_swipingDelta -= _swipingDelta * Time.deltaTime * 3;
				_currentPosition += _swipingDelta * Time.deltaTime *30;
			}
			else if (_currentPosition > _scrollMaxPosition)
			{
				// Turns the overshoot into spring units: 30 past the end with spring 61.7 gives 30
				// / 61.7 * 40 ≈ 19.4, which ReturningSpring maps back to the same 30.
				_swipingDelta = (_currentPosition - _scrollMaxPosition)/_springLength*MAX_SCROLL_SWIPING_DELTA;
				_scrollState = ScrollState.ReturningSpring;
			}
			else if (_currentPosition < _scrollMinPosition)
			{
				_swipingDelta = (_currentPosition - _scrollMinPosition)/_springLength*MAX_SCROLL_SWIPING_DELTA;
				_scrollState = ScrollState.ReturningSpring;
			}
			else
				_scrollState = ScrollState.Sliding;
		}
		else if(_scrollState == ScrollState.ReturningSpring) // _springing
		{
			// The position is rebuilt from delta on each call, so as delta shrinks the list is
			// pulled toward the bound that delta's sign selects.
			if (_swipingDelta > 0)
				_currentPosition =  _scrollMaxPosition + _swipingDelta/MAX_SCROLL_SWIPING_DELTA*_springLength;
			else
				_currentPosition = _scrollMinPosition + _swipingDelta/MAX_SCROLL_SWIPING_DELTA*_springLength;
				

			// Delta shrinks by six times itself per second until it is within 0.2; then the list
			// lands exactly on the bound and stops.
			if ((_currentPosition > _scrollMaxPosition && _swipingDelta > 0.2f) ||
			    (_currentPosition < _scrollMinPosition && _swipingDelta < -0.2f))
			{
				_swipingDelta -= _swipingDelta * 6 * Time.deltaTime;
			}
			else
			{
				if (_swipingDelta > 0)
					_currentPosition = _scrollMaxPosition;
				else
					_currentPosition = _scrollMinPosition;
				_swipingDelta = 0;
				_scrollState = ScrollState.None;
			}
			
		}

		// Counts updates since the finger last moved. After six of them the finger counts as
		// resting, so a release then gives no fling.
		if (_fingerIdleCounterEnabled)
		{
			_fingerIdleCounter++;
			if (_fingerIdleCounter == 6)
			{	
				_swipingDelta = 0;
				_deltaDataCount = 0;
			}
		}
				
		UpdateDelegate();
		UpdateItemPositions();
   }
   
    /// <summary>
    /// Waits waitTime seconds in CameraWaiting, then ScrollUpdate starts a moveTime-second eased
    /// move. A new touch or a GoToItem call replaces the pending move.
    /// </summary>
    protected void GoToItemAfterTime(int itemIndex, float moveTime, float waitTime)
    {
		_cameraTargetItem = itemIndex;
		_cameraMoveTime = moveTime;
		_cameraWaitTime = waitTime;

		_scrollState = ScrollState.CameraWaiting;
    }

    protected void GoToItem(int itemIndex)
    {
        GoToItem(itemIndex, 0.2f);
    }
   
    /// <summary>
    /// Clamps the index and sets up a CameraMoving ease from the present position to the item's
    /// rest position, dropping any momentum.
    /// </summary>
    protected void GoToItem(int itemIndex, float time)
    {
		int lastItem = itemCount-1;
		itemIndex = Mathf.Min(lastItem,itemIndex);
		itemIndex = Mathf.Max(itemIndex,0);

		if (repeating)
		{

		    // A position more than half a spacing outside the bounds is first brought back by one
		    // full ring, so the ease starts from the matching spot inside the list.
		    if (_currentPosition < _scrollMinPosition - _distanceBetweenItems * 0.5f)
			    _currentPosition +=  _fullScrollingLength + _distanceBetweenItems;
		    else if (_currentPosition > _scrollMaxPosition + _distanceBetweenItems * 0.5f)
			    _currentPosition -=  _fullScrollingLength + _distanceBetweenItems;
		    _cameraMovementPosition = (itemIndex * _distanceBetweenItems + _springLength);
		    _cameraMoveTime = time;
		    _cameraMoveTimePosition = 0;
		    _cameraStartingPosition = _currentPosition;
		    _cameraMovementLength = _cameraMovementPosition - _currentPosition;
		    _swipingDelta = 0;
		    _scrollState = ScrollState.CameraMoving;
		}
		else
		{
		    _cameraMovementPosition = (itemIndex * _distanceBetweenItems + _springLength);
			_cameraMoveTime = time;
			_cameraMoveTimePosition = 0;
			_cameraStartingPosition = _currentPosition;
			_cameraMovementLength = _cameraMovementPosition - _currentPosition;
			_swipingDelta = 0;
			_scrollState = ScrollState.CameraMoving;
			
		}
    }

    /// <summary>
    /// Calls the listener only when the current item has changed since the last notice, loading
    /// that object if needed.
    /// </summary>
    private void UpdateDelegate()
    {
		if (listener != null)
			if (_currentItem != _previousItem)
			{
				listener.ItemSelected(ObjectAtIndex(_currentItem,true),this);
				_previousItem = _currentItem;
			}

    }

    protected void UpdateItemPositions()
    {
		if (!repeating)
		{
			// Keeps the position between 0 and the upper bound plus one spring, the farthest a
			// spring can carry it.
			_currentPosition = Mathf.Max(Mathf.Min(_currentPosition, _fullScrollingLength + 2 * _springLength),0); // real infinite bounds inclusion;
		}

		// When every item fits in the visible span, each one is laid out whatever its distance.
		bool show = (itemCount <= visibleItemCount);
		for(int i = 0; i < itemCount;i++)
		{
			float itemPosition = i * _distanceBetweenItems + _springLength;
			float relativePosition = itemPosition - _currentPosition;
			if (repeating)
			{
				// On a ring, distances beyond half the circumference are folded to the other side,
				// so the last items appear just before the first. With fewer items than visible
				// slots, the fold uses the visible span instead.
				if (relativePosition > (_fullScrollingLength + _distanceBetweenItems)/2)
				{
					// We want to show it next time because its on the other side of visible spectrum
					// or it is also drawn on other side
					if (visibleItemCount > itemCount)
						relativePosition -= visibleItemCount * _distanceBetweenItems;
					else
						relativePosition -= _fullScrollingLength + _distanceBetweenItems;
				}
				else if (relativePosition < -(_fullScrollingLength + _distanceBetweenItems)/2)
				{
					// As above
					if (visibleItemCount > itemCount)
						relativePosition += visibleItemCount * _distanceBetweenItems;
					else
						relativePosition += _fullScrollingLength + _distanceBetweenItems;
				}
			}
			float relativePositionAbs = Mathf.Abs(relativePosition);

			if (show || relativePositionAbs <= _distanceItemVisible)
			{
				float itemScale;
				GameObject item;
				item = ObjectAtIndex(i,true);
			    // Items that are new or were hidden are parented under this transform and
			    // activated before placement.
			    if (item.transform.parent == null || !item.activeSelf)
			    {
			        item.transform.SetParent(transform);
			        item.SetActive(true);
			    }

				float relativeY = 0;
				float relativePositionFactor = Mathf.PI;
				// Scales the distance so -1..1 covers the visible span, with 0 at the current
				// position.
				float relativePositionValue = relativePosition / _distanceItemVisible;
				
				// The angle repeats every 2 on this scale, so the result places an item like
				// sign(v) * (1 - (1 - |v|)^distanceModifier). For example, v = 0.5 with 1.3 yields
				// -1.406, placed like 0.594. Mathf.Sign(0) is 1, so v = 0 yields -2, placed like
				// 0.
				if (nonlinear == NonLinearType.Exponential)
					relativePositionValue = (Mathf.Pow(Mathf.Abs(relativePositionValue - Mathf.Sign(relativePositionValue)), distanceModifier) + 1 ) * -Mathf.Sign(relativePositionValue);
				else if(nonlinear == NonLinearType.Split)
				{
					Vector2 p0,p1;
					float absValue = Mathf.Abs(relativePositionValue);
					// Piecewise linear map through (0,0), splitPosition and (1,1); both segments
					// pass through splitPosition, so one formula for n fits both. With (0.5, 0.8),
					// v = 0.25 maps to 0.4 and v = 0.75 maps to 0.9.
					if (absValue < splitPosition.x)
					{
						p0 = new Vector2(0,0);
						p1 = splitPosition;
					}
					else
					{
						p0 = splitPosition;
						p1 = new Vector2(1,1);
					}
					float k = (p1.y - p0.y)/(p1.x-p0.x);
					float n = splitPosition.y - k*splitPosition.x;
					relativePositionValue = Mathf.Sign(relativePositionValue)*(k*absValue + n);
				}
				// v = 0 maps to π/2, the front of the ellipse; ±0.5 maps to the sides and ±1 to
				// the back.
				float relativePositionMapped = relativePositionValue * relativePositionFactor + Mathf.PI/2;
				
				if (vertical)
				{
					float relativeX = -Mathf.Sin(relativePositionMapped);
					relativeY = -Mathf.Cos(relativePositionMapped);
					item.transform.localPosition = new Vector3(relativeX * ringHeight / 2,relativeY * ringWidth/2,1 );
				}
				else
				{
					// At angle π/2, x is 0 and y is -1, so the current item sits lowest and
					// centred, and positive distances go to the right.
					float relativeX = -Mathf.Cos(relativePositionMapped);
					relativeY = -Mathf.Sin(relativePositionMapped);
					item.transform.localPosition = new Vector3(relativeX * ringWidth/2,relativeY * ringHeight / 2,1 );
				}
					

				// Scale falls with height: y = -1 gives 1 and y = +1 gives 1 - minObjectScale (0.5
				// by default). itemScaleFactor then multiplies it, capped at itemScaleFactor.
				itemScale = (1 - minObjectScale*((relativeY+1)/2));

				itemScale = Mathf.Min(itemScale*itemScaleFactor,itemScaleFactor);
				item.transform.localScale = new Vector3(itemScale,itemScale,item.transform.localScale.z);
				Canvas canvasItem = item.GetComponent<Canvas>();
				if (canvasItem != null)
				{
				    // Larger items draw on top: scale 1 gives sorting order 600 and scale 0.5
				    // gives 350.
				    canvasItem.sortingOrder = 100 + (int) (itemScale * 500);
				}

			}
			else
			{
				// Asks without loading, so an item never created is not created just to be hidden;
				// only an active child of this transform is deactivated and passed to
				// ObjectHidden.
				GameObject item = ObjectAtIndex(i,false);
				
				if (item != null && item.transform.parent == transform && item.activeSelf)
				{
				    item.SetActive(false);
					ObjectHidden(item);

				}
			}
		}
	}
	
	/// <summary>
	/// Only one finger drives the list; a touch arriving while another is tracked is logged and
	/// ignored.
	/// </summary>
	public override void TouchBegan(int id, Vector2 position)
	{
		if (_currentTouchIndex > -2)
		{
			Debug.Log("Current touch found, discard touch");
			return;
		}
		_currentTouchIndex = id;
		_touchMovedEnoughToStartScrolling = false;
		

		if (vertical)
			_swipeStartPosition = position.y;
		else
			_swipeStartPosition = position.x;
		_swipeLastPosition = _swipeStartPosition;
		_swipeStartListPosition = _currentPosition;
		_fingerIdleCounter = 0;
		_deltaDataCount = 0;
		// A new touch stops any momentum, spring or timed move, and the drag is measured from the
		// list position captured here.
		_scrollState = ScrollState.None;
		_fingerIdleCounterEnabled = true;
	}

	public override void TouchMoved(int id, Vector2 position)
	{
		if (_currentTouchIndex != id)
			return;

		float positionChange;
		if (vertical)
		{
			// Delta is previous minus current, so dragging toward lower coordinates gives a
			// positive delta and advances the list.
			_swipingDelta = _swipeLastPosition - position.y;
			_swipeLastPosition = position.y;
			positionChange = position.y - _swipeStartPosition;
		}
		else //Horizontal
		{
			_swipingDelta = _swipeLastPosition - position.x;
			_swipeLastPosition = position.x;
			positionChange = position.x - _swipeStartPosition;
		}

		if (!_touchMovedEnoughToStartScrolling)
		{
			// Movement of up to 3 units from the touch start is ignored. Once exceeded, the start
			// is reset here so the list does not jump by the dead zone.
			if (Mathf.Abs(positionChange) > _distanceToStartScrolling)
			{
				_touchMovedEnoughToStartScrolling = true;
				_swipeStartPosition = vertical ? position.y : position.x;
				positionChange = 0;
			}
			else
			{
				return;
			}
		}

		_deltaDataCount++;

		_fingerIdleCounter = 0;


		// Each move sets the position absolutely from the drag start, so the list follows the
		// finger one to one.
		_currentPosition =  _swipeStartListPosition - positionChange;

		if (_currentPosition < _scrollMinPosition)
		{
			if (repeating)
				_currentPosition +=  _fullScrollingLength + _distanceBetweenItems;
			else
			{
				// Past an end the list resists: an overshoot d gives sin(min(d / 200, 1) * π/2) *
				// spring. For example, d = 100 with spring 61.7 gives ≈ 43.6, and the result never
				// exceeds one spring.
				float factor = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMinPosition) / 200f), 1);
				float bounceoffAmount = Mathf.Sin(factor*Mathf.PI/2)*_springLength;
				_currentPosition = _scrollMinPosition - bounceoffAmount;
			}
		}
		else if (_currentPosition > _scrollMaxPosition)
		{
			if (repeating)
				_currentPosition -=  _fullScrollingLength + _distanceBetweenItems;
			else
			{
				float factor = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMaxPosition) / 200f), 1);
				float bounceoffAmount = Mathf.Sin(factor*Mathf.PI/2)*_springLength;
				_currentPosition = _scrollMaxPosition + bounceoffAmount;

			}

		}
	}

	/// <summary>
	/// A release chooses between a fling, a snap to the current item and, when not repeating and
	/// outside the bounds, a spring back.
	/// </summary>
	public override void TouchEnded(int id, Vector2 position)
	{
		if (_currentTouchIndex != id)
			return;

		_currentTouchIndex = -2;
		
		_fingerIdleCounterEnabled = false;
		// With fewer than two move samples since the touch began or the finger last rested, the
		// release carries no momentum.
		if (_deltaDataCount < 2)
		{	
			_swipingDelta = 0;
		}
		if (Mathf.Abs(_swipingDelta) > 0.1f)
		{
			_scrollState = ScrollState.Sliding;
			_swipingDelta = Mathf.Min(_swipingDelta,MAX_SCROLL_SWIPING_DELTA);
			_swipingDelta = Mathf.Max(_swipingDelta,-MAX_SCROLL_SWIPING_DELTA);
		}
		else
		{
			if (snapToClosest)
				GoToItem(_currentItem);
		}
		// Out of bounds, the spring replaces any fling or snap chosen above.
		if (!repeating)
		{
			if (_currentPosition > _scrollMaxPosition)
				_scrollState = ScrollState.EnteringSpring;
			else if (_currentPosition <_scrollMinPosition)
				_scrollState = ScrollState.EnteringSpring;
		}
	}

	/// <summary>
	/// Frees the touch slot but leaves the list where it is; no snap or spring starts.
	/// </summary>
	public override void TouchCanceled(int id)
	{
		if (id == _currentTouchIndex)
		{
			_currentTouchIndex = -2;
			Debug.Log("Touch " + id + " canceled");
		}
	}

	public void CancelAllTouches ()
	{
		_currentTouchIndex = -2;
	}
    
}
