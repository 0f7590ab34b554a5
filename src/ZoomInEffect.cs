/*
 * Grows an object from startScale to full size each time it is enabled, adding zoomSpeed to x and
 * y scale every frame and then clamping to exactly 1.
 */
using UnityEngine;

public class ZoomInEffect : MonoBehaviour {

    public float startScale;
    public float zoomSpeed;

    private Transform myTransform;
    private Vector3 step;
    private bool targetScaleReached;

    void Awake()
    {
        myTransform = transform;
        // The step is fixed here, so later changes to zoomSpeed have no effect; startScale 0.5
        // with speed 0.25 reaches 1 after two frames.
        step = new Vector3(zoomSpeed, zoomSpeed, 0);
    }

	// Update is called once per frame
	void Update () {

        if (targetScaleReached)
        {
            return;
        }

        myTransform.localScale += step;

        if (myTransform.localScale.x >= 1 && myTransform.localScale.y >= 1)
        {
            myTransform.localScale = Vector3.one;
            targetScaleReached = true;
        }
	}

    void OnEnable()
    {
        myTransform.localScale = new Vector3(startScale, startScale, 0);
        targetScaleReached = false;
    }
}
