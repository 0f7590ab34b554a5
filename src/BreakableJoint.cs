using UnityEngine;

public class BreakableJoint : MonoBehaviour
{
    public float breakingForce = 25000.0f;

	void OnCollisionEnter2D(Collision2D collision) {
        GameObject coll = collision.gameObject;
        // Only parts whose parent is tagged Car can break this joint.
        if (coll.transform.parent != null && coll.transform.parent.tag.Equals("Car"))
        {
            Rigidbody2D thisBody = GetComponent<Rigidbody2D>();
            Rigidbody2D otherBody = coll.GetComponent<Rigidbody2D>();
            CarBehavior myCar = gameObject.GetComponentInParent<CarBehavior>();

            // direção do centro da velocity do impacto
            Vector2 impactVelocity = otherBody.velocity - thisBody.velocity;
            // se = 0.5 * mass * v^2
            // ignoring the 0.5 for uniformity
            float squaredVelocity = impactVelocity.magnitude * impactVelocity.magnitude;
            // suma das massas dos corpos
            float mass = otherBody.mass + thisBody.mass;
            // m * v^2
            float impactForce = squaredVelocity * mass;

            // checar de impactou com força suficiente
            if ( impactForce > this.breakingForce * myCar.totalMass ) {
                // очищение джоинта
                HingeJoint2D myJoint = GetComponent<HingeJoint2D>();
                // The joint is disabled rather than destroyed, so the parts separate while the
                // component stays.
                myJoint.enabled = false;
            }
        }
	}
}
