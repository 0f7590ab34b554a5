/*
 * Moves a UI element back and forth from the local position it had at Start, along y when vertical
 * is set and along x otherwise. The offset is movementCurve sampled at a phase that wraps within
 * 0..1, scaled by movementMagnitude.
 */
using UnityEngine;

public class SmoothPositionAnimation : MonoBehaviour
{
    public AnimationCurve movementCurve;
    public float movementMagnitude = 10;
    public float movementSpeed = 0.3f;
    public bool vertical = true;
    private float _timer;
    private RectTransform _rt;
    private Vector2 _startPosition;
    
    void Start()
    {
        _rt = GetComponent<RectTransform>();
        _startPosition = _rt.localPosition;
    }
    
    void Update()
    {
        // At speed 0.3 one curve cycle takes about 3.3 seconds; subtracting 1 keeps the overshoot
        // so the phase stays continuous.
        _timer += Time.deltaTime * movementSpeed;
        if (_timer > 1f)
        {
            _timer--;
        }
        float v = movementCurve.Evaluate(_timer) * movementMagnitude;
        if (vertical)
        {
            _rt.localPosition = new Vector2(_startPosition.x, _startPosition.y + v);
        }
        else
        {
            _rt.localPosition = new Vector2(_startPosition.x + v, _startPosition.y);
        }
    }
}
