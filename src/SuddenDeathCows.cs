/*
 * Sudden-death hazard that, while active, drops cow asteroids at a random x above the screen in
 * bursts: fifteen cows 0.5 s apart, then a 5 s pause. Invoke arms the timer and starts a fresh
 * burst; Update spawns, pushes each cow down, and removes the five oldest once thirty are tracked.
 * Retract and Stop only halt spawning; Reset destroys every tracked cow and deactivates.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

public class SuddenDeathCows : MonoBehaviour, ISuddenDeath
{
    private GameObject cowAsteroidprefab;

    private ShowerType showerType;
    public enum ShowerType { Cows };

    List<GameObject> cows;
    private bool active;
    private bool isMultiplayer;

    private float screenTop;
    private float screenLeft;
    private float screenRight;

    private int cowsSpawned;

    private float spawnTimer = 0f;
    private float spawnIntervalCows = 0.5f;
    private int maxCowsOnScreen = 30;


    void Awake() {
        // Bounds come from the main camera once in Awake; later camera moves are not picked up.
        screenTop = Camera.main.ViewportToWorldPoint(new Vector3(0, 1, Camera.main.nearClipPlane)).y;
        screenLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 0, Camera.main.nearClipPlane)).x;
        screenRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 0, Camera.main.nearClipPlane)).x;


        cowAsteroidprefab = (GameObject)Resources.Load("Sudden Death Prefabs/CowAsteroid");


        // Initial capacity 15; the list grows to the cap of 30.
        cows = new List<GameObject>(maxCowsOnScreen / 2);
        Debug.Log("capacity: " + cows.Capacity);

        // Read once here and used only to choose how trimmed cows are destroyed.
        isMultiplayer = (GameManager.Instance.matchSettings.gameMode == Utils.GameMode.Multiplayer);

    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        if (!active)
            return;

        // One cow at most per frame. Resetting to the full interval discards any overshoot below
        // zero.
        spawnTimer -= Time.deltaTime;

        //Use a timer to spawn asteroids on a regular interval:
        if (spawnTimer <= 0)
        {
            // This is UnityEngine.Random, since this file imports no System namespace.
            float randomPosX = Random.Range(screenLeft, screenRight);
            GameObject newCowAsteroid;

            newCowAsteroid = Instantiate(
                                cowAsteroidprefab,
                                new Vector3(randomPosX, screenTop + 100, 0f),
                                Quaternion.identity);
            newCowAsteroid.transform.parent = gameObject.transform;
            // Needs a child named cow_body_blue with a Rigidbody2D; the 2000 downward push goes to
            // that body only.
            newCowAsteroid.transform.FindChild("cow_body_blue").gameObject.GetComponent<Rigidbody2D>().AddForce(new Vector2(0f, -2000f));

            cows.Add(newCowAsteroid);
            cowsSpawned++;


            // Example: after Invoke the first cow falls at 0.5 s and the fifteenth at 7.5 s,
            // followed by a 5 s pause.
            spawnTimer = spawnIntervalCows;

            //less frequent every 15 cows:
            if (cowsSpawned >= 15)
            {
                spawnTimer = 5f; //restart from 0
                cowsSpawned = 0;
            }
            // Cows add to the same counter that asteroid showers use.
            GameManager.Instance.EveryplayManager.metadata.asteroidsFallen++;
            //delete cows if there are too many at any given moment
            //add cows to the list based on type.
            if (cows.Count == maxCowsOnScreen)
            {
                //delete first 5 cows on the list:
                for (int i = 4; i >= 0; i--) {
                    //delete
                    if (isMultiplayer) {
                        NetworkServer.Destroy(cows[i]);
                    } else {
                        Destroy(cows[i]);
                    }
                    // Removing from index 4 down to 0 takes the five oldest cows without shifting
                    // the indices still to visit.
                    cows.RemoveAt(i);
                }
            }
        }
    }

    public void Invoke() {
        //hovering cows:
        showerType = ShowerType.Cows;
        spawnTimer = spawnIntervalCows;
        cowsSpawned = 0;
        // Raises the cow flag on every invoke, unlike the asteroid hazard, which raises it only on
        // its rare cow roll.
        GameManager.Instance.EveryplayManager.metadata.cowMeteors = true;

        active = true;
    }

    public void Retract(bool fastRetract) {
        // fastRetract has no effect; only spawning stops.
        active = false;
    }

    public void Stop() {
        active = false;
    }

    public void Reset() {
        foreach (GameObject cow in cows)
            Destroy(cow);
        cows.Clear();

        active = false;
    }

    public List<Vector3> GetFreeSpawnPositions(List<Vector3> positions) {
        // Cows block no spawn points, so the input list comes back unchanged.
        return positions;
    }

    public Utils.SuddenDeathType GetSuddenDeathType() {
        return Utils.SuddenDeathType.Cows;
    }
}
