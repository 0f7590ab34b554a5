using UnityEngine;

/// <summary>
/// Finds the sibling tagged Body. On any collision with this object, it applies an impulse to that
/// body along the body's right axis, times its x scale and boostForce.
/// </summary>
public class ExtraPushForce : MonoBehaviour
{
    private Rigidbody2D _bodyRigidBody2D;
    private Transform _bodyTransform;
    public float boostForce = 25000f;

    private void Awake()
    {
        Transform parentTransform = transform.parent;
        
        // If several siblings have the tag, the last one found is kept. If none has it, collisions
        // do nothing.
        foreach (Transform child in parentTransform)
        {
            if (child.CompareTag("Body"))
            {
                _bodyRigidBody2D = child.GetComponent<Rigidbody2D>();
                _bodyTransform = child.GetComponent<Transform>();
            }
        }
    }

    private void OnCollisionEnter2D(Collision2D other)
    {
        if (_bodyRigidBody2D != null && _bodyTransform != null)
        {
            // The sign of localScale.x sets the direction: a body mirrored to scale -1 is pushed
            // toward its left instead.
            _bodyRigidBody2D.AddForce(_bodyTransform.localScale.x * _bodyTransform.right * boostForce, ForceMode2D.Impulse);
            Debug.Log("B O O O O O O O O O O O O O O O O O O O S T !!!");
        }
    }
}
