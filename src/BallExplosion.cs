/*
 * Blows up the ball: spawns the effect, plays a sound, bumps the shared minesExploded count and
 * applies an impulse to every Rigidbody2D within explosionRadius, pushing it away from the ball.
 * Bodies whose names start with "Tyre" and that lie within 50 units also have a one-in-ten chance
 * of BreakJoint.
 */
using UnityEngine;

public class BallExplosion : MonoBehaviour
{
    public GameObject explosionPrefab;
    public float explosionRadius;

    public void Explode(float explosionForce)
    {
        Instantiate(explosionPrefab, transform.position, Quaternion.identity);

        SingletonBase<AudioManager>.Instance.FXPlayOneShot("BallExplo");

        SingletonBase<GameManager>.Instance.EveryplayManager.metadata.minesExploded++;

        var explosionPosition = transform.position;
        var colliders = Physics2D.OverlapCircleAll(explosionPosition, explosionRadius);

        foreach (Collider2D hit in colliders)
        {
            var rb = hit.GetComponent<Rigidbody2D>();

            if (rb != null)
            {
                Vector2 distance = rb.position - (Vector2)transform.position;

                float distanceToExplosion = distance.magnitude;
                // Adding 40 to y tilts the push upward, and rescaling keeps the original length:
                // an offset of (30, 0) becomes (18, 24), still 30 long. A body exactly at the
                // centre gets a zero vector and no push.
                distance = new Vector2(distance.x, distance.y + 40f);
                distance = distance.normalized * distanceToExplosion;

                float distanceClamped = (distance.magnitude < 50f) ? 20f : distance.magnitude;
                
                // Bodies closer than 50 use a fixed divisor of 20, and farther ones fall off as
                // 1/distance. The force scales with mass and is divided by the ratio of
                // fixedDeltaTime to the global constant.
                float forceAmount = explosionForce * rb.mass / (Time.fixedDeltaTime / Utils.GlobalConstants.FixedDeltaTime) / distanceClamped;

                Vector2 pushValue = distance.normalized * forceAmount;

                rb.AddForce(pushValue, ForceMode2D.Impulse);
                
                if (rb.name.StartsWith("Tyre"))
                {
                    if (UnityEngine.Random.Range(0, 10) == 0) // 10% chance to break
                    {
                        if (distance.magnitude <50)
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

        Debug.Log("Ball Exploded with a force of: " + explosionForce);
    }
}
