using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base for lists driven by the finger: each frame it hands the touches (and the mouse, as id -1)
/// that began on this RectTransform, or anywhere when allowTouchFromAnywhere is set, to
/// TouchBegan/TouchMoved/TouchEnded/TouchCanceled in this rect's local space, then calls
/// ScrollUpdate. Subclasses keep their own Start and OnEnable, so the work is done in Update.
/// </summary>
public abstract class TouchArea : MonoBehaviour
{
	public bool touchEnabled = true;
	public bool allowTouchFromAnywhere = false;

	private const int MOUSE_ID = -1;

	private readonly List<int> _activeTouches = new List<int>();
	private Vector2 _lastMousePosition;

	public virtual void ScrollUpdate() {}

	public virtual void TouchBegan(int id, Vector2 position) {}

	public virtual void TouchMoved(int id, Vector2 position) {}

	public virtual void TouchEnded(int id, Vector2 position) {}

	public virtual void TouchCanceled(int id) {}

	private void Update()
	{
		if (touchEnabled)
		{
			DispatchTouches();
			DispatchMouse();
		}
		else
		{
			CancelActiveTouches();
		}

		ScrollUpdate();
	}

	/// <summary>
	/// A touch still held when the list is hidden would otherwise stay its driving finger.
	/// </summary>
	private void OnDisable()
	{
		CancelActiveTouches();
	}

	private void DispatchTouches()
	{
		foreach (Touch touch in Input.touches)
		{
			Vector2 local;
			bool inside = ToLocal(touch.position, out local);
			bool active = _activeTouches.Contains(touch.fingerId);

			switch (touch.phase)
			{
				case TouchPhase.Began:
					if (!active && (inside || allowTouchFromAnywhere))
					{
						_activeTouches.Add(touch.fingerId);
						TouchBegan(touch.fingerId, local);
					}
					break;
				case TouchPhase.Moved:
					if (active)
						TouchMoved(touch.fingerId, local);
					break;
				case TouchPhase.Ended:
					if (active)
					{
						_activeTouches.Remove(touch.fingerId);
						TouchEnded(touch.fingerId, local);
					}
					break;
				case TouchPhase.Canceled:
					if (active)
					{
						_activeTouches.Remove(touch.fingerId);
						TouchCanceled(touch.fingerId);
					}
					break;
			}
		}
	}

	private void DispatchMouse()
	{
		Vector2 mousePosition = Input.mousePosition;
		Vector2 local;
		bool inside = ToLocal(mousePosition, out local);
		bool active = _activeTouches.Contains(MOUSE_ID);

		if (Input.GetMouseButtonDown(0) && !active && (inside || allowTouchFromAnywhere))
		{
			_activeTouches.Add(MOUSE_ID);
			TouchBegan(MOUSE_ID, local);
		}
		else if (active && Input.GetMouseButton(0))
		{
			// Like a touch, the mouse reports a move only when it has moved.
			if (mousePosition != _lastMousePosition)
				TouchMoved(MOUSE_ID, local);
		}
		else if (active)
		{
			_activeTouches.Remove(MOUSE_ID);
			TouchEnded(MOUSE_ID, local);
		}
		_lastMousePosition = mousePosition;
	}

	private void CancelActiveTouches()
	{
		foreach (int id in _activeTouches.ToArray())
		{
			TouchCanceled(id);
		}
		_activeTouches.Clear();
	}

	/// <summary>
	/// Converts a screen point to this rect's local space and tells whether it falls inside.
	/// </summary>
	private bool ToLocal(Vector2 screenPosition, out Vector2 local)
	{
		RectTransform rectTransform = transform as RectTransform;
		if (rectTransform == null)
		{
			local = screenPosition;
			return false;
		}

		Canvas canvas = GetComponentInParent<Canvas>();
		Camera cam = (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) ? null : canvas.worldCamera;
		if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPosition, cam, out local))
			return false;
		return rectTransform.rect.Contains(local);
	}
}
