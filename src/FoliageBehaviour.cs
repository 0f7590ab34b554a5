using UnityEngine;

/// <summary>
/// When a rigidbody leaves this trigger, pushes this object's own body with that body's velocity
/// times additionalForce. A faster object passing through moves it more.
/// </summary>
public class FoliageBehaviour : MonoBehaviour {

    private Rigidbody2D _rigidbody;
    public float additionalForce = 10000; 

    private void Awake()
    {
        _rigidbody = GetComponent<Rigidbody2D>();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        Rigidbody2D playerRigidBody2D = other.gameObject.GetComponent<Rigidbody2D>();
        if (playerRigidBody2D != null)
        {
            Vector2 vel = playerRigidBody2D.velocity;
            _rigidbody.AddForce(vel*additionalForce);
        }
    }
}
