/*
 * Slides a UI element into its layout position each time it is enabled: OnEnable records the
 * current anchored position as the target and pushes the element 600 units off in the chosen
 * direction, then Update moves it back at slideSpeed units per second until it arrives.
 */
using UnityEngine;

public class SlideInEffect : MonoBehaviour {

    public enum FromDirection
    {
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }

    public FromDirection from;
    public float slideSpeed;

    private RectTransform myTransform;
    private Vector3 targetPos;
    private float step;
    private bool targetPosReached;

    void Awake()
    {
        myTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update () {

        if (targetPosReached)
        {
            return;
        }

        step = slideSpeed * Time.deltaTime;
        myTransform.anchoredPosition = Vector3.MoveTowards(myTransform.anchoredPosition, targetPos, step);

        // Vector3.MoveTowards returns the target itself once it is within one step, so this exact
        // comparison is met and later updates stop.
        if (myTransform.anchoredPosition.Equals((Vector2)targetPos))
        {
            targetPosReached = true;
        }
	}

    void OnEnable()
    {
        targetPos = myTransform.anchoredPosition;

        // Any other value of from leaves the element at its target, so the first Update marks it
        // as arrived.
        switch (from)
        {
            case FromDirection.Left:
                myTransform.anchoredPosition = new Vector3(targetPos.x - 600, targetPos.y, 0);
                break;
            case FromDirection.Right:
                myTransform.anchoredPosition = new Vector3(targetPos.x + 600, targetPos.y, 0);
                break;
            case FromDirection.Top:
                myTransform.anchoredPosition = new Vector3(targetPos.x , targetPos.y + 600, 0);
                break;
            case FromDirection.Bottom:
                myTransform.anchoredPosition = new Vector3(targetPos.x, targetPos.y - 600, 0);
                break;
        }

        targetPosReached = false;
    }

    void OnDisable()
    {
        //Set back to original position, so it doesn't move when you enable it again.
        myTransform.anchoredPosition = targetPos;
    }
}
