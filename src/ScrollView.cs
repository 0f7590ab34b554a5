/*
 * A snapping carousel built on Unity's ScrollRect. Each frame, Update picks the content child
 * nearest the panel position and scales children up as they near it. Once the user is not dragging
 * and the velocity falls below a threshold, it moves the content a fixed step per frame until that
 * child lines up. When the content drifts more than one item width from its starting x,
 * RearrangeChildren raises OnRearreange, may destroy the item at the far end and shifts the
 * content back; during a drag that shift is stored and applied on the next OnDrag. A separate
 * children array serves the index-based selection, jump and clear methods.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class ScrollView : ScrollRect
{
	public int testInt;
    public delegate void DoOnRearreange(int dir);
    /// <summary>
    /// Starts with an empty handler, so the event is invoked even when nothing has subscribed.
    /// </summary>
    public event DoOnRearreange OnRearreange = delegate(int dir) { };

    public bool looping = true;
    public bool removeContent = true;
	public Utils.Orientation orientation = Utils.Orientation.Horizontal;

	/// <summary>
	/// Every child farther than zoomTresholdDistanceFromCenter from the panel position gets this
	/// scale; zoomAmount is the most that is added on top, reached near the center.
	/// </summary>
	private float defaultScale = 0.5f;
	private float zoomAmount = 0.7f;

	/// <summary>
	/// snapSpeed is a fixed distance moved each frame, not scaled by frame time; snapTresholdSpeed
	/// is the velocity along the axis below which snapping starts.
	/// </summary>
	private float snapSpeed = 2f;
	private float snapTresholdSpeed = 2f;
	private float zoomTresholdDistanceFromCenter = 30;
	public float border = 35f;

	/// <summary>
	/// Indexed by GetLoopingIndex, GoToItemAtIndex and Clear, apart from content's live child list;
	/// with looping it holds two extra items at each end.
	/// </summary>
	public RectTransform[] children;
	/// <summary>
	/// Index into content's current children of the child nearest the panel position; refreshed by
	/// Update only while no snap is running.
	/// </summary>
	int currentItem;

    protected override void Awake()
    {
		base.Awake ();
        // initialPos is the x that CheckContentPosition measures drift against.
        content.pivot = new Vector2(0.5f, content.pivot.y);
		initialPos = content.localPosition.x;
    }
	protected override void Start ()
	{
		base.Start ();
	}

    private float VectorToFloat(Vector3 vector)
    {
        if (orientation == Utils.Orientation.Horizontal)
        {
            return vector.x;
        }
        else
            return vector.y;
    }

    private Vector3 FloatToVector(float value)
    {
        if (orientation == Utils.Orientation.Horizontal)
        {
            return new Vector3(value, 0, 0);
        }
        else
        {
            return new Vector3(0, value, 0);
        }
    }

    /// <summary>
    /// Negates the content position along the axis so it can be compared directly with a child's
    /// localPosition; the child whose position equals it is the snap target.
    /// </summary>
    private float GetPanelPosition()
    {
        if (orientation == Utils.Orientation.Horizontal)
        {
            return -1 * content.localPosition.x;
        }
        else
            return -1 * content.localPosition.y;
    }

    /// <summary>
    /// Puts the negated axis component of vector into the content position and keeps the content's
    /// other two components, so GetPanelPosition then returns that component.
    /// </summary>
    private Vector3 VectorToPanelPos(Vector3 vector)
    {
        if (orientation == Utils.Orientation.Horizontal)
        {
            return new Vector3(vector.x * -1, content.localPosition.y, content.localPosition.z);
        }
        else
            return new Vector3(content.localPosition.x, vector.y * -1, content.localPosition.z);
    }

    float initialPos;
    /// <summary>
    /// Works on the x axis and a HorizontalLayoutGroup whatever the orientation. dir below zero
    /// uses the last child's width, dir above zero the first child's width.
    /// </summary>
    private void RearrangeChildren(int dir)
    {
        if (dir < 0)
        {
            float width = content.GetChild(content.childCount - 1).GetComponent<RectTransform>().rect.width +
                          GetComponentInChildren<HorizontalLayoutGroup>().spacing;
            if (!dragging)
            {
                if (OnRearreange != null)
                {
                    OnRearreange(dir);
                    if (removeContent)
                    {
                        Transform lastChild = content.GetChild(content.childCount - 1);
                        // Recorded before the destroy so AddNewContentAtLast can compare the next
                        // item's width with it.
                        lastContentSize = new Vector3(lastChild.GetComponent<LayoutElement>().preferredWidth, 0.0f, 0.0f);
                        // Destroy takes effect at the end of the frame, so the child still counts
                        // in childCount until then.
                        Destroy(lastChild.gameObject);
                    }
                }
                // Moves the content back by one item width plus any width difference stored by
                // AddNewContentAtLast.
                content.localPosition += new Vector3(-width,0, 0) + deltaMovement;
            }
            else
            {
                // While dragging, nothing changes now; OnDrag applies this position on its next
                // call.
                contentPosAfterLoop = content.localPosition + new Vector3(-width,0,0);
            }
        }
        else if (dir > 0)
        {
            float width = content.GetChild(0).GetComponent<RectTransform>().rect.width +
                          GetComponentInChildren<HorizontalLayoutGroup>().spacing;
            if (!dragging)
            {
                if (OnRearreange != null)
                {
                    OnRearreange(dir);
                    if (removeContent)
                    {
                        Transform firstChild = content.GetChild(0);
                        Destroy(firstChild.gameObject);
                    }
                }
                content.localPosition += new Vector3(width, 0, 0);
            }
            else
            {
                contentPosAfterLoop = content.localPosition + new Vector3(width, 0, 0);
            }
        }

    }

    public void AddNewContentAtIndex(GameObject newItem, int index)
    {
        RectTransform child = newItem.GetComponent<RectTransform>();
        child.SetParent(content);
        // Update overwrites this scale on the next frame from the child's distance to the panel
        // position.
        child.localScale = Vector3.one;
        child.SetSiblingIndex(index);
    }

    public void AddNewContentAtTop(GameObject newItem)
    {
        RectTransform child = newItem.GetComponent<RectTransform>();
        child.SetParent(content);
        child.localScale = Vector3.one;
        child.SetAsFirstSibling();
    }

    private Vector3 lastContentSize = Vector3.zero;
    private Vector3 deltaMovement = Vector3.zero;

    public void AddNewContentAtLast(GameObject newItem)
    {
        RectTransform child = newItem.GetComponent<RectTransform>();

        // Throws if newItem has no LayoutElement. With a preferred width of 200 and
        // lastContentSize of 150, deltaMovement is (50,0,0), kept until the next call.
        deltaMovement = new Vector3(newItem.GetComponent<LayoutElement>().preferredWidth, 0.0f, 0.0f) - lastContentSize;

        child.SetParent(content);
        child.localScale = Vector3.one;
        child.SetAsLastSibling();

    }
    public int ContentChildCount()
    {
        return content.childCount;
    }
    public void ClearContent()
    {
        StopMovement();
        // Destroy is deferred, so content keeps these children until the end of the frame.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }

    void CheckContentPosition()
    {
        if (content.childCount == 0) return;
        Transform firstChild = content.GetChild(0);
        // With a first child 100 wide and spacing 10, width is 110; with initialPos 0, x of 115
        // calls RearrangeChildren(-1), x of -115 calls RearrangeChildren(+1), and anything in
        // between does nothing.
        float width = firstChild.GetComponent<RectTransform>().rect.width +
                      GetComponentInChildren<HorizontalLayoutGroup>().spacing;
        if (content.localPosition.x > initialPos + width)
        {
            RearrangeChildren(-1);
        }
        else if (content.localPosition.x < initialPos - width)
        {
            RearrangeChildren(+1);
        }
    }
    bool dragging;
    bool snappingToItem;
    int snapDir;
    private void Update()
    {
        if (content.childCount <= 0) return;
        float panelPosition = GetPanelPosition();


        if (!snappingToItem)
        {
            float closestChildPosition = float.MaxValue;
            for (int i = 0; i < content.childCount; i++)
            {
                float difference = VectorToFloat(content.GetChild(i).localPosition) - panelPosition;
                // difference keeps its sign; only magnitudes are compared.
                if (Mathf.Abs(difference) < Mathf.Abs(closestChildPosition))
                {
                    currentItem = i;
                    closestChildPosition = difference;
                }
            }
        }
        if (!snappingToItem && !dragging &&
            Mathf.Abs(VectorToFloat(velocity)) < snapTresholdSpeed)
        {
            //if we are not dragging anything, and we are not moving fast enough
            //snap to the item currectly closest to the center
            StopMovement();
            float differenceBetweenSelection = VectorToFloat(content.GetChild(currentItem).localPosition) - panelPosition;
            // When the child is already exactly aligned, no snap starts.
            if (differenceBetweenSelection < 0)
            {
                snapDir = -1;
                snappingToItem = true;
            }
            else if (differenceBetweenSelection > 0)
            {
                snapDir = 1;
                snappingToItem = true;
            }
        }

        if (!dragging && snappingToItem)
        {
            float targetPosOffset = VectorToFloat(content.GetChild(currentItem).localPosition);
            float difference = targetPosOffset - panelPosition;
            // A positive difference means the target lies ahead, so the content moves back and the
            // panel position grows by snapSpeed.
            if (difference > 0)
            {
				content.localPosition = content.localPosition - FloatToVector(snapSpeed);
            }
            else if (difference < 0)
            {
				content.localPosition = content.localPosition + FloatToVector(snapSpeed);
            }

            panelPosition = GetPanelPosition();
            // difference was taken before this frame's step, so zero means the content was already
            // aligned. Otherwise, passing the target in snapDir's direction ends the snap and
            // places the content exactly on it.
            if (difference == 0)
            {
                snappingToItem = false;
            }
            else if (snapDir == -1 && panelPosition < targetPosOffset || snapDir == 1 && panelPosition > targetPosOffset)
            {
                snappingToItem = false;
				content.localPosition = VectorToPanelPos(FloatToVector(targetPosOffset));
            }
        }

        foreach (RectTransform child in content)
        {
			panelPosition = GetPanelPosition();
            //Zoom is used
            float distanceFromCenter = Mathf.Abs(VectorToFloat(child.localPosition) - panelPosition);
            //clamp to 1 min
            if (distanceFromCenter < 1) distanceFromCenter = 1;

            if (distanceFromCenter < zoomTresholdDistanceFromCenter)
            {
                // At distance 1 the scale is 0.5 + 0.7/30 × 29 ≈ 1.18; at 15 it is 0.85; from 30
                // on it is 0.5.
                float scale = defaultScale + (zoomAmount / zoomTresholdDistanceFromCenter) * (zoomTresholdDistanceFromCenter - distanceFromCenter);
                child.localScale = new Vector3(scale, scale, 1);
            }
            else
            {
                child.localScale = new Vector3(defaultScale, defaultScale, 1);
            }
        }
        CheckContentPosition();
    }
	bool initialized;
	Vector3 contentPosAfterLoop;
	IEnumerator FinishInitialization(int position)
	{
		// Resumes on the next frame, so GoToItemAtIndex reads child positions one frame later.
		yield return 0;
		GoToItemAtIndex (position);
		StopMovement ();
		initialized = true;
	}
    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);
        dragging = true;
        snappingToItem = false;
		contentPosAfterLoop = Vector3.zero;
    }
    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);
        // Set by RearrangeChildren while dragging. Ending the drag first lets RearrangeChildren
        // take its non-dragging branch and raise the event; the stored position then overrides the
        // shift it made.
        if (contentPosAfterLoop != Vector3.zero)
        {
            OnEndDrag(eventData);
            // The direction comes from the sign of the stored x: a positive x gives
            // RearrangeChildren(-1).
            RearrangeChildren(-(int)Mathf.Sign(contentPosAfterLoop.x)); 
            content.localPosition = contentPosAfterLoop;		
            // Restarting the drag lets ScrollRect record the moved content as the new drag start.
            OnBeginDrag(eventData);
            contentPosAfterLoop = Vector3.zero;
        }
    }
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);
        dragging = false;
    }

	/// <summary>
	/// converts the index of a child to the one we use to display which item is selected in looping
	/// </summary>
	/// <returns>The looping index.</returns>
	/// <param name="i">The index.</param>
	private int GetLoopingIndex(int i)
	{
		// With looping, children holds two extra copies at each end. The first two map to the last
		// real items and the last two map to the first ones. With 10 children, index 0 gives 4, 1
		// gives 5, 8 gives 0, 9 gives 1 and 5 gives 3.
		if (i == 0) return children.Length - 6;
		if (i == 1) return children.Length - 5;
		if (i == children.Length - 1) return 1;
		if (i == children.Length - 2) return 0;
		i -= 2;
		return i;
	}
	public int GetCurrentlySelectedItem()
	{
		if (looping) 
		{
			// currentItem indexes content's children, while GetLoopingIndex maps it using the
			// length of children.
			return GetLoopingIndex(currentItem);
		} 
		else 
		{
			return currentItem;
		}
	}

	public void GoToItemAtIndex(int index)
	{
		float length = children.Length;
		if (looping) 
		{
			length = length - 2;
			index = index + 2;
		}
		// With 10 children and looping, index 3 becomes 5 and is used, while index 6 becomes 8,
		// fails against length 8 and falls back to 0, the first extra copy.
		if (index >= length || index < 0)
		{
			index = 0;
		}
		float offset = VectorToFloat (children [index].localPosition);
		content.localPosition =  VectorToPanelPos (FloatToVector (offset));
	}
	public void Clear()
	{
        initialized = false;
		StopMovement ();
		// Detaching unparents the children without destroying them.
		content.DetachChildren ();
        if (children != null && looping)
        {
            Destroy(children[0].gameObject);
            Destroy(children[1].gameObject);
            Destroy(children[children.Length - 1].gameObject);
            Destroy(children[children.Length - 2].gameObject);
            // The four destroyed end items are still alive until the end of the frame, so they too
            // pass the null check and are deactivated.
            for (int i = 0; i < children.Length; i++)
            {
                if (children[i] != null)
                {
                    children[i].gameObject.SetActive(false);
                }
            }

        }
	}
}
