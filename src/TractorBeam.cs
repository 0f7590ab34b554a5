/*
 * Pulls every Rigidbody2D staying in its trigger toward origoObj on each trigger-stay callback,
 * except objects named BlueLaser(Clone) or RedLaser(Clone).
 */
using UnityEngine;

public class TractorBeam : MonoBehaviour {

    public GameObject origoObj;
    public float pullForce;

    private Transform _origo;
    // Use this for initialization
    void Awake ()
    {
        _origo = origoObj.transform;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnTriggerStay2D(Collider2D other)
    {
		var rigidbody = other.GetComponent<Rigidbody2D>();

		if(rigidbody != null)
        {
            var origoPosition = _origo.position;
			var distance = (Vector2)_origo.position - rigidbody.position;
            var direction = distance.normalized;

			// The direction is normalized, so the pull does not depend on distance. With pullForce
			// 10, a body of mass 1 gets 10 × 10 = 100 and one of mass 11 gets 200.
			var pullValue = direction * pullForce * (rigidbody.mass + 9);
            if (rigidbody.gameObject.name != "BlueLaser(Clone)" && rigidbody.gameObject.name != "RedLaser(Clone)")
            {
                rigidbody.AddForce(pullValue);
            }
		}
    }
}
