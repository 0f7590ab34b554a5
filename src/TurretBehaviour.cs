/*
 * Fires a car's turret on the server or in offline play, and can also steer the gun toward the
 * current ball. Awake turns the component off on a pure client. Start picks blue or red bullet and
 * impact-smoke pools from the sign of the turret's x scale, loading the red prefabs from Resources
 * by swapping "Blue" for "Red" in the blue prefab names. Start then launches a firing coroutine
 * and, with autoAim, an aiming coroutine, and both loop while the parent CarBehavior is alive.
 * Each shot applies recoil to the parent body and takes a bullet from the pool. It sets the
 * bullet's position and velocity, spawns it on the network when a server is running, and then
 * raises OnTurretShoot.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;

using Utils;

public class TurretBehaviour : MonoBehaviour
{
    public delegate void DoOnTurretShoot();
    /// <summary>
    /// Starts with an empty delegate, so invoking it needs no subscriber.
    /// </summary>
    public event DoOnTurretShoot OnTurretShoot = delegate { };

    public GameObject blueBulletPrefab;
    public GameObject blueBulletImpactSmokePrefab;
    public ParticleSystem turretSmoke;
    public GameObject bulletSmokePrefab;
    public float bulletVelocity;
    public string cannonSoundName;
    public float initialDelay = 1f;
    public float timeBetweenShots = 0.5f;
    public float recoilForce;
    public bool randomizeFireDir;
    public Transform[] randomFireDirections;
    public bool autoAim;
    public Rigidbody2D gun;

    private DynamicGameObjectPool _bulletPool;
    private DynamicGameObjectPool _bulletSmokePool;
    public DynamicGameObjectPool _bulletImpactSmokePool;
    private Transform _transform;
    private CarBehavior _carBehavior;
    private Rigidbody2D _parentRigidBody2D;

    private void Awake()
    {
        // A client that is not also the server disables this component and skips caching
        // references, so it never fires.
        if (NetworkClient.active && !NetworkServer.active)
        {
            enabled = false;
            return;
        }
        _transform = GetComponent<Transform>();
        _carBehavior = gameObject.GetComponentInParent<CarBehavior>();
        _parentRigidBody2D = GetComponentInParent<Rigidbody2D>();
    }

    private void Start()
    {
        GameObject myParent = GetComponentInParent<CarBehavior>().gameObject;
        // A positive x scale marks the blue side; a mirrored turret (negative x) is treated as
        // red.
        if (_transform.localScale.x > 0)
        {
            // is car blue
            if (SingletonBase<GameManager>.Instance.selectedGameMode == GameMode.Multiplayer)
            {
            }

            // The blue bullet pool holds 10 against 5 for red. The bullet pool gets the turret's
            // transform and the impact-smoke pool gets the car's.
            _bulletPool = new DynamicGameObjectPool(blueBulletPrefab, 10, 1, _transform);
            _bulletImpactSmokePool = new DynamicGameObjectPool(blueBulletImpactSmokePrefab, 5, 1, myParent.transform);
        }
        else
        {
            // is  car red
            string redBullet = blueBulletPrefab.name.Replace("Blue", "Red");
            // E.g. a blue prefab named "BlueBullet" becomes "Car Prefab Parts/RedBullet", so the
            // red prefab must exist at that path under a Resources folder.
            GameObject redBulletPrefab = Resources.Load<GameObject>("Car Prefab Parts/" + redBullet);

            if (SingletonBase<GameManager>.Instance.selectedGameMode == GameMode.Multiplayer)
            {
            }

            _bulletPool = new DynamicGameObjectPool(redBulletPrefab, 5, 1, _transform);

            string redImpactBullet = blueBulletImpactSmokePrefab.name.Replace("Blue", "Red");
            GameObject redImpactBulletPrefab = Resources.Load<GameObject>("Car Prefab Parts/" + redImpactBullet);
            _bulletImpactSmokePool = new DynamicGameObjectPool(redImpactBulletPrefab, 5, 1, myParent.transform);
        }

        StartCoroutine(FireBullet());

        if (autoAim)
            StartCoroutine(AutoAim(_transform.localScale.x > 0));
    }

    private IEnumerator FireBullet()
    {
        // The random extra second staggers the first shots of different turrets.
        yield return new WaitForSeconds(initialDelay + Random.Range(0f, 1f));
        while (_carBehavior.alive)
        {
            // The impulse is opposite the firing direction; localScale.x flips transform.right, so
            // a mirrored turret recoils the other way.
            _parentRigidBody2D.AddForce(-(_transform.localScale.x * _transform.right) * recoilForce, ForceMode2D.Impulse);
            if (turretSmoke != null)
            {
                turretSmoke.Play();
            }

            var bullet = _bulletPool.AcquireObject();
            var bulletBehaviour = bullet.GetComponent<BulletBehaviour>();
            bulletBehaviour.owner = _carBehavior;

            Vector3 velocity;
            if (randomizeFireDir)
            {
                // randomFireDirections must not be empty when randomizeFireDir is set. The integer
                // Random.Range excludes its upper bound, so any entry can be picked.
                var fireDirTransform = randomFireDirections[Random.Range(0, randomFireDirections.Length)];

                bullet.transform.position = fireDirTransform.position;
                // This branch adds the car body's velocity so the bullet carries the car's motion;
                // the straight branch below does not add it.
                velocity = fireDirTransform.localScale.x * fireDirTransform.right * bulletVelocity + new Vector3(_parentRigidBody2D.velocity.x, _parentRigidBody2D.velocity.y, 0);
                bulletBehaviour.SetBulletVelocity(velocity);
            }
            else
            {
                bullet.transform.position = _transform.position;
                velocity = _transform.localScale.x * _transform.right * bulletVelocity;
                bulletBehaviour.SetBulletVelocity(velocity);
            }

            if (!GameManager.Instance.matchSettings.demoMode)
                AudioManager.Instance.FXPlayOneShot(cannonSoundName);

            if (NetworkServer.active)
            {
                // The bullet's initial pose and velocity are stored on it before Spawn.
                bulletBehaviour.originalPosition = bullet.transform.position;
                bulletBehaviour.originalRotation = bullet.transform.rotation.z;
                bulletBehaviour.originalVelocity = velocity;
                // The bullet's asset id is registered as a hash parsed from the blue or red prefab
                // name, and then the bullet is spawned to clients.
                ClientScene.RegisterPrefab(bullet, NetworkHash128.Parse(_transform.localScale.x > 0 ? blueBulletPrefab.name : blueBulletPrefab.name.Replace("Blue", "Red")));
                NetworkServer.Spawn(bullet);
            }

            if (OnTurretShoot != null)
            {
                OnTurretShoot.Invoke();
            }

            // The gap between shots is timeBetweenShots plus up to one random second; e.g. 0.5
            // gives a gap of 0.5 to 1.5 s.
            yield return new WaitForSeconds(timeBetweenShots + Random.Range(0f, 1f));
        }
    }

    /// <summary>
    /// Every 0.1 s, turns the gun by a step whose size depends on how far the ball lies above or
    /// below the gun's aim line at the ball's x.
    /// </summary>
    private IEnumerator AutoAim(bool isBlueCar)
    {
        bool debugOn = false;
        yield return new WaitForSeconds(initialDelay);

        while (_carBehavior.alive)
        {
            if (ScoreCounter.currentBall != null)
            {
                Vector2 pointA = gun.transform.position;
                float rotation = gun.rotation;
                var x1 = pointA.x;
                var y1 = pointA.y;

                var x2 = ScoreCounter.currentBall.transform.position.x;
                var y2 = ScoreCounter.currentBall.transform.position.y;

                var deg = Mathf.Deg2Rad * rotation;
                // Unit direction of the gun's rotation, reversed for red so it points the way that
                // turret faces.
                Vector2 dir = new Vector2(Mathf.Cos(deg), Mathf.Sin(deg));
                if (debugOn) dir *= 500;
                if (!isBlueCar) dir *= -1;

                // The two minus signs cancel, so this is dir.y / dir.x, the slope of the aim line;
                // newY is the line's height at the ball's x.
                var slope = -(dir.y / -dir.x);
                var newY = (slope * (x2 - x1)) + y1;

                float rotateThisMuch = 0;
                var diff = Mathf.Abs(y2 - newY);
                // The step shrinks with the gap: over 32 units turns 32 degrees, over 16 turns 16,
                // over 8 turns 8, over 4 turns 4, and otherwise 1, with the sign toward the ball.
                // E.g. gun at (0,0) aimed at 45° and ball at (10,30): slope 1, newY 10, gap 20, so
                // +16.
                if (diff > 32)
                {
                    if (y2 > newY)
                        rotateThisMuch = 32;
                    else
                        rotateThisMuch = -32;
                }
                else if (diff > 16)
                {
                    if (y2 > newY)
                        rotateThisMuch = 16;
                    else
                        rotateThisMuch = -16;
                }
                else if (diff > 8)
                {
                    if (y2 > newY)
                        rotateThisMuch = 8;
                    else
                        rotateThisMuch = -8;
                }
                else if (diff > 4)
                {
                    if (y2 > newY)
                        rotateThisMuch = 4;
                    else
                        rotateThisMuch = -4;
                }
                else
                {
                    if (y2 > newY)
                        rotateThisMuch = 1;
                    else
                        rotateThisMuch = -1;
                }

                if (!isBlueCar) rotateThisMuch *= -1;

                gun.rotation += rotateThisMuch;
            }

            yield return new WaitForSeconds(0.1f);
        }
    }
}
