/*
 * Armed by its first collision with anything not tagged Ground or DriveableSurface, a mine shows
 * its blinker, beeps every beepInterval seconds and explodes after fuseLength seconds. On the
 * server, that collision also tells every client player to arm the same mine by its netId. The
 * explosion spawns an effect, plays a sound, counts the blast and applies an upward, outward
 * impulse to every nearby Rigidbody2D, possibly breaking close tyre joints.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Mine : MonoBehaviour {
    public GameObject blinkerObj;
    public GameObject explosionPrefab;
    public float explosionForce;
    public float explosionRadius;
    public float beepInterval;
    public float fuseLength;

    private Transform _transform;
    private bool _triggered;
    private bool _exploded;

    private float _beepTimer;
    private float _fuseTimer;

    void Awake()
    {
        _transform = transform;
        // Both countdowns start from the inspector values and run only once triggered, so
        // fuseLength is measured from the arming collision.
        _beepTimer = beepInterval;
        _fuseTimer = fuseLength;
    }

    void Update()
    {
        if (_triggered && !_exploded)
        {
            _beepTimer -= Time.deltaTime;
            _fuseTimer -= Time.deltaTime;
            if (_beepTimer <= 0f)
            {
                SingletonBase<AudioManager>.Instance.FXPlayOneShot("mine_beep", 0.7f, 1);
                // The timer is reset rather than reduced by the overshoot, so there is at most one
                // beep per frame.
                _beepTimer = beepInterval;
            }

            if (_fuseTimer <= 0f)
            {
                Explode();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        if (_triggered)
        {
            return;
        }

        var obj = collision.gameObject;
        // Contacts with ground or driveable surfaces never arm the mine.
        if (obj.tag.Equals("Ground")) return;
        if (obj.tag.Equals("DriveableSurface")) return;

        // Trigger clientside
        if (NetworkServer.active)
        {
            var netID = gameObject.GetComponent<NetworkIdentity>();

            if (netID != null)
            {
                MyNetworkManager.ClientPlayers.ForEach(x => x.RpcTriggerMine(netID.netId));
            }

            Trigger();
        }
        else
        {
            Trigger();
        }
    }

    public bool IsTriggered
    {
        get { return _triggered; }
    }

    public void Trigger()
    {
        blinkerObj.SetActive(true);
        _triggered = true;

        Debug.Log("Mine Triggered");
    }

    private void Explode()
    {
        var particle = Instantiate(explosionPrefab, _transform.position, Quaternion.identity);
        // Parented to the mine's parent, so the effect outlives the mine, which is destroyed just
        // below.
        particle.transform.parent = _transform.parent;
        SingletonBase<AudioManager>.Instance.FXPlayOneShot("mine_explosion3", 1f, Random.Range(0.7f, 1f));
        // Destroy is deferred to the end of the frame, so the rest of this method can still use
        // _transform, and _exploded stops Update from calling Explode again before then.
        Destroy(gameObject);
        _exploded = true;

        SingletonBase<GameManager>.Instance.EveryplayManager.metadata.minesExploded++;

        var explosionPosition = _transform.position;
        var colliders = Physics2D.OverlapCircleAll(explosionPosition, explosionRadius);

        foreach (Collider2D hit in colliders)
        {
            var rb = hit.GetComponent<Rigidbody2D>();

            if (rb != null)
            {
                Vector2 distance = rb.position - (Vector2)_transform.position;

                float distanceToExplosion = distance.magnitude;
                distance = new Vector2(distance.x, distance.y + 40f);
                distance = distance.normalized * distanceToExplosion;

                // Within 50 units the push uses a fixed divisor of 20. For example, offset (30, 0)
                // is tilted to (18, 24), length 30, so it gets explosionForce × mass / 20 when
                // fixedDeltaTime matches the global constant.
                float distanceClamped = (distance.magnitude < 50f) ? 20f : distance.magnitude;

                float forceAmount = explosionForce * rb.mass / (Time.fixedDeltaTime / Utils.GlobalConstants.FixedDeltaTime) / distanceClamped;

                Vector2 pushValue = distance.normalized * forceAmount;

                rb.AddForce(pushValue, ForceMode2D.Impulse);

                if (rb.name.StartsWith("Tyre"))
                {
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

        Debug.Log("Mine Exploded");
    }
}
