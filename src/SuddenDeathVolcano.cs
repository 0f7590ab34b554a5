using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;


/// <summary>
/// Throws volcano rocks upward from the middle of the screen on a fixed interval.
/// </summary>
public class SuddenDeathVolcano : MonoBehaviour, ISuddenDeath {

	private GameObject asteroidPrefab;

	private ShowerType showerType;
	public enum ShowerType{Volcano};

	List<GameObject> asteroids;
	private bool active;

	private float screenLeft;
	private float screenRight;

	private int cowsSpawned;

	private float spawnTimer = 0f;
	private float spawnIntervalAsteroids = 0.5f;
	private int maxAsteroidsOnScreen = 30;


	void Awake() {
    	screenLeft = Camera.main.ViewportToWorldPoint(new Vector3(0,0,Camera.main.nearClipPlane)).x;
    	screenRight = Camera.main.ViewportToWorldPoint(new Vector3(1,0,Camera.main.nearClipPlane)).x;

    	asteroidPrefab = (GameObject)Resources.Load("Sudden Death Prefabs/VolcanoAsteroid");


    	asteroids = new List<GameObject>(maxAsteroidsOnScreen/2);
        Debug.Log("capacity: " + asteroids.Capacity);

    }


	// Update is called once per frame
	void Update () {
		if(!active)
			return;

		spawnTimer -= Time.deltaTime;

		//Use a timer to spawn asteroids on a regular interval:
		if(spawnTimer <= 0){
			
			//is this the right way to deal with all the different hazards?? seems cumbersome to keep modifying
			if(showerType == ShowerType.Volcano){
                
				GameObject newAsteroid = Instantiate(
						asteroidPrefab, 
						new Vector3( (screenLeft+screenRight)/2 , 50 + 15 , 0f), 
						Quaternion.identity );
				newAsteroid.transform.parent = gameObject.transform;
				asteroids.Add(newAsteroid);
                
				//Add random force for variation:
				float randMagnitudeX = UnityEngine.Random.Range(-400000f,400000f);
				float randMagnitudeY = UnityEngine.Random.Range(1000000f,1600000f);

				newAsteroid.GetComponent<Rigidbody2D> ().AddForce(new Vector2(randMagnitudeX,randMagnitudeY));
				
				spawnTimer = spawnIntervalAsteroids; 



                //Synchronise
                if (NetworkServer.active) {
                    newAsteroid.AddComponent<SyncTransform>();
                    newAsteroid.AddComponent<NetworkIdentity>();

                    ClientScene.RegisterPrefab(newAsteroid, NetworkHash128.Parse("Asteroid" + showerType));
                    NetworkServer.Spawn(newAsteroid);
                }
			} 

			//delete asteroids if there are too many at any given moment
			//add asteroids to the list based on type.
			if(asteroids.Count == maxAsteroidsOnScreen)
			{
				//delete first 5 asteroids on the list:
				for(int i = 4; i >= 0; i--) {
                    //delete
                    if (NetworkServer.active) {
                        NetworkServer.Destroy(asteroids[i]);                        
                    } else {
                        Destroy(asteroids[i]);
                    }
					asteroids.RemoveAt(i);
				}
			}
		}
	}

	public void Invoke() {
		showerType = ShowerType.Volcano;
		// A random first delay of 0.05 to 0.6 seconds staggers the first rock.
		spawnTimer = UnityEngine.Random.Range(0.05f, 0.6f); 
	    active = true;
    }

	public void Retract(bool fastRetract) {
		active = false;
    }

	public void Stop() {
		active = false;
    }

	public void Reset() {
        foreach (GameObject asteroid in asteroids) {
            // Uses plain Destroy even while a server is running.
            Destroy(asteroid);   
        }
        asteroids.Clear();

        active = false;
	}


	public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
        return positions;
	}

	public Utils.SuddenDeathType GetSuddenDeathType() {
		return Utils.SuddenDeathType.Volcano;
	}
}
