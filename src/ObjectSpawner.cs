/*
 * In Awake, loads a Ufo or EvilUfo prefab from Resources and instantiates it as a child at the
 * spawner's position. On a server it is also registered and network-spawned.
 */
using UnityEngine;
using UnityEngine.Networking;

public class ObjectSpawner : MonoBehaviour {

    public enum Spawnable
    {
        Ufo, EvilUfo
    }

    public Spawnable itemToSpawn;
	
    private Transform _transform;
	// Use this for initialization
	void Awake () {
        
        _transform = transform;

        SpawnObject();
	}

    void SpawnObject()
    {
		// The default path covers Spawnable.Ufo, which is why that case is empty.
		var objectToSpawn = "SceneObjects/Ufo";
        
        switch(itemToSpawn)
        {
            case Spawnable.Ufo:
                break;
            case Spawnable.EvilUfo:
                objectToSpawn = "SceneObjects/EvilUfo";
                break;
        }

		GameObject objectPrefab = (Resources.Load(objectToSpawn, typeof(GameObject))) as GameObject;

        // A failed Resources.Load gives null, and then nothing is spawned.
        if (objectPrefab != null)
        {
            // True offline (no active client) or on the server. A pure client skips this and gets
            // the object from the server's spawn.
            if (!NetworkClient.active || NetworkServer.active)
            {
                GameObject spawnedObject = Instantiate(objectPrefab, _transform.position, Quaternion.identity);
                spawnedObject.transform.parent = _transform;

                if (NetworkServer.active)
                {
					// Each kind registers under its own name, so clients can tell a Ufo from an EvilUfo.
					ClientScene.RegisterPrefab(spawnedObject, NetworkHash128.Parse(itemToSpawn.ToString()));
                    NetworkServer.Spawn(spawnedObject);
                }
            }
        }
    }
}
