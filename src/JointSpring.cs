/*
 * Acts like a spring on a hinge: each physics step, when the joint angle leaves its limits, it
 * applies torque that grows with the square of the overshoot.
 */
using UnityEngine;

public class JointSpring : MonoBehaviour
{
	private HingeJoint2D _joint;
	private Rigidbody2D _body;
    private CarBehavior _car;

	void Start ()
	{
		_joint = GetComponent<HingeJoint2D>();
		_body = GetComponent<Rigidbody2D>();
        _car = GetComponentInParent<CarBehavior>();
	}

	void FixedUpdate ()
	{
		float distance = 0;
		
		// Sorted in case the limits were authored with min greater than max.
		float lowerAngle = Mathf.Min(_joint.limits.max, _joint.limits.min);
		float upperAngle = Mathf.Max(_joint.limits.max, _joint.limits.min);
		

		if (_joint.jointAngle > _joint.limits.max)
		{
            distance = _joint.jointAngle - upperAngle;  
		}
        else if (_joint.jointAngle < _joint.limits.min)
		{
            distance = _joint.jointAngle - lowerAngle;
		}
		
		if (distance != 0)
		{
            if (_car.GetPlayer() == 2)
            {
                // Player 2's car is mirrored, so the torque direction is flipped for it.
                distance = -distance;
            }


            // Keeps the sign of the overshoot and scales its square. An overshoot of 2 gives
            // 2·2·2500 = 10000, and -3 gives -22500.
            float force = Mathf.Sign(distance) * distance * distance * 2500;
            // Capped at ±400000, which is reached at an overshoot of about 12.65.
            force = Mathf.Sign(force)*Mathf.Min(Mathf.Abs(force), 400000);
			
			_body.AddTorque(force);
			if (force > 1000)
				Debug.Log("Distance: " + distance + " Force: " + force);
		}
	}
}
