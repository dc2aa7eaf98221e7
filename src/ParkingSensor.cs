/*
 * Each frame, counts "carsensor"-tagged objects inside this object's collider bounds and, with at
 * least four inside and the car nearly stopped, tells the GameManager the car has parked.
 */
using UnityEngine;

public class ParkingSensor : MonoBehaviour {

    private GameManager Game;
    private Bounds bounds;
    private GameObject[] carSensors;
    private int sensorsInBounds;
    private GameObject car;

	void Start () {
        // Bounds is a struct, so this is a snapshot taken once here, and later moves of this
        // collider are not seen.
        bounds = gameObject.collider.bounds;
        carSensors = GameObject.FindGameObjectsWithTag("carsensor");
        car = GameObject.FindGameObjectWithTag("car");
        if (car == null)
            Debug.Log("Car with Tag -Car- Not Found");
        else
            Game = GameObject.Find("GameManager").GetComponent<GameManager>(); 
	}
	
	void Update () {
        sensorsInBounds = 0;
	    foreach (GameObject sensor in carSensors)
	    {
	        if(bounds.Contains(sensor.transform.position))
	        {
	            sensorsInBounds++;
	        }
	    }
        
        if(sensorsInBounds >= 4)
        {
            // The isParked check stops Parked from being called again once the GameManager reports
            // the car as parked.
            if (car.rigidbody.velocity.magnitude <= 0.09f && !Game.isParked)
            {
                Game.Parked();
            }
        }
	}
}
