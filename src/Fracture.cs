/*
 * Breaks a block into prefab pieces when an impact is fast enough for its material, or when an
 * outside caller such as an explosion invokes Spawn. Start picks the piece set from the physics
 * quality read off the Instantiation component of the MainCamera-tagged object. The public spawn
 * flag, cleared by Spawn, lets callers that check it break each block only once.
 */
using UnityEngine;

public class Fracture : MonoBehaviour {

    public bool spawn = true;
    public GameObject[] fractures;
    public GameObject[] fractures_2;
    public GameObject[] fractures_3;
    public GameObject[] fractures_4;
    public GameObject[] fractures_5;
    public GameObject player;
    private int physicsQuality;

    // On startup
    void Start()
    {
        player = GameObject.FindWithTag("MainCamera");
        physicsQuality = player.GetComponent<Instantiation>().physicsQuality;

        // Quality 1 means physics is off, and any value outside 2 to 5 keeps fractures as already
        // assigned.
        if(physicsQuality == 2) // If quality is low
        {
            fractures = fractures_2;
        }
        else if (physicsQuality == 3) // If quality is medium
        {
            fractures = fractures_3;
        }
        else if (physicsQuality == 4) // If quality is high
        {
            fractures = fractures_4;
        }
        else if (physicsQuality == 5) // If quality is very high
        {
            fractures = fractures_5;
        }
    }

    // Check for destruction on hit
    void OnCollisionEnter(Collision collision)
    {
        if (physicsQuality != 1 && spawn == true) // If physx is enabled and block can spawn.
        {
            Vector3 relativeVelocity = collision.relativeVelocity;

            // Renderer.material returns this object's own material copy, whose name carries the "
            // (Instance)" suffix; a material not listed here never breaks on impact.
            switch (gameObject.GetComponent<MeshRenderer>().material.name)
            {
                case "brick_material (Instance)": // Brick
                    if (relativeVelocity.magnitude > 8f)
                    {
                        Spawn();
                    }
                    break;

                case "rock_material (Instance)": // Rock
                    if (relativeVelocity.magnitude > 5f)
                    {
                        Spawn();
                    }
                    break;

                case "wood_material (Instance)": // Wood
                    if (relativeVelocity.magnitude > 9f)
                    {
                        Spawn();
                    }
                    break;

                case "metal_material (Instance)": // Metal
                    if (relativeVelocity.magnitude > 15f)
                    {
                        Spawn();
                    }
                    break;

                case "glass_material (Instance)": // Glass
                    if (relativeVelocity.magnitude > 1f)
                    {
                        Spawn();
                    }
                    break;

                case "sand_material (Instance)": // Sand
                    if (relativeVelocity.magnitude > 2f)
                    {
                        Spawn();
                    }
                    break;
            }
            
        }
    }

    // Spawn a fracture
    public void Spawn()
    {
        // Cleared first because Destroy takes effect only at frame end, so a later collision or
        // explosion in the same frame sees false and adds no second set of pieces.
        spawn = false;

        // Destroyed object material
        Material objMaterial = gameObject.GetComponent<MeshRenderer>().material;

        // Get the object fracture
        GameObject fracturePrefab = fractures[Random.Range(0, fractures.Length)];
        GameObject pieces = Instantiate(fracturePrefab, transform.position, transform.rotation) as GameObject;
        pieces.transform.Rotate(90.0f, 0.0f, 0.0f);

        // Set materials and uniform mass for object parts
        for (int i = 0; i < physicsQuality; i++)
        {
            pieces.transform.GetChild(0).transform.GetChild(i).GetComponent<MeshRenderer>().material = objMaterial;
            // The first physicsQuality children of the prefab's first child each get the block's
            // material and an equal share of its mass: mass 10 at quality 4 gives 2.5 each.
            pieces.transform.GetChild(0).transform.GetChild(i).GetComponent<Rigidbody>().mass = GetComponent<Rigidbody>().mass/physicsQuality;
        }
        // The block's parent is destroyed rather than the block alone, so the block must have a
        // parent.
        Destroy(gameObject.transform.parent.gameObject);
    }
}
