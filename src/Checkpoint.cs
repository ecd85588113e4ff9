/*
 * Marks a respawn point. It starts with the inactive colours and red particles. When an object
 * named Player enters its trigger, it switches its platform, glow and particles to the active look
 * and moves that player's spawn point onto itself.
 */
using UnityEngine;
using UnityEngine.VFX;

public class Checkpoint : MonoBehaviour
{
    [ColorUsageAttribute(false, true)] public Color Active;
    [ColorUsageAttribute(false, true)] public Color Inactive;

    public Material platformMaterial;
    public Material glowMaterial;    
    public GameObject Platform;
    public GameObject ParticlesVFX;
    public GameObject GlowObject;


    VisualEffect ParticleVisualEffect;
    // Start is called before the first frame update
    void Start(){
        // Each renderer gets its own copy of the shared material, so recolouring one checkpoint
        // leaves the others that use this material unchanged.
        Platform.GetComponent<MeshRenderer>().material = new Material(platformMaterial);
        Platform.GetComponent<MeshRenderer>().material.color = Inactive;

        GlowObject.GetComponent<MeshRenderer>().material = new Material(glowMaterial);
        GlowObject.GetComponent<MeshRenderer>().material.color = Inactive;

        ParticleVisualEffect = ParticlesVFX.GetComponent<VisualEffect>();
        ParticleVisualEffect.SetVector4("Color", new Vector4(1,0,0,1));
    }

    void Activate(){
        Platform.GetComponent<MeshRenderer>().material.color = Active;
        GlowObject.GetComponent<MeshRenderer>().material.color = Active;
        ParticleVisualEffect.SetVector4("Color", new Vector4(0,1,0,1));
    }

    void OnTriggerEnter(Collider other){
        if(other.name == "Player"){
            Activate();
            // The spawn is raised 1.2 units above the checkpoint origin, and the entering collider
            // must carry a PlayerController.
            other.GetComponent<PlayerController>().SpawnPoint = transform.position+Vector3.up*1.2f;
        }
    }
}
