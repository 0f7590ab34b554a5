using UnityEngine;

/// <summary>
/// Shows the sprite whose index is frameCurve evaluated at elapsed time times speed, rounded to the
/// nearest whole number.
/// </summary>
public class CurveFrameAnimation : MonoBehaviour
{
    public AnimationCurve frameCurve;
    public Sprite[] _frames;
    private SpriteRenderer _spriteRenderer;
    private int _activeFrame;
    private float _timer;
    public float speed = 1f;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        _timer += Time.deltaTime * speed;

        // _activeFrame starts at 0, so frame 0 is not assigned until the curve first rounds to
        // another index. Until then the renderer keeps its own sprite.
        int activeFrame = (int)Mathf.Round(frameCurve.Evaluate(_timer));

        if (_activeFrame != activeFrame)
        {
            // Clamping keeps the index valid. With five frames, a curve value of 7.4 rounds to 7
            // and shows frame 4.
            activeFrame = Mathf.Clamp(activeFrame, 0, _frames.Length - 1);
            _activeFrame = activeFrame;
            _spriteRenderer.sprite = _frames[activeFrame];
        }
    }
}
