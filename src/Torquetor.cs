/*
 * Keeps a Rigidbody2D spinning at a fixed angular velocity by reassigning it every physics step,
 * which overrides any collision or torque that would change it. With randomDirection, the sign is
 * chosen once and is negative about half the time.
 */
using UnityEngine;

public class Torquetor : MonoBehaviour
{
	#region Exposed
	public float angularVelocity = 100f;
    public bool randomDirection = true;
	#endregion

	Rigidbody2D _rigidbody2D;


	void Awake ()
	{
		_rigidbody2D = GetComponent<Rigidbody2D> ();

        // Decided in Awake, so the sign is fixed before Start first applies it.
        if (randomDirection)
        {
            if (Random.Range(0f, 1f) > 0.5f)
            {
                angularVelocity *= -1;
            }
        }
	}

	void Start ()
	{
		_rigidbody2D.angularVelocity = angularVelocity;
	}

	void FixedUpdate ()
	{
		_rigidbody2D.angularVelocity = angularVelocity;
    }
}
