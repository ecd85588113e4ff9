/*
 * Returns the player to SpawnPoint with zero velocity once it falls below a height of -25.
 * SpawnPoint keeps its inspector value until a checkpoint sets it.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public Vector3 SpawnPoint;
    Rigidbody playerRB;
    // Start is called before the first frame update
    void Start(){
        playerRB = transform.GetComponent<Rigidbody>();
    }

    void FixedUpdate()
    {
        if(transform.GetComponent<Rigidbody>().position.y < -25){
            Respawn();
        }
    }
    public void Respawn(){
        playerRB.velocity = Vector3.zero;
        playerRB.position = SpawnPoint;

    }
}
