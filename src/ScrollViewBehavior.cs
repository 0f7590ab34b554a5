/*
 * Drives a one-axis scrolling list from touch and controller input. All movement is a single
 * float, _currentPosition, and item i is centered when it equals _springLength + i *
 * distanceBetweenItems. The touch callbacks and ScrollUpdate both move that value; ScrollUpdate
 * then runs a small state machine (free sliding with decaying momentum, a 0.2 s eased move to one
 * item, and a spring overshoot and return at the ends of a non-repeating list). After that it
 * derives the current item and places, scales, shows or hides each item. Subclasses supply items
 * through CreateList and ObjectAtIndex, and a Listener hears each change of the current item; in
 * repeating mode the list wraps by itemCount * distanceBetweenItems instead of stopping at the
 * ends.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ScrollViewBehavior : TouchArea
{
    public enum ListType
    {
        Helmets,
        Cars,
        Levels
    }

    /// <summary>
    /// Set by subclasses in CreateList; ItemCountChanged must run after any change so that the
    /// scroll range follows.
    /// </summary>
    protected int itemCount = 0;

    public bool vertical = false;
    public bool snapToClosest = true;
    public bool repeating = true;
    public float itemScaleFactor = 1f;
    public float minObjectScale = 0.5f;
    public float minObjectOpacity = 1.0f;
    [HideInInspector]
    public float fullScrollingLength = 0;
    /// <summary>
    /// Items whose offset from the current position exceeds this distance are deactivated instead
    /// of placed.
    /// </summary>
    public float distanceItemVisible = 100f;
    /// <summary>
    /// Offsets up to scalingMinDistance are drawn at full scale; scale then shrinks linearly to
    /// minObjectScale at this distance and stays there beyond it.
    /// </summary>
    public float scalingMaxDistance = 100f;
    public float scalingMinDistance = 50f;
    public float distanceBetweenItems = 70f;
    public float inputControlSpeed = 600;
    public Listener listener;
    public bool inputControlEnabled = false;

    /// <summary>
    /// Padding before the first item center and after the last one. It is also the farthest a
    /// non-repeating list can be pulled past either end.
    /// </summary>
    private float _springLength = 30f;

    private bool _inputUsed = false;
    private bool _touchEndedThisFrame = false;

    /// <summary>
    /// Starts at -1, which is never a real index, so the first UpdateDelegate call always reports.
    /// </summary>
    private int _previousItem = -1;
    private int _currentItem = 0;

    private float _currentPosition = 30f;

    private float _scrollMinPosition = 0f;
    private float _scrollMaxPosition = 0f;
    private float _fullScrollingLength = 0f;
    private bool _touchMovedEnoughToStartScrolling = false;
    /// <summary>
    /// How far a touch must travel, in input coordinates, before a drag starts moving the list.
    /// </summary>
    private float _distanceToStartScrolling = 3;
    private float _snapSpeed = 1f;
    /// <summary>
    /// Signed momentum. It holds the per-event finger travel while dragging, the fling speed after
    /// release (clamped to ±60), and the overshoot measure in the two spring states.
    /// </summary>
    private float _swipingDelta = 0;
    /// <summary>
    /// Counts drag events since the touch began or since the finger went still; fewer than 2 at
    /// release means no fling.
    /// </summary>
    private int _deltaDataCount = 0;
    private ScrollState _scrollState = ScrollState.None;
    private float _swipeStartPosition = 0;
    private float _swipeStartListPosition = 0;
    private float _swipeLastPosition = 0;
    private float _cameraMoveTimePosition = 0f;
    private float _cameraMoveTime = 0f;
    private float _cameraStartingPosition = 0f;
    private float _cameraMovementLength = 0f;
    private float _cameraMovementPosition = 0f;
    private float _previousInput = 0f;
    private bool _fingerIdleCounterEnabled = false;
    /// <summary>
    /// Counts ScrollUpdate calls since the last drag event while a touch is held.
    /// </summary>
    private int _fingerIdleCounter = 0;

    /// <summary>
    /// -2 means no touch is tracked; checks elsewhere test for &lt; -1 and &gt; -2.
    /// </summary>
    private int _currentTouchIndex = -2;

    private const float MAX_SCROLL_SWIPING_DELTA = 60;
    private const float INPUT_CONTROL_MULTIPLIER = 10;

    protected ScrollViewBehavior()
    {

    }
    
    public int CurrentItem
    {
        get
        {
            return _currentItem; 
        }
        set
        {
            // The value is clamped to [0, itemCount - 1], and the position then jumps straight
            // there with no easing. With a spring of 30 and spacing of 70, item 2 gives 170; with
            // itemCount 0 the clamp yields 0.
            int maxValue = itemCount - 1;
            int tmpItem = Mathf.Min(maxValue, value);
            tmpItem = Mathf.Max(tmpItem, 0);
            _currentItem = tmpItem;
            _currentPosition = _springLength + tmpItem * distanceBetweenItems;
            UpdateDelegate();
            UpdateItemPositions();
        }
    }
    
    public int ItemCount
    {
        get { return itemCount; }
    }

    public float SpringLength
    {
        get { return _springLength; }
        set 
        {
            _springLength = value;
            // Recomputes the range: the first item center sits at _springLength and the last at
            // _fullScrollingLength + _springLength.
            _scrollMinPosition = _springLength;
            _scrollMaxPosition = _fullScrollingLength + _springLength; 
        }
    }

    private enum ScrollState
    {
        None,
        Sliding,
        CameraMoving,
        EnteringSpring,
        ReturningSpring
    }
    
    void Start()
    {
        // ItemCountChanged runs after CreateList so the bounds match however many items the
        // subclass set.
        CreateList();
        ItemCountChanged();
    }

    protected void ItemCountChanged()
    {
        // The distance between the first and last item centers. For example, 5 items 70 apart give
        // 280, and wrapping shifts the position by 280 + 70 = 350.
        _fullScrollingLength = (itemCount - 1) * distanceBetweenItems;
        _scrollMinPosition = _springLength;
        _scrollMaxPosition = _fullScrollingLength + _springLength;
    }

    public override void ScrollUpdate()
    {
        float tempInput = 0;
        
        // Controller input is read only while no touch is tracked and not on the call right after
        // a touch ended, so the state TouchEnded chose holds for that update.
        if (inputControlEnabled && _currentTouchIndex < -1 && !_touchEndedThisFrame)
        {
            tempInput = Input.GetAxis("HorizontalP1");
            if (tempInput == 0)
            {
                tempInput = Input.GetAxis("HorizontalP2");
            }
            bool setSliding = false;

            // The axis is negated, so a negative raw axis value moves toward higher indices.
            tempInput = -tempInput;

            // When the stick goes from rest to full deflection, the list steps one item and wraps
            // from last to first or first to last. While the stick stays held, _previousInput is
            // no longer 0, so later calls fall through to the continuous scroll below.
            if (_previousInput == 0 && tempInput == 1)
            {
                int newItem = (_currentItem >= itemCount - 1) ? 0 : _currentItem + 1;
                GoToItem(newItem);
                setSliding = true;
            }
            else if (_previousInput == 0 && tempInput == -1)
            {
                int newItem = (_currentItem <= 0) ? (itemCount - 1) : _currentItem - 1;
                GoToItem(newItem);
                setSliding = true;
            }

            // Shoulder buttons are checked only outside an eased move, so holding one steps again
            // each time the 0.2 s move finishes.
            if (tempInput == 0 && _scrollState != ScrollState.CameraMoving)
            {
                if (Input.GetButton("R1R2P1") || Input.GetButton("R1R2P2"))
                {
                    int newItem = (_currentItem <= 0) ? (itemCount - 1) : _currentItem - 1;
                    GoToItem(newItem);
                    setSliding = true;
                }
                else if (Input.GetButton("L1L2P1") || Input.GetButton("L1L2P2"))
                {
                    int newItem = (_currentItem >= itemCount - 1) ? 0 : _currentItem + 1;
                    GoToItem(newItem);
                    setSliding = true;
                }
            }

            // Partial deflection, or full deflection held after the first step, scrolls
            // continuously. _swipingDelta is primed as momentum for when the stick is released.
            if (!setSliding && tempInput != 0)
            {
                _currentPosition += (tempInput * inputControlSpeed * Time.deltaTime);

                _swipingDelta = (tempInput * (inputControlSpeed / INPUT_CONTROL_MULTIPLIER) * Time.deltaTime);

                _inputUsed = true;
                _scrollState = ScrollState.None;

                if (_currentPosition < _scrollMinPosition)
                {
                    if (repeating)
                    {
                        _currentPosition += (_fullScrollingLength + distanceBetweenItems);
                    }
                    else
                    {
                        // The pull past an end is eased. Being 100 past gives sin(0.5 * π/2) ≈
                        // 0.71 of _springLength, and 200 or more gives the full spring length.
                        float value = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMinPosition) / 200), 1);
                        float axisMovement1 = Mathf.Sin( value * (Mathf.PI/2)) * _springLength;
                        _currentPosition = _scrollMinPosition - axisMovement1;
                    }
                }
                else if (_currentPosition > _scrollMaxPosition)
                {
                    if (repeating)
                    {
                        _currentPosition -= (_fullScrollingLength + distanceBetweenItems);
                    }
                    else
                    {
                        float value = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMaxPosition) / 200), 1);
                        float axisMovement1 = Mathf.Sin( value * (Mathf.PI/2)) * _springLength;
                        _currentPosition = _scrollMaxPosition + axisMovement1;
                    }
                }
            }
            else if (_inputUsed)
            {
                // The stick was released after continuous scrolling, so the primed momentum is
                // handed to the slide.
                _inputUsed = false;
                _scrollState = ScrollState.Sliding;
            }
            _previousInput = tempInput;
        }

        //update current item
        if (repeating)
        {
            // Rounds the offset to the nearest slot. With spacing 70, an offset of -20 gives 0.21
            // and so item 0; an offset of -60 gives -0.36, which floors to -1 and becomes
            // itemCount - 1.
            float slot = (Mathf.Floor(_currentPosition - _springLength) / distanceBetweenItems) + 0.5f;
            int tempItem;
            if (slot < 0)
            {
                tempItem = (int)Mathf.Floor(slot);
                if (tempItem < 0)
                {
                    tempItem += itemCount;
                }
            }
            else
            {
                tempItem = (int)slot;
            }
            // The remainder maps slots at or past itemCount back to the start; itemCount must be
            // positive, since an integer remainder by zero throws.
            _currentItem = tempItem % itemCount;    
        } 
        else 
        {
            // Rounds to the nearest item and clamps only below 0.
            _currentItem = Mathf.Max((int)(Mathf.Floor(_currentPosition - _springLength) / distanceBetweenItems + 0.5f), 0);
        }

        //calculate next scroll position
        if (_scrollState == ScrollState.Sliding)
        {
            // Momentum that carries the list past an end either wraps the position or, in a
            // non-repeating list, starts the spring. The sign test keeps momentum that is already
            // heading back inward out of this branch.
            if (_swipingDelta < 0 && _currentPosition < _scrollMinPosition)
            {
                if (repeating)
                {
                    _currentPosition += (_fullScrollingLength + distanceBetweenItems);
                }
                else
                {
                    _scrollState = ScrollState.EnteringSpring;
                } 
            }
            else if (_swipingDelta > 0 && _currentPosition > _scrollMaxPosition)
            {
                if (repeating)
                {  
                    _currentPosition -= (_fullScrollingLength + distanceBetweenItems);
                }
                else
                {
                    _scrollState = ScrollState.EnteringSpring;
                }
            }
            else
            {
                // Momentum decays by a factor of (1 - 3 * deltaTime) per call, roughly e^(-3t). A
                // fling of 60 falls below 1 after about 1.4 s and travels about 60 * 60 / 3 = 1200
                // units in all.
                _currentPosition += _swipingDelta * Time.deltaTime * MAX_SCROLL_SWIPING_DELTA;
                _swipingDelta -= _swipingDelta * Time.deltaTime * 3;

                // Once momentum drops under _snapSpeed, the slide hands over to an eased move to
                // the nearest item.
                if (snapToClosest && Mathf.Abs(_swipingDelta) < _snapSpeed)
                {
                    GoToItem(_currentItem);
                }
            }
        }
        else if (_scrollState == ScrollState.CameraMoving)
        {
            _cameraMoveTimePosition += Time.deltaTime;

            if (_cameraMoveTimePosition >= _cameraMoveTime)
            {
                _scrollState = ScrollState.None;

                _currentPosition = _cameraMovementPosition;
            }
            else 
            {
                // Cosine ease-in-out: the fraction (1 - cos(π t / T)) / 2 is 0 at the start, 0.5
                // halfway and 1 at T.
                _currentPosition = _cameraStartingPosition + ((-Mathf.Cos(_cameraMoveTimePosition/_cameraMoveTime * Mathf.PI) + 1)/2) * _cameraMovementLength;
            }
        }
        else if (_scrollState == ScrollState.EnteringSpring)
        {
            // Keeps coasting into the spring until the momentum-scaled distance past the edge is
            // reached, then turns into a return whose starting momentum matches the overshoot. A
            // fling back inward from past an edge coasts until it is that far inside it.
            if ((_currentPosition - _scrollMaxPosition > _swipingDelta/MAX_SCROLL_SWIPING_DELTA * _springLength && _swipingDelta < 0)
                || (_currentPosition - _scrollMinPosition < _swipingDelta/MAX_SCROLL_SWIPING_DELTA * _springLength && _swipingDelta > 0)
                || (_currentPosition > _scrollMaxPosition && _currentPosition - _scrollMaxPosition < _swipingDelta/MAX_SCROLL_SWIPING_DELTA * _springLength)
                || (_currentPosition < _scrollMinPosition && _currentPosition - _scrollMinPosition > _swipingDelta/MAX_SCROLL_SWIPING_DELTA * _springLength))
            {
                _swipingDelta -= _swipingDelta * Time.deltaTime * 3;
                _currentPosition += _swipingDelta * Time.deltaTime * 30;
            }
            else if (_currentPosition > _scrollMaxPosition)
            {
                // Turns the overshoot back into momentum; being 15 past the end with a spring of
                // 30 gives 30.
                _swipingDelta = (_currentPosition - _scrollMaxPosition)/_springLength * MAX_SCROLL_SWIPING_DELTA;
                _scrollState = ScrollState.ReturningSpring;
            }
            else if (_currentPosition < _scrollMinPosition)
            {
                _swipingDelta = (_currentPosition - _scrollMinPosition)/_springLength * MAX_SCROLL_SWIPING_DELTA;
                _scrollState = ScrollState.ReturningSpring;
            }
            else
            {
                // Momentum carried the list back inside the range, so free sliding resumes.
                _scrollState = ScrollState.Sliding;
            }
        }
        else if (_scrollState == ScrollState.ReturningSpring)
        {
            if (_swipingDelta > 0)
            {
                // The position is derived from the momentum, the inverse of the conversion made on
                // entering, so decaying the momentum pulls the list back toward the edge.
                _currentPosition = _scrollMaxPosition + _swipingDelta/MAX_SCROLL_SWIPING_DELTA * _springLength; 
            }
            else
            {
                _currentPosition = _scrollMinPosition + _swipingDelta/MAX_SCROLL_SWIPING_DELTA * _springLength; 
            }

            // Momentum decays by a factor of (1 - 6 * deltaTime) per call until it is within 0.2
            // of zero. The position then lands exactly on the edge and the state returns to None.
            if ((_currentPosition > _scrollMaxPosition && _swipingDelta > 0.2f)
                || (_currentPosition < _scrollMinPosition && _swipingDelta < -0.2f))
            {
                _swipingDelta -= _swipingDelta * 6 * Time.deltaTime;
            }
            else
            { 
                if (_swipingDelta > 0)
                {
                    _currentPosition = _scrollMaxPosition;
                }
                else
                {
                    _currentPosition = _scrollMinPosition;
                }
                _swipingDelta = 0;

                _scrollState = ScrollState.None;
            }
        }
        else if (_scrollState == ScrollState.None)
        {
            // The list is at rest but more than 0.1 off an item center, with no touch and no stick
            // input, so it eases to the current item whatever snapToClosest says.
            if (Mathf.Abs(_currentPosition - (_springLength + _currentItem * distanceBetweenItems)) > 0.1f && _currentTouchIndex < -1 && tempInput == 0)
            {
                GoToItem(_currentItem);
            }
        }

        // Six calls without a drag event count as a still finger: momentum and the move count are
        // zeroed so that a later release does not fling.
        if (_fingerIdleCounterEnabled)
        {
            _fingerIdleCounter++;
            if (_fingerIdleCounter == 6)
            {
                _swipingDelta = 0;
                _deltaDataCount = 0;
            }
        }

        // The listener is told first, and then every item is placed for the final position of this
        // update.
        UpdateDelegate();
        UpdateItemPositions();
        _touchEndedThisFrame = false;
    }

    public void GoToItem(int itemIndex)
    {
        // The index is clamped to [0, itemCount - 1].
        int maxValue = itemCount - 1;
        itemIndex = Mathf.Min(maxValue, itemIndex);
        itemIndex = Mathf.Max(itemIndex, 0);

        if (repeating)
        {
            // A position more than half a spacing outside the range is wrapped back in first, so
            // the ease starts from the equivalent spot inside it.
            if (_currentPosition < _scrollMinPosition - distanceBetweenItems * 0.5f)
            {
                _currentPosition += (_fullScrollingLength + distanceBetweenItems);
            }
            else if (_currentPosition > _scrollMaxPosition + distanceBetweenItems * 0.5f)
            {
                _currentPosition -= (_fullScrollingLength + distanceBetweenItems);
            }

            _cameraMovementPosition = (itemIndex) * distanceBetweenItems + _springLength;

            _cameraMoveTime = 0.2f;
            _cameraMoveTimePosition = 0f;
            _cameraStartingPosition = _currentPosition;

            // The move is a straight difference. With 5 items 70 apart, going from item 4 (310) to
            // item 0 (30) travels -280 across the list rather than one spacing.
            _cameraMovementLength = _cameraMovementPosition - _currentPosition;

            _swipingDelta = 0;

            _scrollState = ScrollState.CameraMoving;
        }
        else
        {
            _cameraMovementPosition = (itemIndex) * distanceBetweenItems + _springLength;
            _cameraMoveTime = 0.2f;
            _cameraMoveTimePosition = 0f;
            _cameraStartingPosition = _currentPosition;

            _cameraMovementLength = _cameraMovementPosition - _currentPosition;

            _swipingDelta = 0;

            // Leaving momentum at zero means the Sliding logic cannot fight the ease, and
            // CameraMoving owns the position until the 0.2 s are up.
            _scrollState = ScrollState.CameraMoving;
        }
    }

    private void UpdateDelegate()
    {
        // Reports only when the current item differs from the last one reported; ObjectAtIndex
        // with true builds the item if it does not exist yet.
        if (listener != null && _currentItem != _previousItem)
        {
            listener.ItemSelected(ObjectAtIndex(_currentItem, true), this);
            _previousItem = _currentItem;
        }
    }

    public interface Listener
    {
        void ItemSelected(GameObject item, ScrollViewBehavior sender);
    }

    protected void UpdateItemPositions()
    {
        if (!repeating)
        {
            // Non-repeating lists are clamped to at most one spring length beyond either end, from
            // 0 up to _fullScrollingLength + 2 * _springLength.
            _currentPosition = Mathf.Max(Mathf.Min(_currentPosition, _fullScrollingLength + 2 * _springLength), 0);
        }

        for(int i = 0; i < itemCount; ++i)
        {
            float itemPos = i * distanceBetweenItems + _springLength;

            float tempPos = itemPos - _currentPosition;
            if (repeating)
            {
                // Wraps each offset to the nearer copy of its item. With 5 items 70 apart and the
                // view on item 0, item 4's offset of 280 exceeds 140 and becomes -70, so item 4
                // shows just before item 0.
                if (tempPos > _fullScrollingLength * 0.5f)
                {
                    tempPos -= (_fullScrollingLength + distanceBetweenItems);
                }
                else if (tempPos < -_fullScrollingLength * 0.5f)
                {
                    tempPos += (_fullScrollingLength + distanceBetweenItems);
                }
            }
            
            float absPos = Mathf.Abs(tempPos);

            if (absPos <= distanceItemVisible)
            {
                float scale;
                GameObject obj = ObjectAtIndex(i, true);


                // Items can be unparented when just built, or deactivated after being hidden or
                // refreshed, so both are restored before placing.
                if (obj.transform.parent == null || obj.activeSelf == false)
                {
                    obj.transform.SetParent(this.transform);
                    obj.SetActive(true);
                }

                if (absPos < scalingMaxDistance)
                {
                    if (absPos <= scalingMinDistance)
                    {
                        scale = 1;
                    }
                    else
                    {
                        float range = absPos - scalingMinDistance;
                        float rangeMax = scalingMaxDistance - scalingMinDistance;
                        if (rangeMax <= 0)
                        {
                            scale = 1;
                        }
                        else
                        {
                            // Linear between the two distances. With min 50, max 100 and
                            // minObjectScale 0.5, an offset of 75 gives 0.5 + 0.5 * 0.5 = 0.75.
                            scale = Mathf.Min(minObjectScale + (1f - (range / rangeMax)) * (1f - minObjectScale), 1f);
                        }
                    }
                }
                else
                {
                    scale = minObjectScale;
                }

                // itemScaleFactor both scales the result and caps it.
                scale = Mathf.Min(scale * itemScaleFactor, itemScaleFactor);
                
                // Only x and y are scaled; the item's own z scale is kept.
                obj.transform.localScale = new Vector3(scale, scale, obj.transform.localScale.z);
                if (vertical)
                {
                    obj.transform.localPosition = new Vector3(0f, tempPos, 1f);
                }
                else
                {
                    obj.transform.localPosition = new Vector3(tempPos, 0f, 1f);
                }
            }
            else
            {
                // Fetched without loading so that items never built stay unbuilt. Only active
                // children of this list are hidden, and ObjectHidden lets the subclass react.
                GameObject obj = ObjectAtIndex(i, false);
                if (obj != null && obj.transform.parent == transform && (obj.activeSelf == true))
                {
                    obj.SetActive(false);
                    ObjectHidden(obj);
                }
            }
        }
    }

    public override void TouchBegan(int id, Vector2 position)
    {   
        Debug.Log("Touch " + id + " began at " + position.x + ", " + position.y);
        // Only one touch is tracked at a time; another touch that begins while one is held is
        // ignored.
        if (_currentTouchIndex > -2)
        {
            Debug.Log("Current touch found, discard touch");
            return;
        }
        _currentTouchIndex = id;

        _touchMovedEnoughToStartScrolling = false;

        if (vertical)
        {
            _swipeStartPosition = position.y;
        }
        else
        {
            _swipeStartPosition = position.x;
        }
        
        _swipeLastPosition = _swipeStartPosition;

        // Drag positions are computed from this starting list position rather than accumulated, so
        // each move sets an absolute offset.
        _swipeStartListPosition = _currentPosition;
        
        _fingerIdleCounter = 0;
        _deltaDataCount = 0;
        // Stops any slide, ease or spring so the list follows the finger.
        _scrollState = ScrollState.None;

        _fingerIdleCounterEnabled = true;
    }

    public override void TouchMoved(int id, Vector2 position)
    {
        if (id != _currentTouchIndex)
        {
            return;
        }
        float delta;
        
        if (vertical)
        {
            // Movement since the previous event, signed so that dragging toward lower coordinates
            // increases the position.
            _swipingDelta = _swipeLastPosition - position.y;
            _swipeLastPosition = position.y;

            delta = position.y - _swipeStartPosition;
        }
        else 
        {
            _swipingDelta = _swipeLastPosition - position.x;
            _swipeLastPosition = position.x;

            delta = position.x - _swipeStartPosition;
        }
        
        if (!_touchMovedEnoughToStartScrolling)
        {
            // Until the finger has moved more than the threshold, nothing scrolls. Once it has,
            // the start is reset to this point so the list does not jump by the dead-zone
            // distance.
            if (Mathf.Abs(delta) > _distanceToStartScrolling)
            {
                _touchMovedEnoughToStartScrolling = true;

                if (vertical)
                {
                    _swipeStartPosition = position.y;
                }
                else
                {
                    _swipeStartPosition = position.x;
                }
                delta = 0;
            }
            else
            {
                return;
            }
        }
        
        _deltaDataCount++;
        _fingerIdleCounter = 0;
        
        
        _currentPosition = _swipeStartListPosition - delta;

        // Same wrap or eased resistance as the controller path. In repeating mode the starting
        // list position is not wrapped, so each later move wraps again.
        if (_currentPosition < _scrollMinPosition)
        {
            if (repeating)
            {
                _currentPosition += _fullScrollingLength + distanceBetweenItems;
            }
            else
            {
                float value = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMinPosition) / 200), 1);
                float axisMovement1 = Mathf.Sin( value * (Mathf.PI/2)) * _springLength;
                _currentPosition = _scrollMinPosition - axisMovement1;
            }
        }
        else if (_currentPosition > _scrollMaxPosition)
        {
            if (repeating)
            {
                _currentPosition -= _fullScrollingLength + distanceBetweenItems;
            }
            else
            {
                float value = Mathf.Min(Mathf.Abs((_currentPosition - _scrollMaxPosition)/200), 1);
                float axisMovement1 = Mathf.Sin( value * (Mathf.PI/2)) * _springLength;
                _currentPosition = _scrollMaxPosition + axisMovement1;
            }
        }

        
    }    

    public override void TouchEnded(int id, Vector2 position)
    {
        if (id != _currentTouchIndex)
        {
            return;
        }
        _currentTouchIndex = -2;
        _fingerIdleCounterEnabled = false;

        // A release after fewer than two drag events, or after the idle counter zeroed them,
        // carries no fling.
        if (_deltaDataCount < 2)
        {
            _swipingDelta = 0;
        }

        if (Mathf.Abs(_swipingDelta) > 0.1f)
        {
            _scrollState = ScrollState.Sliding;
            // Fling momentum is clamped to ±MAX_SCROLL_SWIPING_DELTA.
            _swipingDelta = Mathf.Min(_swipingDelta, MAX_SCROLL_SWIPING_DELTA); 
            _swipingDelta = Mathf.Max(_swipingDelta, -MAX_SCROLL_SWIPING_DELTA); 
        }
        else if (snapToClosest)
        {
            GoToItem(_currentItem);
        }

        // A non-repeating list released past an end always enters the spring, which overrides the
        // fling or snap chosen above.
        if (!repeating)
        {
            if (_currentPosition > _scrollMaxPosition)
            {
                _scrollState = ScrollState.EnteringSpring;
            }
            else if (_currentPosition < _scrollMinPosition)
            {
                _scrollState = ScrollState.EnteringSpring;
            }
        }

        _touchEndedThisFrame = true;        
    }

    public override void TouchCanceled(int id)
    {
        // Only releases tracking; the None state in ScrollUpdate then eases back to the current
        // item if the list is off center.
        if (id == _currentTouchIndex)
        {
            _currentTouchIndex = -2;
            Debug.Log("Touch " + id + " canceled");
        }
    }

    public void CancelAllTouches()
    {
        // Leaves the idle counter and the scroll state unchanged.
        _currentTouchIndex = -2;
    }

    public void Refresh()
    {
        // Deactivates every direct child; the next UpdateItemPositions reactivates those in view.
        foreach (Transform item in transform)
        {
            item.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// CreateList must set itemCount. ObjectAtIndex must return an object when asked to load,
    /// because UpdateItemPositions uses the result directly.
    /// </summary>
    public abstract void CreateList();
    public abstract GameObject ObjectAtIndex(int index, bool loadIfNotInCache);
    public abstract void ObjectHidden(GameObject item);
}
