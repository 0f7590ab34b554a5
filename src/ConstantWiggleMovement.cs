using UnityEngine;

/// <summary>
/// Rocks the object back and forth around z without end; Reset starts the swing over from the
/// middle.
/// </summary>
public class ConstantWiggleMovement : MonoBehaviour
{
    public float angle = 5f;
    public float frequency = 1f;

    private float _timer;

    public void Reset()
    {
        _timer = 0f;
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, 0f);
    }

    private void Update()
    {
        _timer += Time.deltaTime;
        float z = Mathf.Sin(_timer * frequency * 2f * Mathf.PI) * angle;
        transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, z);
    }
}
