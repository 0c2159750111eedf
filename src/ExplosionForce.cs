using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Spawned explosion: breaks or unjoins blocks in half the radius, then pushes every rigidbody in
/// the full radius.
/// </summary>
public class ExplosionForce : MonoBehaviour
{

    public GameObject player;
    public float explosionForce = 100.0f;
    public float explosionDistance = 5.0f;

    // Use this for initialization
    IEnumerator Start()
    {

        player = GameObject.FindGameObjectWithTag("MainCamera");
        
        // If physx is enabled, set blocks in range to spawn physx clones
        if (player.GetComponent<Instantiation>().physicsQuality != 1)
        {
            // Get all nearby rigidbodies
            Collider[] bodies = Physics.OverlapSphere(transform.position, explosionDistance/2);
            // Set them to spawn if they can
            for (int i = 0; i < bodies.Length; i++)
            {
                // A block that another explosion or a collision already spawned this frame is skipped.
                if (bodies[i].CompareTag("block") && bodies[i].GetComponent<Fracture>().spawn){
                    bodies[i].GetComponent<Fracture>().Spawn();
                }
            }
            // Waits one frame so the fracture pieces and removed joints exist before the force
            // pass looks for rigidbodies.
            yield return null;
        }
        else
        {
            // Get all nearby rigidbodies
            Collider[] bodies = Physics.OverlapSphere(transform.position, explosionDistance/2);
            // Break the joints of nearby blocks
            for (int i = 0; i < bodies.Length; i++)
            {
                if (bodies[i].CompareTag("block"))
                {
                    // With physics quality 1 blocks never fracture, so only their fixed joints are
                    // removed and they fly off whole.
                    FixedJoint[] joints = bodies[i].GetComponents<FixedJoint>();
                    foreach (FixedJoint joint in joints)
                    {
                        Destroy(joint);
                    }
                }
            }
            yield return null;
        }

        // Apply explosion force
        Collider[] cols = Physics.OverlapSphere(transform.position, explosionDistance);
        // Rigidbodies are collected first, once each, so a body with several colliders is pushed
        // once.
        List<Rigidbody> rigidbodies = new List<Rigidbody>();
        foreach (Collider col in cols)
        {
            if (col.attachedRigidbody != null && !rigidbodies.Contains(col.attachedRigidbody))
            {
                rigidbodies.Add(col.attachedRigidbody);
            }
        }
        foreach (Rigidbody rb in rigidbodies)
        {
            // Upward modifier 1.0 lifts the push point, so blocks are thrown up as well as
            // outward.
            rb.AddExplosionForce(explosionForce, transform.position, explosionDistance, 1.0f, ForceMode.Impulse);
        }
    }

}
