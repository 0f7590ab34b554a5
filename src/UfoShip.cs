/*
 * Drives a UFO that drops from above the level to its `origo`, then sways on two independent sine
 * coroutines. The evil variant also fires a timed downward laser that kills helmets it hits. It
 * loses one of 3 hp per bullet, hiding upward and toggling mission flags after each non-fatal hit.
 * When hp reaches 0 it falls, explodes on hitting the ground and fades out. Update and the
 * coroutines coordinate through shared flags: `continuousTime`/`hidingTime` start and time the
 * hiding phase, `stopAllCoroutines` ends it, and `exploding` runs the crash. `origo` and
 * `_startLeft` are synced from the server.
 */
using System.Collections;
using Serializer;
using UnityEngine;
using UnityEngine.Networking;

public class UfoShip : NetworkBehaviour
{
	public GameObject beamObj;
	public bool isEvilUfo;
	public float verticalAmplitude;
	public float horizontalAmplitude;
	public float verticalSpeed;
	public float horizontalSpeed;
	public float initialDescentSpeed;

	/// <summary>
	/// These are written in Awake only offline or on the server; networked clients receive them.
	/// </summary>
	[SyncVar]
	private Vector3 origo;
	[SyncVar]
	private bool _startLeft;

    public ParticleSystem smokeParticleSystem;
    public GameObject laserContainer;
	public GameObject laserBeamTop;
	public GameObject laser;
	public GameObject laserChargingEffect;
	public GameObject laserGroundHitEffect;
	public GameObject explosionPrefab;

	public PolygonCollider2D polyCollider;

	/// <summary>
	/// A laser cycle lasts 16 s, with the beam on for its first 8 s; the first shot comes 8 s after
	/// arrival.
	/// </summary>
	private float shootDelay = 4.0f * 4.0f;
	private float shootingTimer = 4.0f * 2f;

	private float explosionTimer;
	private float explosionRadius = 20.0f;
	private float explosionAngle = 0f;
	private float explosionCount = 0f;

    Transform _transform;

	bool _moveInSequenceFinished;
	bool _landingSoundPlayed;
	bool shooting;
	bool laserChargeVisible;

	int movementState;
	int hp;

	bool falling;

	bool continuousTime = true;
	float hidingTime;

	bool stopAllCoroutines;
	bool immune;
	bool exploding;


	void Awake()
	{
		_transform = transform;

		// True offline or on a server or host, where the synced start values are chosen.
		if (!NetworkClient.active || NetworkServer.active)
		{
			_startLeft = Random.Range(0, 2) == 0;
			origo = _transform.position;
		}

		// The ship starts 30 units above the level's vertical middle, straight above `origo`, and
		// descends from there.
		_transform.position = new Vector3(origo.x, Utils.GlobalConstants.LevelHeightInPixels / 2f + 30f, origo.z);

		if (beamObj)
		{
			beamObj.SetActive(false);
		}


		if (isEvilUfo)
		{
			// Three bullet hits destroy the evil UFO.
			hp = 3;

			GameManager gman = SingletonBase<GameManager>.Instance;
			gman.currentMission.useAlternativeCarPool = false;
			gman.currentMission.useCustomSpawnInterval = false;
		}
	}

	void OnDisable()
	{
		if (beamObj)
		{
			beamObj.SetActive(false);
		}
	}

	void Update()
	{
		// While paused, even the descent and explosion steps are skipped.
		if (Time.timeScale == 0)
		{
			return;
		}

		if (!_landingSoundPlayed)
		{
			SingletonBase<AudioManager>.Instance.FXPlayOneShot("ufo_approaching", 0.35f);
			_landingSoundPlayed = true;
		}

		if (!_moveInSequenceFinished)
		{
			// MoveTowards lands exactly on its target once within one step, so the exact equality
			// below is eventually met.
			_transform.position = Vector3.MoveTowards(_transform.position, origo, Time.deltaTime * initialDescentSpeed);

			if (_transform.position.Equals(origo))
			{
				if (beamObj)
				{
					beamObj.SetActive(true);
					SingletonBase<AudioManager>.Instance.FXPlayOneShot("ufo_open_beam", 0.05f);
				}

				StartCoroutine(HorizontalMovement());
				StartCoroutine(VerticalMovement());
				_moveInSequenceFinished = true;

				if (isEvilUfo)
				{
					// Immunity set by a hit is cleared only on reaching `origo`, so the UFO takes
					// at most one hit per descent.
					immune = false;
					GameManager gman = SingletonBase<GameManager>.Instance;
					gman.currentMission.useAlternativeCarPool = false;
					gman.currentMission.useCustomSpawnInterval = false;
                    SingletonBase<AudioManager>.Instance.PlayRandomFXOneShot(new string[]{"AlienRobot_Laugh1","AlienRobot_Laugh2","AlienRobot_Laugh3"});
					StartCoroutine(ShootingPattern());
				}
			}
		}

		// Set by the sway coroutine after hiding; handled here because StopAllCoroutines must run
		// on the behaviour itself, and resetting the flags lets a later descent restart the sway.
		if (stopAllCoroutines)
		{
			stopAllCoroutines = false;
			hidingTime = 0;
			continuousTime = true;
			// Amplitude goes back to 10, undoing its growth while hiding; with
			// `_moveInSequenceFinished` false, the descent above runs again and restarts the
			// coroutines.
			verticalAmplitude = 10;
			_moveInSequenceFinished = false;

			//stop any random motion
			StopAllCoroutines();
		}

		// `explosionCount` counts up to 21 before `exploding` clears, so 21 explosions spawn, one
		// per frame.
		int explosionCountMax = 20;

		if (exploding)
		{
			// The angle turns 4π radians (two turns) per second, each blast lands at a random
			// distance up to the radius, and the radius grows 2.4 per frame, from 20 to 70.4 after
			// 21 blasts.
			explosionAngle += 4 * Mathf.PI * Time.deltaTime;
			float offset = Random.value * explosionRadius;
			Object.Instantiate(explosionPrefab, new Vector2(transform.position.x + Mathf.Cos(explosionAngle) * offset, transform.position.y + Mathf.Sin(explosionAngle) * offset), Quaternion.identity);
			explosionCount++;

			explosionRadius += 2.4f;

			if (explosionCount > explosionCountMax)
			{
				exploding = false;
			}
		}

		// After the blasts, each child sprite is set to white and loses 0.08 alpha per frame,
		// fully clear in about 13 frames. Then the collider turns off and the smoke stops
		// emitting.
		if(!exploding && explosionCount > explosionCountMax)
		{
			foreach (Transform child in transform)
			{
				SpriteRenderer s = child.GetComponent<SpriteRenderer>();
				if (s != null)
				{
					s.color = new Color(1f, 1f, 1f, s.color.a - 0.08f);
					if (s.color.a <= 0f)
					{
						polyCollider.enabled = false;
						smokeParticleSystem.emissionRate = 0;
					}
				}
			}
		}
	}

	IEnumerator VerticalMovement()
	{
		// Starting the phase at π makes the sine begin at 0 and go negative, so the sway first
		// dips below `origo`.
		float time = Mathf.PI;

		while (true)
		{
			if (continuousTime)
			{
				time += Time.deltaTime * verticalSpeed;
			}
			else
			{
				// While hiding, the phase advances three times faster and stops once sin exceeds
				// 0.8. The ship is pinned near the crest while amplitude climbs by 60/s up to 300,
				// giving about 0.8 * 300 = 240 above `origo`.
				if (Mathf.Sin(time) <= 0.8f)
				{
					time += Time.deltaTime * verticalSpeed * 3.0f;
				}

				if (Mathf.Sin(time) <= 0)
				{
				}
				else if (verticalAmplitude < 300.0f)
				{
					verticalAmplitude += Time.deltaTime * 60.0f;
				}

				// After 6 s of hiding, the flag is raised and Update ends the sway.
				hidingTime += Time.deltaTime;
				if (hidingTime > 6.0f)
				{
					stopAllCoroutines = true;
				}
			}

			float offset = Mathf.Sin(time) * verticalAmplitude;

			_transform.position = new Vector3(
				_transform.position.x,
				origo.y + offset,
				0);

			yield return 0;
		}
	}

	IEnumerator HorizontalMovement()
	{
		float time;

		if (_startLeft)
		{
			// Phase π makes the sine go negative first, so the ship first moves left; phase 0
			// moves it right.
			time = Mathf.PI;
		}
		else
		{
			time = 0.0f;
		}

		while (true)
		{
			time += Time.deltaTime * horizontalSpeed;
			float offset = Mathf.Sin(time) * horizontalAmplitude;
			// This routine writes only x and VerticalMovement only y, so the two sways combine
			// without overwriting each other.
			_transform.position = new Vector3(origo.x + offset, _transform.position.y, 0);
			yield return 0;
		}
	}



	IEnumerator ShootingPattern()
	{

		while (true)
		{
			shootingTimer -= Time.deltaTime;
			// Branch order: once 8 s of the 16 s cycle has passed, the beam is hidden. At 2.4 s
			// left, the charge effect appears. At 0, the charge effect is swapped for the beam and
			// the timer is refilled.
			if (shootingTimer <= shootDelay / 2f && shooting)
			{
				HideLaser();
			}
			else if (shootingTimer <= 2.4f && !laserChargeVisible)
			{
				ShowPreShootingEffect();
			}
			else if (shootingTimer <= 0f && !shooting)
			{
				HidePreShootinEffect();

				ShowLaser();

				shootingTimer = shootDelay;
			}

			if (shooting)
			{
				// The downward ray uses no layer mask, so the beam stops at the first collider
				// below `laserBeamTop`.
				RaycastHit2D hit = Physics2D.Raycast(laserBeamTop.transform.position, -Vector2.up);

				if (hit.collider != null)
				{
					float distance = Mathf.Abs(hit.point.y - laserBeamTop.transform.position.y);

					// The beam is centred between its top and the hit point and stretched in y to
					// the full gap, and the ground effect sits 5 units above the hit.
					laser.transform.position = new Vector3(laser.transform.position.x, laserBeamTop.transform.position.y - distance/2f, 0);
					laser.transform.localScale = new Vector3(laser.transform.localScale.x, distance, 1f);

					laserGroundHitEffect.transform.position = new Vector2(laserBeamTop.transform.position.x, laserBeamTop.transform.position.y - distance + 5.0f);

					HelmetBehavior hb = hit.collider.gameObject.GetComponent<HelmetBehavior>();
					if (hb != null)
					{
						hb.KillPlayer();
					}
				}
			}

			yield return 0;
		}
	}

	void OnCollisionEnter2D(Collision2D coll)
	{
		if (isEvilUfo)
		{
			// Immunity gates hits; it is set after any hit and cleared on the next arrival.
			if (!immune && coll.gameObject.CompareTag("Bullet"))
			{
				Debug.Log("Ufo took a hit");

				hp--;

				HideLaser();
				HidePreShootinEffect();
				// A hit restarts the full 16 s cycle, so the next beam comes 16 s later.
				shootingTimer = shootDelay;

				smokeParticleSystem.emissionRate += 20;

				Object.Instantiate(explosionPrefab, coll.transform.position, Quaternion.identity);
				SingletonBase<AudioManager>.Instance.FXPlayOneShot("Explo_Small_LargeEnergyRifle", 1.0f);

				if (hp > 0)
				{
					SingletonBase<AudioManager>.Instance.FXPlayOneShot("AlienRobot_Hurt", 1.0f);
					GameManager gman = SingletonBase<GameManager>.Instance;
					gman.currentMission.useAlternativeCarPool = true;
					gman.currentMission.useCustomSpawnInterval = true;

					// This switches VerticalMovement into its hiding behaviour.
					continuousTime = false;


				}
				else
				{
					GameManager gman = SingletonBase<GameManager>.Instance;
					gman.currentMission.IncreaseConditionTypeBy(Mission.EndConditionType.KillBoss, 1);
					// Stopped here, not through the flag, whose reset would start a new descent.
					StopAllCoroutines();
					Rigidbody2D rb = GetComponent<Rigidbody2D>();
					// A non-kinematic body lets physics drop the ship, and the Ground collision
					// below then starts the explosion.
					rb.isKinematic = false;


					SingletonBase<AudioManager>.Instance.FXPlayOneShot("Explo_Small_LargeEnergyRifle", 1.0f);
					SingletonBase<AudioManager>.Instance.FXPlayOneShot("AlienRobot_Death", 1.0f);
				}

				immune = true;
			}
			else if (coll.gameObject.tag.Equals("Ground"))
			{
				// The sound plays only on the first ground contact, since `exploding` stays set
				// through the blasts.
				if (!exploding)
				{
					SingletonBase<AudioManager>.Instance.FXPlayOneShot("Explo_Medium_Vehicle4", 1.0f);
				}

				exploding = true;
			}
		}
	}

	void HidePreShootinEffect()
	{
		// `laserChargeVisible` and `shooting` mirror the active effects, so ShootingPattern
		// triggers each show or hide only once per cycle.
		laserChargingEffect.SetActive(false);
		laserChargeVisible = false;
	}

	void ShowPreShootingEffect()
	{
		laserChargingEffect.SetActive(true);
		laserChargeVisible = true;
		SingletonBase<AudioManager>.Instance.FXPlayOneShot("LaserBeam_Charge_Loop1", 0.35f);
	}

	void HideLaser()
	{
		laserContainer.SetActive(false);
		shooting = false;
	}

	void ShowLaser()
	{
		laserContainer.SetActive(true);
		shooting = true;
	}
}
