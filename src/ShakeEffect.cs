/*
 * Shakes an object back and forth around its starting position, moving a fixed amount per frame on
 * each axis and reversing an axis once it has travelled its set distance.
 */
using UnityEngine;

public class ShakeEffect : MonoBehaviour {

    public float horizontalDistance;
    public float verticalDistance;

    public float horizontalSpeed;
    public float verticalSpeed;

    private Transform myTransform;

    private int horizontalDirection;
    private int verticalDirection;

    private float movedVertical;
    private float movedHorizontal;

    void Awake()
    {
        myTransform = transform;
    }

	void OnEnable () {
        // Starting each counter at half the distance makes the first leg stop halfway, so later
        // full-length legs swing evenly either side of the start point.
        movedVertical = verticalDistance/2;
        movedHorizontal = horizontalDistance/2;
        horizontalDirection = 1;
        verticalDirection = 1;
    }
	
	void Update () {

        float horizontalFactor = horizontalSpeed;
        float verticalFactor = verticalSpeed;

        movedVertical += verticalSpeed;
        movedHorizontal += horizontalSpeed;

        // make sure the shake effect does not exceed the shake distance.
        if (movedVertical > verticalDistance)
        {
            // Shortens the last step of a leg so it lands exactly on the distance: with distance 4
            // and speed 1.5, the counter goes 2, 3.5, 5, so the last step is 0.5.
            verticalFactor = verticalSpeed - (movedVertical - verticalDistance);
        }

        if (movedHorizontal > horizontalDistance)
        {
            horizontalFactor = horizontalSpeed - (movedHorizontal - horizontalDistance);
        }

        Vector3 nextMove = new Vector3(horizontalDirection * horizontalFactor, verticalDirection * verticalFactor, 0);
        myTransform.position += nextMove;

        if (movedVertical >= verticalDistance)
        {
            movedVertical = 0;
            verticalDirection *= -1;
        }

        if (movedHorizontal >= horizontalDistance)
        {
            movedHorizontal = 0;
            horizontalDirection *= -1;
        }

	}
}
