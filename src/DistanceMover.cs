/*
 * Moves this object along a fixed line from its anchor point, scaling its offset by how far the
 * target has moved from the target's own anchor. Start records both anchor points in local space
 * and their default lengths, and Update reads the target's position every frame.
 */
using UnityEngine;

public class DistanceMover : MonoBehaviour
{
	public Vector2 anchor;
	public Vector2 targetAnchor;
	public GameObject target;
	
	private float _direction;
	private float _defaultDistance;
	private float _targetDefaultDistance;
	private Vector2 _unit;
	private Vector2 _anchorLocalPosition;
	private Vector2 _targetAnchorLocalPosition;
	
	// Use this for initialization
	void Start ()
	{
		Vector2 lp = transform.localPosition;
		
		_direction = Mathf.Atan2(-anchor.y, -anchor.x);
		_defaultDistance = anchor.magnitude;
		_anchorLocalPosition = lp + anchor;

		_targetAnchorLocalPosition = (Vector2)target.transform.localPosition + targetAnchor;
		_targetDefaultDistance = targetAnchor.magnitude;
		// The offset always points along -anchor, so only the distance changes, never the
		// direction.
		_unit = (-anchor).normalized;
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector2 d = (new Vector2 (target.transform.localPosition.x, target.transform.localPosition.y) - _targetAnchorLocalPosition);
		
		float targetDistance = d.magnitude;
		
		// If targetAnchor has length 2 and the target is now 3 from its anchor point, the ratio is
		// 1.5. With an anchor length of 4, this object then sits 6 from its anchor point.
		// targetAnchor must be non-zero.
		float ratio = targetDistance / _targetDefaultDistance;
		
		float distance = _defaultDistance * ratio;
		
		Vector2 realOffset = _unit * distance; 

		transform.localPosition = _anchorLocalPosition + realOffset;
	}
}
