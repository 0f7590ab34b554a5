using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Pulses and rocks a UI element by reading two curves at Time.time times their speeds. Each curve
/// value from 0 to 1 is mapped onto its min to max range.
/// </summary>
public class LogoAnimation : MonoBehaviour
{
	private RectTransform _transform;
    private Image _image;
	private Vector2 _origSize;

    public AnimationCurve scaleEasing;

    public float maxScale = 1f;
    public float minScale = 0.3f;
	public float scaleSpeed = 0.5f;

    public AnimationCurve rotationEasing;

	public float minRotation = -10f;
	public float maxRotation = 10f;
	public float rotationSpeed = 0.15f;

	private void Awake()
	{
		_transform = GetComponent<RectTransform>();
        _image = GetComponent<Image>();

	    _origSize = _transform.rect.size;
	}

	private void Update()
	{
        // Example with the defaults: a curve value of 0.5 gives 0.5 * (1 - 0.3) + 0.3 = 0.65 of
        // the original size.
        float scale = scaleEasing.Evaluate(Time.time*scaleSpeed) * (maxScale - minScale) + minScale;
        float rotation = rotationEasing.Evaluate(Time.time * rotationSpeed) * (maxRotation - minRotation) + minRotation;
        // sizeDelta equals the rect size only when the anchors meet at one point, which this
        // relies on.
        _transform.sizeDelta = _origSize * scale;
		// This sets world rotation, so any rotation of a parent is not added.
		_transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, rotation));
	}
}
