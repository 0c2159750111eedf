using UnityEngine;

/// <summary>
/// Bomb that turns into its explosion prefab on its first trigger contact, then removes itself.
/// </summary>
public class BombExplosion : MonoBehaviour
{
    public GameObject explosion;        // Explosion instance
    private bool isExploded = false;    // Did we already spawn an explosion?

    private void OnTriggerEnter(Collider info)
    {
        // Destroy only takes effect at the end of the frame, so a second trigger in the same frame
        // would spawn a second explosion without this flag.
        if (!isExploded)
        {
            isExploded = true;
            Instantiate(explosion, transform.position, transform.rotation);     // Spawn explosion
            Destroy(gameObject);                                                // Destroy bomb object
        }
    }
}
