/*
 * Moves a rigidbody platform through a looping list of stops on each physics step. It eases toward
 * the current stop, waits there for that stop's stopTime, then moves on to the next stop, wrapping
 * from the last back to the first.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatform : MonoBehaviour
{
    public GameObject platform;
    public List<Stop> stops;
    public int currentStopIndex;

    public float stopTimer;
    Rigidbody rb;
    public Vector3 velocity;
    Vector3 lastRBVelocity = Vector3.zero;


    // Start is called before the first frame update
    void Start(){
        rb = platform.GetComponent<Rigidbody>();
    }

    void FixedUpdate(){
        // stops needs at least one entry, and currentStopIndex must start within its range.
        Stop currentStop = stops[currentStopIndex];

        if(stopTimer>0){
            stopTimer -= Time.deltaTime;
        }else{
            rb.MovePosition(Vector3.SmoothDamp(rb.position, currentStop.transform.position, ref velocity, currentStop.targetTime, currentStop.travelSpeed, Time.deltaTime));
            if(rb.position == currentStop.transform.position){
                stopTimer = currentStop.stopTime;
                currentStopIndex = (currentStopIndex+1) % stops.Count;
            }
            lastRBVelocity = rb.velocity;
        }
    }
}
