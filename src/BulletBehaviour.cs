using UnityEngine;
using UnityEngine.Networking;


public class BulletBehaviour : NetworkBehaviour
{
    /// <summary>
    /// Synced values are set on the server and read in Start, so they must be set before the object
    /// spawns on clients.
    /// </summary>
    [SyncVar] public Vector3 originalPosition;
    [SyncVar] public float originalRotation;
    [SyncVar] public Vector3 originalVelocity;
    // Direction of bullet
    private Vector2 _dir;
    //particle system
    private ParticleSystem _particleSystem;

    //The amount of time this bullet has been alive
    private float _alive;

    //if a bullet hits a collider should it automatically destroy itself?
    public bool destroyOnCollision = true;

    //the amount of time that needs to pass for the bullet to destroy itself
    private float _lifeSpan = 10.0f;

    //the amount of force to be applied when the bullet collides with another the bullets target.
    public float impactForce = 250000.0f;

    public CarBehavior owner;

    // Use this for initialization
    void Awake()
    {
        _particleSystem = GetComponentInChildren<ParticleSystem>();
    }

    void Start()
    {
        // Runs on every client, including a host, and places and aims the bullet from the synced
        // values.
        if (NetworkClient.active)
        {
            transform.position = originalPosition;
            var rotation = transform.rotation.eulerAngles;
            rotation.Set(transform.rotation.x, transform.rotation.y, originalRotation);
            SetBulletVelocity(originalVelocity);
        }
    }

    /// <summary>
    /// The facing comes from the velocity, so (0, 5) gives 90 degrees and (-3, 0) gives 180
    /// degrees.
    /// </summary>
    public void SetBulletVelocity(Vector3 velocity)
    {
        var position = transform.position;
        var target = position + velocity;
        var delta = target - position;
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);

        // set initial velocity
        var rigidbody2d = GetComponent<Rigidbody2D>();
        // The direction is cached here, so impacts push along the launch direction even if the
        // bullet is later deflected.
        rigidbody2d.velocity = velocity;
        // get direction of velocity
        _dir = rigidbody2d.velocity.normalized;
    }

    // Update is called once per frame
    void Update()
    {
        //update how long this bullet has been alive
        _alive += Time.deltaTime;

        //if we've reached our life span then reset all the bullets properties
        if (_alive >= _lifeSpan)
        {
            Debug.Log("lifespan ended");
            //reset rotation
            gameObject.transform.localRotation = Quaternion.identity;
            //stop velocity
            gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            _alive = 0.0f;
            DisableBullet();
        }
        else
        {
            var velocity = gameObject.GetComponent<Rigidbody2D>().velocity;
            // rotate according to velocity
            if (velocity != Vector2.zero)
            {
                float angle = Mathf.Atan2(velocity.y, velocity.x) * Mathf.Rad2Deg;
                transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
            }
        }
    }

    //if a bullet hits a collider apply an impact force to it!
    void OnCollisionEnter2D(Collision2D other)
    {
        var velocity = GetComponent<Rigidbody2D>().velocity.normalized;

        // dust!
        var turretParent = GetComponentInParent<TurretBehaviour>();
        // The dust effect only plays when the bullet sits under a turret that owns the smoke pool.
        if (turretParent != null)
        {
            var fx = turretParent._bulletImpactSmokePool.AcquireObject();
            fx.transform.position = transform.position;
            fx.transform.rotation = Quaternion.Euler(-1.0f * _dir.x, 0, -1.0f * _dir.y);
            fx.transform.LookAt(transform.parent.position);
            fx.GetComponent<ImpactSmokeBehaviour>().PlayImpactSmokeAnimation();
        }

        if (destroyOnCollision)
        {
            //if the collider has a rigidbody apply and impact force to the collider
            // Make sure the collided object has a rigidbody or it will be ignored!
            if (other.rigidbody != null)
            {
                // _dir is a unit vector, so the impulse always has the full impactForce of 250000,
                // whatever the bullet's speed.
                other.rigidbody.AddForce(_dir * impactForce, ForceMode2D.Impulse);
            }
            
            //reset rotation
            gameObject.transform.localRotation = Quaternion.identity;
            //stop velocity
            gameObject.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            DisableBullet();
        }
    }

    private void DisableBullet()
    {
        // A host unspawns the bullet for all clients and a pure client destroys its own copy. A
        // server with no client only deactivates it.
        if (NetworkClient.active)
        {
            if (NetworkServer.active)
            {
                NetworkServer.UnSpawn(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
        // The timer is cleared so a reactivated bullet gets a full lifespan.
        _alive = 0;
        gameObject.SetActive(false);
    }
}
