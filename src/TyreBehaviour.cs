/*
 * Drives and tracks one wheel of a car and reports to the CarBehavior on its parent. Callers set a
 * target angular velocity with SetVelocity; Update applies it and then clears it, so driving needs
 * a fresh SetVelocity every frame. Collisions and triggers tell the car when the tyre touches or
 * leaves ground, detached parts or props, and when it enters or leaves water. An optional dust
 * emitter created by InitTyreDust follows the tyre's bottom and puffs in the direction of travel.
 * BreakJoint detaches the tyre and retags it so that other tyres treat it as ground.
 */
using UnityEngine;
using UnityEngine.Networking;

public class TyreBehaviour : MonoBehaviour
{
    public WheelJoint2D wheelJoint;
    public bool addWheelJointAutomatically = true;
    public bool useCustomSuspensionAngle;
    public float customSuspensionAngle = 90f;

    private CarBehavior _carScript;
    private GameObject _myGameobject;
    private int _waterLayer;
    private bool _onGround;
    private Transform _transform;
    private Rigidbody2D _rigidBody2D;
    private ParticleSystem _particleSystem;
    private ParticleSystem.EmissionModule _emission;
    private float _radius;
    private float _givenVelocity;

    /// <summary>
    /// Euler rotations that point the dust emitter for rightward or leftward travel.
    /// </summary>
    private static Vector3 smokeEmitterRightRotation = new Vector3(330, 90, 270);
    private static Vector3 smokeEmitterLeftRotation = new Vector3(330, -90, 90);

    private void Awake()
    {
        _waterLayer = LayerMask.NameToLayer("Water");
        _transform = transform;
        // Collider radius, used to place dust at the tyre's bottom and to scale the emitter.
        _radius = _transform.GetComponent<CircleCollider2D>().radius;
        _carScript = transform.parent.GetComponent<CarBehavior>();
        _myGameobject = gameObject;
        _rigidBody2D = GetComponent<Rigidbody2D>();
    }

    private void Start()
    {
        if (useCustomSuspensionAngle && wheelJoint != null)
        {
            JointSuspension2D suspension = wheelJoint.suspension;
            // A mirrored tyre (negative x scale) gets the supplementary angle, e.g. 60 becomes
            // 120; the field keeps the flipped value afterwards.
            if (_transform.localScale.x < 0)
                customSuspensionAngle = 180 - customSuspensionAngle;
            suspension.angle = customSuspensionAngle;
            wheelJoint.suspension = suspension;
        }
    }

    private void Update()
    {
        HandleVelocity(_givenVelocity);

        //particle system
        if (_particleSystem != null)
        {
            if (_onGround)
            {
                _particleSystem.transform.position = new Vector2(_transform.position.x, _transform.position.y - _radius);
                // Clients take the dust direction from the negated car input; the server uses the
                // velocity given this frame.
                if (!NetworkServer.active)
                    HandleTyreSmokeEmission(-_carScript.Input);
                else
                    HandleTyreSmokeEmission(_givenVelocity);
            }
            else
            {
                HandleTyreSmokeEmission(0);
            }
        }

        // Cleared after use, so the tyre is not driven next frame unless SetVelocity is called
        // again.
        _givenVelocity = 0;
    }

    private void OnDestroy()
    {
        // The emitter is instantiated without a parent, so it is destroyed here together with the
        // tyre.
        if (_particleSystem != null)
            Destroy(_particleSystem.gameObject);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        GameObject collidingObject = collision.gameObject;
        Transform carTransform = collidingObject.transform.parent;

        if (collidingObject.CompareTag("Ground") || collidingObject.CompareTag("DetachedPart") || collidingObject.CompareTag("Prop"))
        {
            _carScript.TyreTouchedGround(_myGameobject);
            _onGround = true;
        }
        else if (carTransform != null && carTransform.tag.Equals("Car"))
        {
            CarBehavior otherCar = carTransform.GetComponent<CarBehavior>();
            if (otherCar != null && otherCar.GetPlayer() != _carScript.GetPlayer())
            {
                var collidingRigidbody2D = collidingObject.GetComponent<Rigidbody2D>();
                var relativeVelocity = (collidingRigidbody2D.velocity - _rigidBody2D.velocity);
                // The attack force is squared relative speed times combined mass. E.g. relative
                // speed 10 and masses 2 and 3 give 100 × 5 = 500, which is compared against 60000
                // times the car's total mass.
                var sqrRelativeVelocity = relativeVelocity.magnitude * relativeVelocity.magnitude;
                var mass = collidingRigidbody2D.mass + _rigidBody2D.mass;
                var forceOfAttack = sqrRelativeVelocity * mass;

                if (forceOfAttack > 60000 * _carScript.totalMass)
                {
                    if (Random.Range(0f, 1f) < 0.25f)
                    {
                    }
                }
            }
        }
    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Ground") || collision.gameObject.CompareTag("DetachedPart") || collision.gameObject.CompareTag("Prop"))
        {
            _carScript.TyreLeftGround(_myGameobject);
            _onGround = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == _waterLayer)
        {
            _carScript.TyreEnteredWater(_myGameobject);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == _waterLayer)
        {
            _carScript.TyreExitedWater(_myGameobject);
        }
    }

    public void InitTyreDust(GameObject particleSystem)
    {
        _particleSystem = Instantiate(particleSystem).GetComponent<ParticleSystem>();
        _emission = _particleSystem.emission;
        // Emission starts off; HandleTyreSmokeEmission switches it every frame.
        _emission.enabled = false;
        // The emitter is scaled against a radius of 5; e.g. radius 2.5 gives ratio 0.5, which
        // halves the emission rate, start speed and start size.
        float ratio = _radius / 5.0f;
        _particleSystem.emissionRate *= ratio;
        _particleSystem.startSpeed *= ratio;
        _particleSystem.startSize *= ratio;
    }

    public void SetVelocity(float velocity)
    {
        _givenVelocity = velocity;
    }

    private void HandleVelocity(float velocity)
    {
        // Zero means no drive this frame, so physics keeps the wheel's current spin instead of
        // forcing it to 0.
        if (_givenVelocity == 0) return;
        _rigidBody2D.angularVelocity = velocity;
    }

    public void BreakJoint()
    {
        // Tyres tagged InvisibleTyre never detach, and no tyre detaches in Football mode.
        if (!gameObject.CompareTag("InvisibleTyre") && (SingletonBase<GameManager>.Instance.matchSettings.gameMode != Utils.GameMode.Football))
        {
            _carScript.RemoveTyre(this);

            // The DetachedPart tag makes other tyres count this one as ground in their collision
            // handlers.
            gameObject.tag = "DetachedPart";
            GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;
            // Continuous detection lasts two seconds after detaching; then
            // ToggleCollisionDetectionMode, called by name, sets Discrete again.
            Invoke("ToggleCollisionDetectionMode", 2);
            SingletonBase<GameManager>.Instance.EveryplayManager.metadata.wheelsLost++;
        }
    }

    private void HandleTyreSmokeEmission(float velocity)
    {
        // Negative velocity points the emitter left, positive points it right, and zero turns
        // emission off.
        if (velocity < 0)
        {
            _particleSystem.transform.eulerAngles = smokeEmitterLeftRotation;
            _emission.enabled = true;
        }
        else if (velocity > 0)
        {
            _particleSystem.transform.eulerAngles = smokeEmitterRightRotation;
            _emission.enabled = true;
        }
        else
        {
            _emission.enabled = false;
        }
    }

    private void ToggleCollisionDetectionMode()
    {
        GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Discrete;
    }
}
