/*
 * Handles the head collider of a car: when it touches something deadly, it reports the death to
 * the scene once and marks the car dead. Awake caches layers and the parent CarBehavior, so the
 * helmet must sit directly under a car. Start then decides visibility and immunity from the
 * current mission and game mode. Collisions, water triggers and a fall below the kill height all
 * end in KillPlayer. KillPlayer does nothing for an immune helmet, and in a Multiplayer match only
 * the server runs it. The _isHit flag makes the death report happen only once.
 */
using Serializer;
using UnityEngine;

public class HelmetBehavior : MonoBehaviour
{
    /// <summary>
    /// Set by Start from mission flags or football modes; KillPlayer returns at once while it is
    /// true.
    /// </summary>
    public bool _immuneHelmet;

    private BaseScene _sceneScript;

    private Transform _myTransform;
    /// <summary>
    /// Latches to true on the first reported death so later collisions and the kill-zone check
    /// cannot report the same helmet again.
    /// </summary>
    protected bool _isHit;

    private int _waterLayer;
    private int _asteroidLayer;
    private int _ufoLayer;
    protected CarBehavior _car;
    /// <summary>
    /// World y below which the helmet counts as fallen out of the level; computed in Start.
    /// </summary>
    private float _killZoneHeight;
    private bool _isServer;

    public Vector2 jointPosition = new Vector2(0.03670646f, -0.2150278f);
    public int helmetID = -1;
    public bool addJointAutomatically = true;



    private void Awake()
    {
        _waterLayer = LayerMask.NameToLayer("Water");
        _asteroidLayer = LayerMask.NameToLayer("Asteroids");
        _ufoLayer = LayerMask.NameToLayer("Ufo");
        _myTransform = GetComponent<Transform>();
        // Requires the helmet's direct parent to carry a CarBehavior; collision filtering later
        // compares parents to tell own car parts from foreign objects.
        _car = _myTransform.parent.gameObject.GetComponent<CarBehavior>();
    }

    protected virtual void Start()
    {
        _isServer = UnityEngine.Networking.NetworkServer.active;
        GameManager gameManager = GameManager.Instance;
        // Half the level height below the centre, raised by the minimum water level. For example,
        // a level height of 1000 and a minimum water level of 50 give -450.
        _killZoneHeight = -Utils.GlobalConstants.LevelHeightInPixels / 2f + Utils.GlobalConstants.DefaultMinWaterLevel;
        _sceneScript = GameObject.Find(Loader.SCENE_MANAGER_NAME).GetComponent<BaseScene>();
        // P1 is taken as the non-AI car and P2 as the AI car. A fully transparent sprite plus a
        // disabled collider leaves only the kill-zone check able to kill this helmet.
        if (gameManager.currentMission != null && gameManager.currentMission.useInvisibleHelmetForP1 && !_car.AIControlled)
        {
            GetComponent<SpriteRenderer>().color = new Color(0,0,0,0);
            GetComponent<Collider2D>().enabled = false;
        }
        else if (gameManager.currentMission != null && gameManager.currentMission.useInvisibleHelmetForP2 && _car.AIControlled)
        {
            GetComponent<SpriteRenderer>().color = new Color(0,0,0,0);
            GetComponent<Collider2D>().enabled = false;
        }

        // These checks only ever set immunity to true. Any one matching mission, game-mode or
        // football-multiplayer condition is enough, and the order does not matter.
        if (gameManager.currentMission != null && gameManager.currentMission.useImmuneHelmetP1 && _car.GetPlayer() == 1)
            _immuneHelmet = true;
        if (gameManager.currentMission != null && gameManager.currentMission.useImmuneHelmetP2 && _car.GetPlayer() == 2)
            _immuneHelmet = true;

        if (gameManager.matchSettings.gameMode == Utils.GameMode.Football || gameManager.selectedGameMode == Utils.GameMode.Football)
            _immuneHelmet = true;

        if (UnityEngine.Networking.NetworkClient.active && gameManager.multiplayerSettings.multiplayerMode == GameManager.MultiplayerMode.Football)
            _immuneHelmet = true;
    }

    protected virtual void Update()
    {
        if (_myTransform.position.y < _killZoneHeight)
        {
            KillPlayer();
        }
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (_sceneScript == null)
            return;

        if (_isHit || _sceneScript.roundOver)
            return;

        // Clients in a multiplayer match ignore collisions so only the server decides deaths.
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer && !_isServer)
            return;

        GameObject collidingObject = collision.gameObject;

        // Parts of the same car share this parent and are ignored, but props and detached parts
        // are deadly even when they share it.
        if (collidingObject.transform.parent != _myTransform.parent || collidingObject.CompareTag("Prop") || collidingObject.CompareTag("DetachedPart"))
        {
            if (collidingObject.layer == _asteroidLayer)
            {
                UpdateStats(_asteroidLayer);
            }
            else if (collidingObject.layer == _ufoLayer)
            {
                UpdateStats(_ufoLayer);
            }

            BulletBehaviour bullet = collidingObject.GetComponent<BulletBehaviour>();
            // Counts a headshot for the human stats only when player 1's bullet hits a helmet on a
            // car other than player 1's.
            if (bullet != null && !SingletonBase<GameManager>.Instance.matchSettings.demoMode && bullet.owner.GetPlayer() == 1)
            {
                if (_car.GetPlayer() != 1)
                {
                    //stats
                    if(SingletonBase<GameManager>.Instance.matchSettings.demoMode == false)
                    SingletonBase<GameManager>.Instance.PlayerData.statistics.Headshots++;
                }
            }
            Mine mine = collidingObject.GetComponent<Mine>();
            if(mine != null && !_car.AIControlled && !SingletonBase<GameManager>.Instance.matchSettings.demoMode)
            {
            }

            // Any qualifying contact kills, whatever the colliding object is; the checks above
            // only affect statistics.
            KillPlayer();
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (_isHit || _sceneScript.roundOver)
            return;

        if (other.gameObject.layer == _waterLayer)
        {
            HitWater();
        }
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Water vehicles survive entering water, but while they stay in it they die once
        // IsHitAngleTooSteep reports true.
        if (other.gameObject.layer == _waterLayer && _car.isWaterVehicle && IsHitAngleTooSteep() && !_isHit)
        {
            KillPlayer();
        }
    }

    public virtual void KillPlayer()
    {
        if (_immuneHelmet)
            return;
        if (SingletonBase<GameManager>.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer && !_isServer)
            return;

        // The round-over check keeps a late hit from changing the outcome after the scene has
        // ended the round.
        if (!_isHit && !_sceneScript.roundOver)
        {
            // Passes the player number, the AI flag and this helmet to the scene before the flags
            // are set, so the scene sees the car still alive.
            _sceneScript.HelmetHit(_car.GetPlayer(), _car.AIControlled, gameObject);
            _car.alive = false;
            _isHit = true;
        }
    }



    private void HitWater()
    {
        // Non-water vehicles die on any water contact; water vehicles go through the angle check.
        if (!_car.isWaterVehicle || IsHitAngleTooSteep())
        {
            UpdateStats(_waterLayer);
            KillPlayer();
        }
    }

    private bool IsHitAngleTooSteep()
    {
        Vector3 rotation = transform.rotation.eulerAngles;

        // Euler z is in 0–360, so this range covers a car tilted more than 90° from upright in
        // either direction.
        if (rotation.z > 90f && rotation.z < 270f)
        {
            return true;
        }

        return true;
    }

    private void UpdateStats(int killedByLayer)
    {
        // Human deaths update persistent statistics by cause; AI deaths by water instead count
        // toward the active daily challenge, outside demo mode.
        if (!_car.AIControlled)
        {
            GameManager gameManager = GameManager.Instance;
            if(gameManager != null)
            {
                if (killedByLayer == _asteroidLayer)
                {
                    gameManager.PlayerData.statistics.KilledByMeteor++;
                    UnityEngine.Debug.Log("updated killed by meteor stat");
                }
                else if (killedByLayer == _waterLayer)
                {
                    gameManager.PlayerData.statistics.KilledByWater++;
                    UnityEngine.Debug.Log("updated killed by water stat");
                }
                else if (killedByLayer == _ufoLayer)
                {

                }
                else
                {
                    UnityEngine.Debug.LogError("ERROR!: Couldn't update stats");
                }
            }


        }
        else
        {
            //check daily challenge
            if(!SingletonBase<GameManager>.Instance.matchSettings.demoMode)
            {
                if (killedByLayer == _waterLayer && SingletonBase<GameManager>.Instance.CurrentDailyChallenge != null)
                    SingletonBase<GameManager>.Instance.CurrentDailyChallenge.IncreaseConditionTypeBy(Mission.EndConditionType.WaterKills, 1);
                
            }
        }
    }
}
