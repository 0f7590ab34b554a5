/*
 * Each frame adds a curve value times its offset to the position captured in Awake. Motion is
 * therefore relative to the start and does not build up. Each curve is read at elapsed time,
 * scaled or unscaled, times its own axis speed.
 */
using UnityEngine;

/// <summary>
/// Places the object each frame at offsets read from two curves around its start position.
/// </summary>
public class CurveMovement : MonoBehaviour
{
    public bool useUnscaledTime;

    public AnimationCurve horizontalMovement;

    public AnimationCurve verticalMovement;

    public float horizontalSpeed = 1f;

    public float verticalSpeed = 1f;

    public float horizontalOffset;

    public float verticalOffset;

    private float timePassed;

    private Transform _transform;
    private Vector3 origPos;

    private void Awake()
    {
        _transform = GetComponent<Transform>();
        // The start position is captured once. Any later move of this object by other code is
        // overwritten on the next Update.
        origPos = _transform.position;
    }

    private void Update()
    {
        if (useUnscaledTime) {
            timePassed += Time.unscaledDeltaTime;
        } else {
            timePassed += Time.deltaTime;
        }

        float hor = horizontalMovement.Evaluate(timePassed * horizontalSpeed) * horizontalOffset;
        float ver = verticalMovement.Evaluate(timePassed * verticalSpeed) * verticalOffset;
        // Only x and y change; z stays at the start value.
        _transform.position = origPos + new Vector3(hor, ver, 0);
    }
}
