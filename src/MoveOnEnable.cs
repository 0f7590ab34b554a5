/*
 * Slides a UI element by moveVector over moveTime seconds, shaped by curve, each time the object
 * is enabled. With moveOnlyOnce set, later enables snap straight to the end position instead of
 * animating again.
 */
using UnityEngine;
using System.Collections;


public class MoveOnEnable : MonoBehaviour {
    public Vector2 moveVector;
    public float moveTime;
    public bool moveOnlyOnce = true;
    public AnimationCurve curve;

    private Vector2 startPosition;

    bool _movedAlready = false;


    void OnEnable()
    {
        // startPosition is recorded only inside Tick, so the snap branch relies on an earlier run
        // having set it.
        if ( !moveOnlyOnce || !_movedAlready ) {
            StartCoroutine( Tick() );
        } else {
            GetComponent<RectTransform>().localPosition = startPosition + moveVector;
        }

        _movedAlready = true;
    }


    private IEnumerator Tick()
    {
        RectTransform rt = GetComponent<RectTransform>();
        float timer = 0;

        startPosition = rt.localPosition;

        while ( timer < moveTime ) {
            timer += Time.deltaTime;

            if ( timer > moveTime )
                timer = moveTime;

            float position = curve.Evaluate( timer / moveTime );

            rt.localPosition = new Vector2( startPosition.x + moveVector.x * position, startPosition.y + moveVector.y * position );

            yield return null;
        }
    }
}
