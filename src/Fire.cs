/*
 * Puts the fire out once a collider on the Water layer enters its trigger: live particles are
 * cleared, emission stops, and the sprite is swapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fire : MonoBehaviour {

    public Sprite distinquished;
    public ParticleSystem fireParticleSystem;

    private int _waterLayer;

	// Use this for initialization
	void Start () {
        _waterLayer = LayerMask.NameToLayer("Water");
	}

    // Update is called once per frame
    void Update() { }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.layer == _waterLayer) {
            // Clearing removes particles already alive; turning emission off alone would let them
            // burn out.
            fireParticleSystem.Clear();
            fireParticleSystem.enableEmission = false; 
            GetComponent<SpriteRenderer>().sprite = distinquished;
        }
        
    }
}
