/*
 * Sudden-death hazard that, while active, drops objects from above the screen at a random x on a
 * timer: usually asteroids, and on a one-in-a-hundred roll cow asteroids released in bursts.
 * Invoke picks the shower type and starts spawning; Update spawns, tracks each object in a list,
 * and trims the oldest five once thirty are alive. In multiplayer each spawn also gets network
 * components and is spawned on the server. Retract and Stop only halt spawning and leave fallen
 * objects in place; Reset destroys every tracked object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;


public class SuddenDeathAsteroids : MonoBehaviour, ISuddenDeath {

	private GameObject asteroidPrefab;
	private GameObject cowAsteroidprefab;

	private ShowerType showerType;
	public enum ShowerType{Asteroids, Cows};

	List<GameObject> asteroids;
	private bool active;
    private bool isMultiplayer;

	/// <summary>
	/// Screen edges are read once in Awake from the main camera, so later camera moves do not shift
	/// the spawn strip.
	/// </summary>
	private float screenTop;
	private float screenLeft;
	private float screenRight;

	/// <summary>
	/// Cows spawned in the current burst; it goes back to zero after fifteen.
	/// </summary>
	private int cowsSpawned;

	private float spawnTimer = 0f;
	private float spawnIntervalAsteroids = 0.5f;
	private float spawnIntervalCows = 0.1f;
	/// <summary>
	/// The list peaks here: reaching 30 removes five, dropping it to 25.
	/// </summary>
	private int maxAsteroidsOnScreen = 30;
    

    void Awake() {
    	screenTop = Camera.main.ViewportToWorldPoint(new Vector3(0,1,Camera.main.nearClipPlane)).y;
    	screenLeft = Camera.main.ViewportToWorldPoint(new Vector3(0,0,Camera.main.nearClipPlane)).x;
    	screenRight = Camera.main.ViewportToWorldPoint(new Vector3(1,0,Camera.main.nearClipPlane)).x;

    	asteroidPrefab = (GameObject)Resources.Load("Sudden Death Prefabs/Asteroid");
    	cowAsteroidprefab = (GameObject)Resources.Load("Sudden Death Prefabs/CowAsteroid");


    	// Starts with room for 15; the list grows past that up to the cap of 30.
    	asteroids = new List<GameObject>(maxAsteroidsOnScreen/2);
        Debug.Log("capacity: " + asteroids.Capacity);

        isMultiplayer = (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer);

    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(!active)
			return;

		// At most one object spawns per frame. The timer is then reset to the full interval, so
		// any overshoot below zero is dropped.
		spawnTimer -= Time.deltaTime;

		//Use a timer to spawn asteroids on a regular interval:
		if(spawnTimer <= 0){
			float randomPosX = UnityEngine.Random.Range(screenLeft,screenRight);
            GameObject newAsteroid = null;
			//is this the right way to deal with all the different hazards?? seems cumbersome to keep modifying
			if(showerType == ShowerType.Asteroids){
				newAsteroid = Instantiate(
								asteroidPrefab, 
								new Vector3(randomPosX, screenTop + 100 , 0f), 
								Quaternion.identity );
				newAsteroid.transform.parent = gameObject.transform;
				asteroids.Add(newAsteroid);
				
				//Add random force for variation:
				float rndForceModifier = UnityEngine.Random.Range(500f,1000f);
				// A downward push of 500 to 1000 gives each asteroid a different fall speed.
				newAsteroid.GetComponent<Rigidbody2D> ().AddForce(new Vector2(0f,-rndForceModifier));
				
				spawnTimer = spawnIntervalAsteroids; 
			}else if(showerType == ShowerType.Cows){
                newAsteroid = Instantiate(
                				cowAsteroidprefab, 
                				new Vector3(randomPosX, screenTop + 100 , 0f),
                				Quaternion.identity );
                newAsteroid.transform.parent = gameObject.transform;

                // The push goes to the child named cow_body_blue, so the cow prefab must contain a
                // child with that name and a Rigidbody2D.
                newAsteroid.transform.
                		FindChild("cow_body_blue").
                		gameObject.
                		GetComponent<Rigidbody2D> ().AddForce(new Vector2(0f,-2000f));
                
                asteroids.Add(newAsteroid);
                cowsSpawned++;
                
                spawnTimer = spawnIntervalCows; 

                //less frequent every 15 cows:
                if(cowsSpawned >= 15) {
                    // Example: fifteen cows 0.1 s apart take about 1.5 s, then there is a 5 s
                    // pause before the next burst.
                    spawnTimer = 5f; //restart from 0
                    cowsSpawned = 0;
                }
			}
            // Counted for every spawn, cows included.
            GameManager.Instance.EveryplayManager.metadata.asteroidsFallen++;
            //network instantiation

            if (isMultiplayer) {
                newAsteroid.AddComponent<SyncTransform>();
                newAsteroid.AddComponent<NetworkIdentity>();

                // The asset id is built from the shower type's name, so asteroids and cows
                // register under different ids.
                ClientScene.RegisterPrefab(newAsteroid, NetworkHash128.Parse("Asteroid" + showerType));
                NetworkServer.Spawn(newAsteroid);
            }

			//delete asteroids if there are too many at any given moment
			//add asteroids to the list based on type.
			if(asteroids.Count == maxAsteroidsOnScreen)
			{
				//delete first 5 asteroids on the list:
				for(int i = 4; i >= 0; i--) {
                    //delete
                    if (isMultiplayer) {
                        NetworkServer.Destroy(asteroids[i]);                        
                    } else {
                        Destroy(asteroids[i]);
                    }
					// Walking from index 4 down to 0 keeps the lower indices valid while items are
					// removed, so exactly the five oldest spawns go.
					asteroids.RemoveAt(i);
				}
			}
		}
	}

	public void Invoke() {
        //low probability of cow sudden death option:
        if (UnityEngine.Random.Range(0, 100) == 1) {
            showerType = ShowerType.Cows;
            spawnTimer = spawnIntervalCows;
            // Starts a new burst count, so a fresh cow shower always begins with a full burst of
            // fifteen.
            cowsSpawned = 0;
            GameManager.Instance.EveryplayManager.metadata.cowMeteors = true;
        } else {
           showerType = ShowerType.Asteroids;
           spawnTimer = spawnIntervalAsteroids;
        }
			
		active = true;
    }

	public void Retract(bool fastRetract) {
		// fastRetract is ignored; spawning stops and existing objects keep falling.
		active = false;
    }

	public void Stop() {
		active = false;
    }

	public void Reset() {
        // Uses network destroy in multiplayer, matching how objects were spawned in Update.
        foreach (GameObject asteroid in asteroids) {
            if (isMultiplayer) {
                NetworkServer.Destroy(asteroid);                        
            } else {
                Destroy(asteroid);
            }

        }
        asteroids.Clear();

        active = false;
	}

	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
        // This hazard blocks no spawn points, so every position is returned unchanged.
        return positions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Asteroids;
	}
}
