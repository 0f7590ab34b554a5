/*
 * A boss helmet that normally dies in one hit. In mission 124 it takes three hits instead. Each
 * hit that does not kill raises an energy shield, makes the helmet immune, and turns on the
 * mission's alternative car pool and custom spawn interval. Update lowers the shield once the
 * spawn timer has run out. After the final hit, Update spawns a spiral of explosions.
 */
using UnityEngine;

public class KrampusHelmetBehaviour : HelmetBehavior
{
    public GameObject energyShield;
    public GameObject explosionPrefab;
    public GameObject blueStars;

    /// <summary>
    /// Hits left in mission 124; KillPlayer resets it to 1 in every other case, so one hit kills.
    /// </summary>
    int _hp = 3;

    bool _immune;
    float _originalMinionSpawnTime = 5;
    /// <summary>
    /// Counts down every frame; it is reset when a hit raises the shield and when the shield is
    /// lowered.
    /// </summary>
    float _minionSpawntimer = 5;

    bool _exploding = false;
    float _explosionRadius;
    float _explosionAngle;
    int _explosionCount;
    float _explosionTimer;

    int _maxNumberOfExplosions = 12;

    protected override void Start()
    {
        base.Start();

        GameManager gameManager = GameManager.Instance;
        // Starts with the shield invisible and not colliding, and with the minion spawning flags
        // off.
        energyShield.GetComponent<Collider2D>().enabled = false;
        Color color = energyShield.GetComponent<SpriteRenderer>().color;
        energyShield.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0);

        if (gameManager.currentMission != null)
        {
            gameManager.currentMission.useAlternativeCarPool = false;
            gameManager.currentMission.useCustomSpawnInterval = false;
        }
    }

    public override void KillPlayer()
    {
        if (_immune)
            return;
        GameManager gameManager = GameManager.Instance;
        //kill if not mission 124
        if (gameManager.currentMission == null || gameManager.currentMission.id != 124)
            _hp = 1;

        _hp--;
        if (_hp <= 0)
        {
            base.KillPlayer();

            if(gameManager.currentMission != null && gameManager.currentMission.id == 124)
                _exploding = true;
	    } 
        else
        {
            energyShield.GetComponent<Collider2D>().enabled = true;
            Color color = energyShield.GetComponent<SpriteRenderer>().color;
            energyShield.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 1);
            _immune = true;

            _minionSpawntimer = _originalMinionSpawnTime;//restart spawntimer

            if (blueStars != null)
                Instantiate(blueStars, transform.position, Quaternion.identity);

            // Only reached in mission 124, so currentMission is not null here.
            gameManager.currentMission.useAlternativeCarPool = true;
            gameManager.currentMission.useCustomSpawnInterval = true;
            
            

        }
    }

    protected override void Update()
    {

        base.Update();
        GameManager gameManager = GameManager.Instance;
        if (gameManager.currentMission == null)
            return;
        _minionSpawntimer -= Time.deltaTime;
        // The shield lasts until the timer expires, 5 s after the hit that raised it, and is
        // lowered only while the custom interval is on.
        if (_minionSpawntimer <= 0 && gameManager.currentMission.useCustomSpawnInterval)
        {
            gameManager.currentMission.useAlternativeCarPool = false;
            gameManager.currentMission.useCustomSpawnInterval = false;
            _minionSpawntimer = _originalMinionSpawnTime;
            energyShield.GetComponent<Collider2D>().enabled = false;
            Color color = energyShield.GetComponent<SpriteRenderer>().color;
            energyShield.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0);
            _immune = false;
        }

        // The timer runs from 0 and goes negative before death, so the first explosion spawns on
        // the first frame after _exploding is set.
        _explosionTimer -= Time.deltaTime;
        if(_exploding && _explosionTimer <= 0)
        {          
            // The angle advances with frame time: at 60 fps about 0.21 rad per explosion. The
            // radius grows by 2.4 each time, giving an outward spiral with random distance within
            // the radius.
            _explosionAngle += 4*Mathf.PI*Time.deltaTime;
            float explosionLength =UnityEngine.Random.value * _explosionRadius;
            
            Instantiate(explosionPrefab, new Vector2(this.transform.position.x + Mathf.Cos(_explosionAngle) * explosionLength,this.transform.position.y + Mathf.Sin(_explosionAngle) * explosionLength), Quaternion.identity);
            _explosionCount++;
            _explosionRadius += 4.0f * 0.6f;
            _explosionTimer = 0.15f;

			// The check comes after the increment, so 13 explosions spawn in total, one every 0.15
			// s.
			if (_explosionCount > _maxNumberOfExplosions)
			{
				_exploding = false;
			}
        }

    }
}
