using UnityEngine;

/// <summary>
/// Moves the object each frame by offsets read from two curves.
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
        // This adds an offset every frame instead of placing the object relative to origPos, so it
        // drifts by the summed offsets. The z term also adds the current z to itself.
        _transform.position += new Vector3(hor, ver, _transform.position.z);
    }
}
