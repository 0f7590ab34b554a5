/*
 * Holds balls in a queue parked behind the launch point with physics and collider off, and fires
 * them one at a time from a cannon that sweeps back and forth. A shot starts from
 * OnWaypointReached or, in timer mode, from the countdown in Update; StartBallShooting sets
 * shooting and fires the Animator "arm" trigger, and OnShoot then aims from the current rotation
 * and launches the front ball. StartDelayedSuddenDeath runs a countdown that sets wait, steps
 * through screen images and colours, then aims at a fixed target until the queue empties, when
 * SuddenDeathEnd restores normal colours. The flags shooting, wait and isSuddenDeath together
 * decide whether a shot may start and whether the cannon turns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BallLauncher : MonoBehaviour, IWaypointTrigger
{
	#region base vars
	[Header ("Base settings")]
	public GameObject point;

	public float CannonShootForce = 250;

	public float CannonMinRotation = -20.0f;
	public float CannonMaxRotation = 20.0f;
	public GameObject LaunchPositionObject;

	public bool UseRecoil = true;

	public bool UseTimerInsteadOfWaypoints;
	public float TimeBetweenShots = 0.0f;
	/// <summary>
	/// Counts down in Update; starting at 0 means timer mode fires on the first frame that has a
	/// queued ball.
	/// </summary>
	float timer = 0;

	/// <summary>
	/// True from StartBallShooting until OnShoot; blocks new shots and, outside sudden death, stops
	/// the sweep so the aim holds between arm and fire.
	/// </summary>
	bool shooting = false;
	/// <summary>
	/// Copy of TimeBetweenShots taken in Start, restored by ResetTimer.
	/// </summary>
	float maxTime;
	float tempCannonMinRotation;
	float tempCannonMaxRotation;
	bool isSuddenDeath = false;
	Vector3 rotationPoint;
	float rotation;
	SpriteRenderer currentScreenImage;
	SpriteRenderer[] screenImages;
	/// <summary>
	/// Set during the sudden-death countdown; blocks shots and hides the ball icon.
	/// </summary>
	bool wait;
	/// <summary>
	/// Lets ClearQueue and SuddenDeathStart switch to timer mode only for a launcher that started
	/// in waypoint mode.
	/// </summary>
	bool wasUsingWaypoints;
	SpriteRenderer[] leds;
	SpriteRenderer Screen;
	SpriteRenderer cannonGlow;

	#endregion

	#region sudden death variables

	[Header ("SuddenDeath settings")]
	public Vector3 SuddenDeathTarget = Vector3.zero;

	public float CannonShootForceSuddenDeath = 250;
	public float CannonMinRotationSuddenDeath = -20.0f;
	public float CannonMaxRotationSuddenDeath = 20.0f;
	public bool UseRestrictedArcOnSuddenDeath;

	public Color SuddenDeathColor = new Color(255 / 255f, 104 / 255f, 43 / 255f);	// orange
	public Color NormalColor = new Color(101 / 255f, 155 / 255f, 229 / 255f);	// dk blue
	public Color StandBy = new Color(240 / 255f, 187 / 255f, 72 / 255f);	// yellow
	public Color NormalScreenColor = new Color(169 / 255f, 191 / 255f, 234 / 255f);	// lt blue
	
	#endregion

	bool rotateNeg = true;
	private Vector2 direction = Vector2.zero;

	private Queue<GameObject> Balls = new Queue<GameObject>();
	private Vector3 target = Vector3.zero;

	public void Start()
	{
		if (screenImages == null)
		{
			Transform screen = transform.Find("base/Screen");
			Screen = screen.GetComponent<SpriteRenderer>();
			screenImages = new SpriteRenderer[screen.childCount];

			for (int i = 0; i < screen.childCount; i++)
				screenImages[i] = screen.GetChild(i).GetComponent<SpriteRenderer>();
			
			currentScreenImage = null;
		}

		if (leds == null)
		{
			int counter = 0;
			Transform baseObj = transform.Find("base");
			// Children named "Led" are stored in child order; the array holds four.
			leds = new SpriteRenderer[4];
			for (int i = 0; i < baseObj.childCount; i++)
			{
				if (baseObj.GetChild(i).name == "Led")
				{
					leds[counter] = baseObj.GetChild(i).GetComponent<SpriteRenderer>();
					counter++;
				}
			}
		}

		if (cannonGlow == null)
			cannonGlow = point.transform.GetChild(0).GetChild(1).GetComponent<SpriteRenderer>();

		rotationPoint = point.transform.position;

		maxTime = TimeBetweenShots;

		GetComponent<Plane>().triggers.Add(this);

		// Random.Range with ints excludes the maximum, so this is a 50/50 choice of starting sweep
		// direction.
		rotateNeg = Random.Range(0, 2) == 0;

		if (!UseTimerInsteadOfWaypoints)
			wasUsingWaypoints = true;
	}

	public void Update()
	{
		if(timer > 0)
			timer -= Time.deltaTime;

		// Sudden death ends once every queued ball has been fired or cleared.
		if (isSuddenDeath && Balls.Count <= 0)
			SuddenDeathEnd();

		// While the queue is empty OnTimerEnd leaves timer at or below 0, so it retries every
		// frame and fires as soon as a ball arrives.
		if (UseTimerInsteadOfWaypoints && timer <= 0)
			OnTimerEnd();

		if (!isSuddenDeath && (Balls.Count > 0) && !wait)
			ShowBallIcon(true);
		else
			ShowBallIcon(false);

		if (point == null)
			return;

		// In sudden death the cannon keeps tracking the target even while a shot is armed.
		if (!shooting || isSuddenDeath)
			RotateCannon();
	}


	public void AddToLaunchQueue(GameObject ball)
	{
		ball.GetComponent<Collider2D>().enabled = false;	// turn off collider
		ball.layer = LayerMask.NameToLayer("SawBlades");
		ball.GetComponent<Rigidbody2D>().isKinematic = true;	// off physics



		// move ball back behind cannon
		Vector3 newPos = Vector3.zero;
		// 25 units down in LaunchPositionObject's local space puts the ball behind the muzzle.
		newPos.y -= 25f;
		ball.transform.parent = LaunchPositionObject.transform;		// parent to Launch Position Object
		ball.transform.localPosition = newPos;		// better if we translate it instead of setting the actual position

		// Balls queued behind another are drawn at order -1; ShowBall raises the front one to 2.
		if (Balls.Count > 0)
			ball.GetComponent<SpriteRenderer>().sortingOrder = -1;

		Balls.Enqueue(ball);	// Store ball in collection
	}


	#region Global callbacks
	public void OnWaypointReached ()
	{
		if (Balls.Count > 0 && !shooting && !UseTimerInsteadOfWaypoints && !wait)
		{
			StartBallShooting();
		}
	}

	public void OnTimerEnd()
	{
		if (Balls.Count > 0 && !shooting && !wait)	//enough for one ball
		{
			// Timer restarts only when a shot actually starts; with TimeBetweenShots 2, shots come
			// at most every 2 seconds.
			timer = TimeBetweenShots;
			StartBallShooting();
		}
	}
	#endregion

	#region Shoot logic
	void ShowBallIcon (bool show) {
		// Index 5 is the ball icon; the length check covers screens with fewer than six images.
		if (screenImages != null && screenImages.Length > 5)
			screenImages[5].enabled = show;
	}

	void StartBallShooting ()
	{
		shooting = true;
		GetComponent<Animator>().SetTrigger("arm");
	}

	void LaunchBall()
	{
		if (Balls.Count > 0)
		{
			GameObject ball = Balls.Dequeue();	// get reference from Queue
			ball.transform.parent = transform.parent;	// back into the arena, so the ball goes with the match
			ball.GetComponent<Rigidbody2D>().isKinematic = false;	// reanable physics (we can turn it off and on to change position via code)
			
			// direction is unit length, so the ball's speed equals the force value, e.g. 250 units
			// per second.
			ball.GetComponent<Rigidbody2D>().velocity = direction * (isSuddenDeath ? CannonShootForceSuddenDeath : CannonShootForce);	// shoot ball

			ball.GetComponent<Collider2D>().enabled = true;	// turn on collider	(off while ball is moving to cannon
			
			// The ball still sits on the SawBlades layer set in AddToLaunchQueue; the coroutine
			// moves it to Football once clear of the cannon.
			StartCoroutine(DelayedColliderOn(ball.GetComponent<Collider2D>()));
		}
	}

	public void ClearQueue()
	{
		Balls.Clear();
		SuddenDeathEnd();
		shooting = false;
		wait = false;

		if (wasUsingWaypoints)
			UseTimerInsteadOfWaypoints = true;

		GetComponent<Animator>().SetTrigger("end");
	}
	#endregion

	#region Retractable Cannon logic
	public void ResetTimer()
	{
		TimeBetweenShots = maxTime;
	}

	public void OnShoot ()
	{
		if (Balls.Count > 0)
		{
			GetComponent<Animator>().SetTrigger("fire");

			// Inverse of RotateCannon's Atan2 + 90: rotation - 90 gives back the aim angle, so in
			// sudden death direction points at the target. At rotation 0 the angle is -90, giving
			// (0, -1).
			direction = Vector2FromAngle(rotation - 90.0f);
			direction.Normalize();

			if (UseRecoil)
				GetComponent<Rigidbody2D>().velocity += (-direction * 50);
			LaunchBall();
			shooting = false;

			if (Balls.Count <= 0)
				GetComponent<Animator>().SetTrigger("end");
		}
		else
		{
			// Fires "end" even with nothing to shoot so the armed animation closes.
			shooting = false;
			GetComponent<Animator>().SetTrigger("end");
		}
	}

	void RotateCannon ()
	{
		if (isSuddenDeath)
		{
			Vector3 dir = (target - new Vector3(point.transform.parent.position.x, point.transform.parent.position.y, 0));
			rotation = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg + 90f;

			if (UseRestrictedArcOnSuddenDeath)
			{
				// Clamps the tracking angle to the sudden-death arc instead of aiming freely.
				if(rotation > CannonMaxRotationSuddenDeath)
					rotation = CannonMaxRotationSuddenDeath;
				else if (rotation < CannonMinRotationSuddenDeath)
					rotation = CannonMinRotationSuddenDeath;
			}
		}
		else
		{
			// Direction flips only after passing a limit, so rotation overshoots by up to 0.2
			// degrees. Steps are per frame: at 60 fps that is 12 degrees per second, about 3.3
			// seconds across a 40-degree arc.
			if (rotation > CannonMaxRotation) { rotateNeg = true; }
			else if (rotation < CannonMinRotation) { rotateNeg = false; }

			if (rotateNeg)
			{
				rotation -= 0.2f;
			}
			else
			{
				rotation += 0.2f;
			}
		}

		point.transform.rotation = Quaternion.Euler(new Vector3(0, 0, rotation));
	}

	public Vector2 Vector2FromAngle(float a)
	{
		a *= Mathf.Deg2Rad;
		return new Vector2(Mathf.Cos(a), Mathf.Sin(a));
	}

	public void HideBall ()
	{
	}

	public void ShowBall ()
	{
		if (Balls.Count > 0)
		{
			// Peek leaves the ball queued; only its draw order changes.
			GameObject ball = Balls.Peek();
			ball.GetComponent<SpriteRenderer>().sortingOrder = 2;
		}
	}
	#endregion


	#region Sudden Death logic
	public void StartDelayedSuddenDeath(float seconds)
	{
		StartCoroutine(DelayedSuddenDeath(seconds));
	}

	IEnumerator DelayedSuddenDeath(float seconds) {
		wait = true;
		float time = seconds;
		// interval is the whole seconds left, truncated; lastInterval starts at 100 so the first
		// frame always updates the screen.
		int interval = -1;
		int lastInterval = 100;
		while (time > 0)
		{
			//update time
			time -= Time.deltaTime;

			//set time
			interval = (int)time;

			//count down only if the int is outdated
			if (lastInterval != interval) {
				lastInterval = interval;
				if (currentScreenImage != null)
					currentScreenImage.enabled = false;
				currentScreenImage = null;
				
				// With 4 seconds, the first frame truncates 3.98 to 3: standby colour and image 2,
				// then images 1 and 0, and at 0 image 3 with the sudden-death colour. Intervals
				// above 3 show no image.
				if (interval == 3) {
					Screen.color = StandBy;
					SetLedColor(StandBy);
					cannonGlow.color = StandBy;
					currentScreenImage = screenImages[2];
				}
				else if (interval == 2) {
					currentScreenImage = screenImages[1];
				}
				else if (interval == 1) {
					currentScreenImage = screenImages[0];
				}
				else if (interval == 0) {
					currentScreenImage = screenImages[3];
					Screen.color = SuddenDeathColor;
					SetLedColor(SuddenDeathColor);
					cannonGlow.color = SuddenDeathColor;
				}
				
				if (currentScreenImage != null)
					currentScreenImage.enabled = true;
			}


			//make it wait 1 frame, repeat untill totalTime = 0
			yield return null;
		}

		// Aims at SuddenDeathTarget and clears wait, which lets shots resume.
		SuddenDeathStart();

		yield return null;
	}

	public void SuddenDeathStart (Vector3 target)
	{
		if (wasUsingWaypoints)
			UseTimerInsteadOfWaypoints = true;

		isSuddenDeath = true;
		this.target = target;
		wait = false;
	}

	public void SuddenDeathStart()
	{
		SuddenDeathStart(SuddenDeathTarget);
	}

	void SuddenDeathEnd()
	{
		isSuddenDeath = false;

		if (screenImages != null)
		{
			foreach(SpriteRenderer sr in screenImages)
				sr.enabled = false;
		}

		currentScreenImage = null;

		SetLedColor(NormalColor);

		if (Screen != null)
			Screen.color = NormalScreenColor;

		if (cannonGlow != null)
		{
			Color newCol = NormalColor;
			// Zero alpha plus disabling hides the glow until the countdown sets its colour again.
			newCol.a = 0f;
			cannonGlow.color = newCol;
			cannonGlow.enabled = false;
		}
	}

	void SetLedColor(Color color)
	{
		if (leds == null || leds.Length == 0)
			return;

		for (int i = 0; i < leds.Length; i++)
			leds[i].color = color;
	}

	#endregion

	IEnumerator DelayedColliderOn(Collider2D collider) {
		// wait till the ball is moves to the front of the cannon
		while (Vector2.Distance(collider.transform.position, this.transform.position) < 40)
		{
			yield return null;
		}
		
		collider.gameObject.layer = LayerMask.NameToLayer("Football");
		yield return new WaitForSeconds(0.1f);		// brief delay for spritesheet animation to finish closing
		collider.gameObject.GetComponent<SpriteRenderer>().sortingOrder = 2;
	}

	public void LightsOn()
	{
		LaunchPositionObject.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = true;
		LaunchPositionObject.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = true;
	}
	
	public void LightsOff()
	{
		LaunchPositionObject.transform.GetChild(0).GetComponent<SpriteRenderer>().enabled = false;
		LaunchPositionObject.transform.GetChild(1).GetComponent<SpriteRenderer>().enabled = false;
	}
}
