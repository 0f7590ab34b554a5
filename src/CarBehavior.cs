using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// Root of a car prefab (Resources/Cars/Car{id}, tagged "Car"). Holds the car's catalogue data, gives
/// the car a controller for its driver and each frame turns the controller's throttle and jump into
/// tyre spin, turning in the air and jumps. Its parts are direct children: the body (BodyBehaviour),
/// the tyres (TyreBehaviour) and the helmet (HelmetBehavior). Player 2's car is mirrored part by part.
/// </summary>
public class CarBehavior : MonoBehaviour
{
    // Catalogue data
    public int id;
    /// <summary>Small cars have low values; the CPU's car pick and its tactics compare it.</summary>
    public int size;
    public int defaultHelmet;
    public CarUnlockType unlockedBy;
    public LevelTheme theme;
    public string nameKey;
    public string localizationKey;
    public bool isWaterVehicle;

    // Handling
    /// <summary>Tyre spin at full throttle, in degrees per second.</summary>
    public float tyreSpeed = 1500f;
    /// <summary>Torque that turns the body at full throttle while the car is in the air.</summary>
    public float airTorque = 20000f;
    /// <summary>Speed a jump adds to every part of the car, along the body's up.</summary>
    public float jumpSpeed = 300f;
    /// <summary>Dust prefab for the tyres; none when unset.</summary>
    public GameObject tyreDust;

    /// <summary>Cleared when the helmet is hit; a dead car no longer drives.</summary>
    public bool alive = true;

    public Rigidbody2D Body { get; private set; }
    public Rigidbody2D Helmet { get; private set; }
    public bool AIControlled { get; private set; }
    /// <summary>This frame's throttle from the controller, -1 to 1; positive drives to the left.</summary>
    public float Input { get; private set; }
    public float totalMass { get; private set; }

    private int _player;
    private ICarController _controller;
    private GameUI _gameUI;
    private HelmetBehavior _helmet;
    private JumpController _jumpController;
    private List<TyreBehaviour> _tyres;
    private List<Rigidbody2D> _parts;
    // Contacts per tyre, as a tyre can touch several ground colliders at once.
    private Dictionary<GameObject, int> _tyreGroundContacts = new Dictionary<GameObject, int>();
    private HashSet<GameObject> _tyresInWater = new HashSet<GameObject>();
    private bool _bodyInWater;
    private bool _jumpHeld;

    private void Awake()
    {
        Body = GetComponentInChildren<BodyBehaviour>().GetComponent<Rigidbody2D>();
        _helmet = GetComponentInChildren<HelmetBehavior>();
        Helmet = _helmet.GetComponent<Rigidbody2D>();
        _jumpController = GetComponentInChildren<JumpController>(true);
        _tyres = new List<TyreBehaviour>(GetComponentsInChildren<TyreBehaviour>());
        _parts = new List<Rigidbody2D>(GetComponentsInChildren<Rigidbody2D>());

        foreach (Rigidbody2D part in _parts)
            totalMass += part.mass;
    }

    private void Start()
    {
        _gameUI = FindObjectOfType<GameUI>();

        if (tyreDust != null)
        {
            foreach (TyreBehaviour tyre in _tyres)
                tyre.InitTyreDust(tyreDust);
        }
    }

    private void OnDestroy()
    {
        // The CPU controllers listen to the scene's car events until they are released.
        if (_controller != null)
            _controller.Destroy();
    }

    /// <summary>
    /// Sets up a car the scene has just spawned: its side, colour and helmet, then its controller
    /// (online input when a Multiplayer is given, else the CPU or the local player).
    /// </summary>
    public void InitCar(int player, int helmet, bool ai, Multiplayer multiplayer)
    {
        AIControlled = ai;
        SetPlayer(player, helmet, player == 1 ? 2 : 1);

        if (multiplayer != null)
        {
            Multiplayer = multiplayer;
        }
        else if (ai)
        {
            BaseScene scene = FindObjectOfType<BaseScene>();
            string levelType = scene.mapScript.aiLevelType;
            if (GameManager.Instance.matchSettings.gameMode == GameMode.Football)
                _controller = new AIFootballController(gameObject, scene.cars, levelType);
            else
                _controller = new AIController(gameObject, scene.cars, levelType);
        }
        else
        {
            _controller = new HumanController(player);
        }
    }

    /// <summary>
    /// Player 1 drives the car as built, facing right, in blue; any other player's car is mirrored to
    /// face left and wears red. The car itself has no use for the opponent's number.
    /// </summary>
    public void SetPlayer(int player, int helmet, int opponent)
    {
        _player = player;

        if (player != 1)
        {
            // Each part is flipped on its own, as the part scripts read the sign of their own x scale.
            foreach (Transform part in transform)
            {
                Vector3 position = part.localPosition;
                Vector3 scale = part.localScale;
                part.localPosition = new Vector3(-position.x, position.y, position.z);
                part.localScale = new Vector3(-scale.x, scale.y, scale.z);
                part.localRotation = Quaternion.Euler(0f, 0f, -part.localEulerAngles.z);
            }
        }

        ConnectParts();

        // A helmet part with its own id always wears that helmet; helmet 0 is a random basic one.
        int helmetId = _helmet.helmetID != -1 ? _helmet.helmetID : helmet;
        if (helmetId == 0)
            helmetId = Random.Range(1, 6);
        _helmet.GetComponent<SpriteRenderer>().sprite = AssetManager.Instance.GetSprite("helmet" + helmetId + (player == 1 ? "Blue" : "Red"));

        if (_jumpController != null)
            _jumpController.SetRedStream(player != 1);
    }

    /// <summary>Hands the car over to the input that the given online player syncs.</summary>
    public Multiplayer Multiplayer
    {
        set
        {
            if (_controller != null)
                _controller.Destroy();
            _controller = new MultiplayerController(value);
        }
    }

    public int GetPlayer()
    {
        return _player;
    }

    public bool IsOnGround()
    {
        if (_tyreGroundContacts.Count > 0)
            return true;

        // A water vehicle is carried by the water as by the ground.
        return isWaterVehicle && (_tyresInWater.Count > 0 || _bodyInWater);
    }

    /// <summary>The share of the tyres that touch nothing: 1 when the car is in the air.</summary>
    public float GroundAirRatio
    {
        get
        {
            if (_tyres.Count == 0)
                return IsOnGround() ? 0f : 1f;

            int supported = 0;
            foreach (TyreBehaviour tyre in _tyres)
            {
                GameObject t = tyre.gameObject;
                if (_tyreGroundContacts.ContainsKey(t) || (isWaterVehicle && _tyresInWater.Contains(t)))
                    supported++;
            }

            return 1f - (float)supported / _tyres.Count;
        }
    }

    private void Update()
    {
        if (_controller == null)
            return;

        Input = alive ? _controller.GetControl() : 0f;

        // Positive angular velocity turns the tyres counter-clockwise, which rolls the car left.
        foreach (TyreBehaviour tyre in _tyres)
            tyre.SetVelocity(Input * tyreSpeed);

        // One jump per press, and only from the ground.
        float jump = alive ? _controller.GetJump(_gameUI) : 0f;
        if (jump > 0f && !_jumpHeld && _jumpController != null && IsOnGround())
            Jump();
        _jumpHeld = jump > 0f;
    }

    private void FixedUpdate()
    {
        // In the air the throttle turns the car the way spinning tyres push back on the body.
        if (Input != 0f && !IsOnGround())
            Body.AddTorque(-Input * airTorque);
    }

    private void Jump()
    {
        Vector2 up = Body.transform.up;
        foreach (Rigidbody2D part in _parts)
        {
            if (part != null)
                part.AddForce(up * jumpSpeed * part.mass, ForceMode2D.Impulse);
        }

        _jumpController.ShowJumpAnimation();
    }

    /// <summary>
    /// Joins the tyres to the body with wheel joints and the helmet with a hinge at its jointPosition,
    /// for the parts that ask for it, from where the parts now stand.
    /// </summary>
    private void ConnectParts()
    {
        foreach (TyreBehaviour tyre in _tyres)
        {
            if (tyre.addWheelJointAutomatically && tyre.wheelJoint == null)
            {
                WheelJoint2D wheel = Body.gameObject.AddComponent<WheelJoint2D>();
                wheel.connectedBody = tyre.GetComponent<Rigidbody2D>();
                wheel.anchor = Body.transform.InverseTransformPoint(tyre.transform.position);
                wheel.connectedAnchor = Vector2.zero;
                tyre.wheelJoint = wheel;
            }
        }

        if (_helmet.addJointAutomatically)
        {
            HingeJoint2D neck = _helmet.gameObject.AddComponent<HingeJoint2D>();
            neck.connectedBody = Body;
            neck.anchor = _helmet.jointPosition;
            neck.connectedAnchor = Body.transform.InverseTransformPoint(_helmet.transform.TransformPoint(_helmet.jointPosition));
        }
    }

    /// <summary>Starts fading the car's sprites out after delay seconds, over duration seconds.</summary>
    public void FadeOut(float delay, float duration)
    {
        StartCoroutine(FadeOutRoutine(delay, duration));
    }

    private IEnumerator FadeOutRoutine(float delay, float duration)
    {
        yield return new WaitForSeconds(delay);

        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        float[] alphas = new float[renderers.Length];
        for (int i = 0; i < renderers.Length; i++)
            alphas[i] = renderers[i].color.a;

        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            float fade = 1f - Mathf.Clamp01(time / duration);
            for (int i = 0; i < renderers.Length; i++)
            {
                if (renderers[i] == null)
                    continue;
                Color color = renderers[i].color;
                renderers[i].color = new Color(color.r, color.g, color.b, alphas[i] * fade);
            }
            yield return null;
        }
    }

    // Tyre and body reports

    public void TyreTouchedGround(GameObject tyre)
    {
        if (!IsAttached(tyre))
            return;

        int contacts;
        _tyreGroundContacts.TryGetValue(tyre, out contacts);
        _tyreGroundContacts[tyre] = contacts + 1;
    }

    public void TyreLeftGround(GameObject tyre)
    {
        int contacts;
        if (!_tyreGroundContacts.TryGetValue(tyre, out contacts))
            return;

        if (contacts > 1)
            _tyreGroundContacts[tyre] = contacts - 1;
        else
            _tyreGroundContacts.Remove(tyre);
    }

    public void TyreEnteredWater(GameObject tyre)
    {
        if (IsAttached(tyre))
            _tyresInWater.Add(tyre);
    }

    public void TyreExitedWater(GameObject tyre)
    {
        _tyresInWater.Remove(tyre);
    }

    private void BodyEnteredWater()
    {
        _bodyInWater = true;
    }

    private void BodyExitedWater()
    {
        _bodyInWater = false;
    }

    /// <summary>A tyre that broke off: its joint lets go and the car no longer drives or counts it.</summary>
    public void RemoveTyre(TyreBehaviour tyre)
    {
        _tyres.Remove(tyre);
        _parts.Remove(tyre.GetComponent<Rigidbody2D>());
        _tyreGroundContacts.Remove(tyre.gameObject);
        _tyresInWater.Remove(tyre.gameObject);

        if (tyre.wheelJoint != null)
            Destroy(tyre.wheelJoint);
    }

    private bool IsAttached(GameObject tyre)
    {
        return _tyres.Exists(t => t.gameObject == tyre);
    }
}
