using System.Collections;
using UnityEngine;

/// <summary>
/// Scales this object in pulses. A coroutine started on enable waits, grows _scale from
/// scaleMinTarget to scaleMaxTarget along curve, shrinks it back the same way and picks the next
/// delay. Update copies _scale to the x and y of localScale. speedMultiplier scales all timing.
/// </summary>
public class RandomScale : MonoBehaviour
{
    public float speedMultiplier = 1f;
    public bool random = true;
	private float _scale;
	private float _timer = 0.3f;

    public AnimationCurve curve;

    public float scaleMinTarget;
	public float minTimeToNextScale = 0.1f;
	public float maxTimeToNextScale = 1f;

	public float minScaleTime = 0.3f;
	public float maxScaleTime = 0.7f;
    public float scaleMaxTarget = 1f;
	
	private bool _dirty = true;

	private void Start()
	{
	}

	private void OnEnable()
	{
		StartCoroutine(Tick());
	}

	private void Update()
	{
		if (_dirty) {
			// Assigning a Vector2 to localScale sets z to 0.
			transform.localScale = new Vector2(_scale, _scale);
		}
	}

	private void OnDisable()
	{
		StopAllCoroutines();
	}

	private IEnumerator Tick()
	{
		while (true)
		{
			_timer -= Time.deltaTime * speedMultiplier;

			if (_timer <= 0f)
			{
				float time;
			    if (random) {
                    // Growing and shrinking each take half of the random time, or the full
                    // maxScaleTime each when random is off.
                    time = Random.Range(minScaleTime, maxScaleTime) * 0.5f;
			    } else {
			        time = maxScaleTime;
			    }
				
				_timer = time;

				while (_timer > 0f)
				{
					_timer -= Time.deltaTime * speedMultiplier;
                    // The curve is read at progress 0 to 1. Example: min 0.5, max 1 and a curve
                    // value of 0.8 give 0.5 + 0.8 * 0.5 = 0.9. Min caps the result at
                    // scaleMaxTarget.
                    _scale = Mathf.Min((scaleMinTarget + (curve.Evaluate(1 - (_timer / time))) * (scaleMaxTarget - scaleMinTarget)), (scaleMaxTarget));
					_dirty = true;
					yield return null;
				}

				_timer = time;

				while (_timer > 0f)
				{
					_timer -= Time.deltaTime * speedMultiplier;
                    // The curve is read at the falling fraction, so shrinking mirrors growth. Max
                    // keeps the scale from going below scaleMinTarget.
                    _scale = Mathf.Max((scaleMinTarget + (curve.Evaluate(_timer / time)) * (scaleMaxTarget - scaleMinTarget)), scaleMinTarget);
					_dirty = true;
					yield return null;
				}

			    if (random) {
				    // The pause before the next pulse is random between the bounds, or always
				    // maxTimeToNextScale when random is off.
				    _timer = Random.Range (minTimeToNextScale, maxTimeToNextScale);
				} else {
					_timer = maxTimeToNextScale;
				}
			}

			yield return null;
		}
	}
}
