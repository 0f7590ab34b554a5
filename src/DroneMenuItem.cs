using UnityEngine;

/// <summary>
/// A drone button placed by the DroneMenuHandler: it flies into its slot and, when hidden, flies
/// out of the screen in its hide direction. Flights take 1 / MoveSpeedMultiplier seconds of real
/// time, so they finish while the game is paused.
/// </summary>
public class DroneMenuItem : MonoBehaviour
{
    public enum Direction
    {
        Up,
        Down,
        Left,
        Right
    }

    public Direction hideDirection;

    private DroneMenuHandler _handler;
    private Vector2 _slotPosition;
    private Vector2 _startPosition;
    private Vector2 _targetPosition;
    private float _progress = 1f;

    public void SetHandler(DroneMenuHandler handler)
    {
        _handler = handler;
    }

    public void MoveToPosition(int slot)
    {
        _slotPosition = _handler.PositionVector(slot);
        MoveTo(_slotPosition);
    }

    public void MoveToHide()
    {
        MoveTo(_slotPosition + _handler.OffsetVector(this));
    }

    private void MoveTo(Vector2 target)
    {
        _startPosition = transform.position;
        _targetPosition = target;
        _progress = 0f;
    }

    private void Update()
    {
        if (_progress >= 1f)
            return;

        _progress = Mathf.Min(_progress + Time.unscaledDeltaTime * _handler.MoveSpeedMultiplier, 1f);
        Vector2 position = Vector2.Lerp(_startPosition, _targetPosition, Mathf.SmoothStep(0f, 1f, _progress));
        transform.position = new Vector3(position.x, position.y, transform.position.z);
    }
}
