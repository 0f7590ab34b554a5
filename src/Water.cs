using UnityEngine;
using System.Collections;
using Utils;

/// <summary>
/// Trigger zone that damps objects inside the liquid and plays a pooled splash when they enter.
/// </summary>
public class Water : MonoBehaviour {

    public GameObject splashParticleSystemWater;
    public GameObject splashParticleSystemAcid;
    public GameObject splashParticleSystemPumpkinjuice;
    public GameObject splashParticleSystemLava;

    private float _surfacePos;
    private DynamicGameObjectPool _splashPool;

    private ParticleSystemWrapper _particleSystemWrapper;

    private GameObject _selectedParticleSystem;

    private LayerMask _floatingVehicleLayer;

    public float maxSplashIntensity = 2.0f;                            // Upper limit for the splash intensity
    public float minSplashIntensity = 0.4f;                            // Lower limit for the splash intensity

    float velocityFactor = 0.9f;                            // Factor the velocity is multiplied with while in the water
    float angularDragInWater = 10.0f;                        // Rotation resistance
    float defaultAngularDrag = 0.05f;

    void Awake() {
        GameObject splash = new GameObject();
        ParticleSystemWrapper splashPoolObject = splash.AddComponent<ParticleSystemWrapper>();
        // The empty splash object serves as the template that the pool clones.
        _splashPool = new DynamicGameObjectPool(splash, 4, 2, transform);

        splashPoolObject.transform.parent = transform;

        // This holds a layer index, not a bit mask, so it is compared directly with
        // GameObject.layer.
        _floatingVehicleLayer = LayerMask.NameToLayer("FloatingVehicle");
    }

    void Start() {
        Arena arena = FindObjectOfType<Arena>();

        switch (arena.suddenDeathWaterType)
        {
            case SuddenDeathWater.WaterType.Water:
                _selectedParticleSystem = splashParticleSystemWater;
                break;
            case SuddenDeathWater.WaterType.Acid:
                _selectedParticleSystem = splashParticleSystemAcid;
                break;
            case SuddenDeathWater.WaterType.PumpkinJuice:
                _selectedParticleSystem = splashParticleSystemPumpkinjuice;
                break;
            case SuddenDeathWater.WaterType.Lava:
                _selectedParticleSystem = splashParticleSystemLava;
                break;
            default:
                _selectedParticleSystem = splashParticleSystemWater;
                break;
        }
    }

    // Callback when an object colliders with this sensor
    void OnTriggerEnter2D(Collider2D other) {
        // Got the rigidbody of the object that collided with us
        Rigidbody2D otherRigidbody = other.gameObject.GetComponent<Rigidbody2D>();

        if (otherRigidbody != null)
        {
            // Set the angular drag of the other object (rotation resistance)
            otherRigidbody.angularDrag = angularDragInWater;

            // Calculate the energy by multiplying mass with velocity
            float energy = otherRigidbody.velocity.magnitude * otherRigidbody.mass;
            // The intensity is scaled momentum, clamped to the min and max limits. For example,
            // speed 10 times mass 5 gives 50 times 0.02, or 1.0.
            energy = 0.02f * energy;

            // Adjust the splash to the min and max values
            if (energy < minSplashIntensity)
            {
                energy = minSplashIntensity;
            }
            else if (energy > maxSplashIntensity)
            {
                energy = maxSplashIntensity;
            }

            // Play the effect
            if (other.gameObject.layer != _floatingVehicleLayer)
            {
                StartCoroutine(PlaySplashEffect(new Vector3(otherRigidbody.position.x, otherRigidbody.position.y), energy));
            }
        }
    }

    // Callback when an object exits this sensor
    void OnTriggerExit2D(Collider2D other)
    {
        Rigidbody2D otherRigidbody = other.gameObject.GetComponent<Rigidbody2D>();

        if (otherRigidbody != null)
        {
            // Reset the angular drag
            otherRigidbody.angularDrag = defaultAngularDrag;
        }
    }

    // Callback when an object is inside this sensor
    void OnTriggerStay2D(Collider2D other)
    {
        Rigidbody2D otherRigidbody = other.gameObject.GetComponent<Rigidbody2D>();

        if (otherRigidbody != null)
        {
            // Apply some friction by reducing the velocity
            otherRigidbody.velocity = new Vector2(otherRigidbody.velocity.x * velocityFactor, otherRigidbody.velocity.y * velocityFactor);
        }
    }

    // Create the splash effect and show it
    IEnumerator PlaySplashEffect(Vector3 position, float intensity)
    {
        while (_selectedParticleSystem == null) yield return 0;
        // Retrieve a splash object
        GameObject splash = _splashPool.AcquireObject();
        ParticleSystemWrapper splashWrapper = splash.GetComponent<ParticleSystemWrapper>();

        // Initialise the particle system
        splashWrapper.Init(_selectedParticleSystem, true, 90.0f, true, position.y, intensity);

        // Let it splash
        splashWrapper.Emit(position);

        // Wait till the splash is finished
        while (splashWrapper.IsPlaying)
        {
            yield return 0;
        }

        // Release the object from the pool
        splash.SetActive(false);
    }
}
