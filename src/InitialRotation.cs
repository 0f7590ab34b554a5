using UnityEngine;

/// <summary>
/// Gives the Rigidbody2D one torque impulse at start. The amount can be random and the direction
/// can be random.
/// </summary>
public class InitialRotation : MonoBehaviour {

    public float torque;

    public bool randomizeTorque = true;
    public bool randomizeRotationDirection = true;

	// Use this for initialization
	void Start () {

        if (randomizeTorque) {
            // Overwrites the field with a value from torque/4 to torque, so a torque of 8 becomes
            // something from 2 to 8.
            torque = Random.Range(torque/4, torque);
        }

        if (randomizeRotationDirection) {
            // Random.value is in [0, 1], so each direction is about equally likely.
            if (Random.value > 0.5)
                GetComponent<Rigidbody2D>().AddTorque(torque, ForceMode2D.Impulse);
            else
                GetComponent<Rigidbody2D>().AddTorque(-torque, ForceMode2D.Impulse);
        } else {
            GetComponent<Rigidbody2D>().AddTorque(torque, ForceMode2D.Impulse);
        }
	}
}
