/*
 * In Awake, makes the physics engine ignore contacts between this object's collider and the first
 * Collider2D on each listed object.
 */
using UnityEngine;

public class IgnoreCollisions : MonoBehaviour
{
    public GameObject[] ignoreCollisionObjects;

    private void Awake()
    {
        Collider2D thisObjectCollider = transform.GetComponent<Collider2D>();
        // Without its own collider nothing can be paired, so the whole list is skipped.
        if (thisObjectCollider == null)
        {
            Debug.LogWarning("null collider");
            return;
        }

        for (int i = 0; i < ignoreCollisionObjects.Length; i++)
        {
            // Empty slots and objects without a collider are skipped; the remaining pairs are
            // still set.
            if (ignoreCollisionObjects[i] == null)
                continue;

            Collider2D collider = ignoreCollisionObjects[i].GetComponent<Collider2D>();
            if (collider == null)
            {
                Debug.LogWarning("null collider");
                continue;
            }

            Physics2D.IgnoreCollision(thisObjectCollider, collider);
        }
    }
}
