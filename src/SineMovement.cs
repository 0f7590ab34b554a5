/*
 * Moves the object left and right between -border and border at a constant speed, adds a small
 * cosine-driven vertical drift, and flips its x scale each time it turns around.
 */
using UnityEngine;

public class SineMovement : MonoBehaviour
{
	#region Inspector
	public float amplitude = .5f;
	public float speed = 15f;
	public float border = 20f;
	#endregion

	Transform _transform;
	int direction = -1;


	void Awake ()
	{
		_transform = GetComponent<Transform> ();
	}

	void Start ()
	{
	}

	void Update ()
	{
		// The vertical step is cos(Time.time) × amplitude per second. The border is tested after
		// the step is added, so the object can go past it by one frame's movement before
		// reversing.
		Vector3 position = _transform.position + new Vector3(direction * speed * Time.deltaTime, Mathf.Cos(Time.time) * amplitude * Time.deltaTime, 0f);

		if (position.x >= border)
		{
			direction = -direction;

			_transform.localScale = new Vector3(-direction, 1, 1);
		}
		else if (position.x < -border)
		{
			direction = -direction;

			_transform.localScale = new Vector3(-direction, 1, 1);
		}
		
		_transform.position = position;
	}
}
