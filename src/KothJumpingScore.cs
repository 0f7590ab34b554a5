/*
 * Pops a score display whenever any player scores. DoOnScore zeroes the scale and restarts a
 * one-second timer, and Update sets a uniform scale from scaleCurve until that timer reaches 1.
 */
using UnityEngine;

public class KothJumpingScore : MonoBehaviour
{
    public AnimationCurve scaleCurve;

    public float scaleSpeed = 1f;

    private Transform _transform;
    /// <summary>
    /// Starts at 1 so that nothing animates before the first score.
    /// </summary>
    private float _timer = 1f;

    private void Awake()
    {
        this._transform = base.GetComponent<Transform>();
    }

    private void Update()
    {
        this._timer += Time.deltaTime;
        if (this._timer < 1f)
        {
            float scale = this.scaleCurve.Evaluate(this._timer);
            this._transform.localScale = new Vector3(scale, scale, scale);
        }
    }

    private void OnEnable()
    {
        BaseScene.PlayerScored += DoOnScore;
    }

    private void OnDisable()
    {
        BaseScene.PlayerScored -= DoOnScore;
    }

    private void DoOnScore(int player, int score, bool won)
    {
        this._transform.localScale = Vector3.zero;
        this._timer = 0f;
    }
}
