using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes a UI image glow in pulses. A coroutine started on enable waits out a delay, ramps _glow
/// from glowMinTarget up to glowMaxTarget, ramps it back down, then picks the next delay. Update
/// writes _glow as the image's alpha with white RGB. speedMultiplier scales every timing.
/// </summary>
public class RandomGlow : MonoBehaviour {

    public float speedMultiplier = 1f;

    public bool random = true;
	private float _glow;
	private float _timer = 0.3f;

	public float glowMinTarget;
	public float minTimeToNextGlow = 0.1f;
	public float maxTimeToNextGlow = 1f;

	public float minGlowTime = 0.3f;
	public float maxGlowTime = 0.7f;
	public float glowMaxTarget = 1f;
	protected Image _image;
	
	private bool _dirty = true;

	// Use this for initialization
	void Start ()
	{
		_image = GetComponent<Image>();
	}

	private void OnEnable()
	{
		// Each enable starts a new coroutine, and OnDisable stops it. _timer and _glow keep their
		// values across restarts.
		StartCoroutine(Tick());
	}

	private void Update()
	{
		if (_dirty) {
			_image.color = new Color(1f, 1f, 1f, _glow);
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
					// The rise and the fall each take half of the random glow time, so a draw of
					// 0.6 gives 0.3 s up and 0.3 s down. With random off, each takes the full
					// maxGlowTime.
					time = Random.Range (minGlowTime, maxGlowTime) * 0.5f;
				} else {
					time = maxGlowTime;
				}
				
				_timer = time;

				while (_timer > 0f)
				{
					_timer -= Time.deltaTime * speedMultiplier;
					// Example: time 0.3 and _timer 0.15 give progress 0.5, so glow is halfway from
					// min to max. Min caps the alpha at 1.
					_glow = Mathf.Min(glowMinTarget + (1 - (_timer / time))*(glowMaxTarget - glowMinTarget), 1f);
					_dirty = true;
					yield return null;
				}

				_timer = time;

				while (_timer > 0f)
				{
					_timer -= Time.deltaTime * speedMultiplier;
					// Max stops the fall from overshooting below glowMinTarget when _timer goes
					// negative on the last frame.
					_glow = Mathf.Max(glowMinTarget + ((_timer / time) * (glowMaxTarget - glowMinTarget)), glowMinTarget);
					_dirty = true;
					yield return null;
				}

				if (random) {
					// The delay before the next pulse is random between the two bounds, or always
					// maxTimeToNextGlow when random is off.
					_timer = Random.Range (minTimeToNextGlow, maxTimeToNextGlow);
				} else {
					_timer = maxTimeToNextGlow;
				}
			}

			yield return null;
		}
	}
}
