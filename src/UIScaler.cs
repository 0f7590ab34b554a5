/*
 * Stretches a UI element to its canvas's width, height or both each time it is enabled, using the
 * assigned canvas or else the nearest one above it.
 */
using UnityEngine;

/*
 * UIScaler: Used to scale sprites based on parent canvas dimension.
 */
public class UIScaler : MonoBehaviour {

    public Canvas canvas;
    public bool fillWidth;
    public bool fillHeight;

    private RectTransform _rectTransform;
    private float _canvasHeight;
    private float _canvasWidth;

    void Awake()
    {
        _rectTransform = gameObject.GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        if (canvas == null)
        {
            canvas = GetComponentInParent<Canvas>();
        }

        // Sizes are read again on every enable, and Mathf.Abs keeps them positive even if
        // sizeDelta is negative; each fill keeps the other axis, so both flags together set both.
        _canvasHeight = Mathf.Abs(canvas.GetComponent<RectTransform>().sizeDelta.y);
        _canvasWidth = Mathf.Abs(canvas.GetComponent<RectTransform>().sizeDelta.x);

        if (fillHeight)
        {
            FillCanvasHeight();
        }

        if (fillWidth)
        {
            FillCanvasWidth();
        }
    }

    private void FillCanvasWidth()
    {
        Vector2 dim = new Vector2(_canvasWidth, _rectTransform.sizeDelta.y);
        _rectTransform.sizeDelta = dim;
    }

    private void FillCanvasHeight()
    {
        Vector2 dim = new Vector2(_rectTransform.sizeDelta.x, _canvasHeight);
        _rectTransform.sizeDelta = dim;
    }
}
