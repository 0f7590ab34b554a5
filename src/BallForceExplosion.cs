/*
 * Applies the same upward-tilted radial impulse as the regular ball explosion, but without the
 * sound or the exploded-mines counter. It spawns the effect, pushes every Rigidbody2D inside
 * explosionRadius and may break nearby tyre joints.
 */
using UnityEngine;

public class BallForceExplosion : MonoBehaviour
{
    public GameObject explosionPrefab;
    public float explosionRadius;

    public void ForceExplode(float explosionForce)
    {
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);

        var explosionPosition = transform.position;
        var colliders = Physics2D.OverlapCircleAll(explosionPosition, explosionRadius);

        foreach (Collider2D hit in colliders)
        {
            var rb = hit.GetComponent<Rigidbody2D>();

            if (rb != null)
            {
                Vector2 distance = rb.position - (Vector2)transform.position;

                float distanceToExplosion = distance.magnitude;
                distance = new Vector2(distance.x, distance.y + 40f);
                distance = distance.normalized * distanceToExplosion;

                // Distances under 50 are replaced by 20, so a body 30 away and one 49 away get the
                // same push, while one at 100 gets a fifth of that.
                float distanceClamped = (distance.magnitude < 50f) ? 20f : distance.magnitude;

                float forceAmount = explosionForce * rb.mass / (Time.fixedDeltaTime / Utils.GlobalConstants.FixedDeltaTime) / distanceClamped;

                Vector2 pushValue = distance.normalized * forceAmount;

                rb.AddForce(pushValue, ForceMode2D.Impulse);

                if (rb.name.StartsWith("Tyre"))
                {
                    // Random.Range with ints excludes the max, so 0..9 gives one chance in ten.
                    // The check below uses the original distance, because the rescale above kept
                    // the length.
                    if (UnityEngine.Random.Range(0, 10) == 0) // 10% chance to break
                    {
                        if (distance.magnitude < 50)
                        {
                            TyreBehaviour tyre = rb.GetComponent<TyreBehaviour>();
                            if (tyre != null)
                            {
                                tyre.BreakJoint();
                            }
                        }
                    }
                }
            }
        }

        Debug.Log("Ball Froce Exploded");
    }
}
