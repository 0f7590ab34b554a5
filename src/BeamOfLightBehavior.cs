using UnityEngine;

public class BeamOfLightBehavior : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		// Attaches the beam to the first car found whose player is 1; with no such car it stays
		// where it was placed.
		var cars = FindObjectsOfType<CarBehavior>();
		foreach (var car in cars)
		{
			if (car.GetPlayer() == 1)
			{
				transform.parent = car.Body.transform;
				transform.position = car.Body.transform.position;
				break;
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
