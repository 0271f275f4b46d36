/*
 * Deals the public damage amount to the player whenever a collider on layer 10 enters this
 * trigger.
 */
using UnityEngine;

public class TrapAxe : MonoBehaviour
{

    PlayerMain playerScript;
    Transform thisTransform;

    public float damage = 40.0f;

    void Awake()
    {
        thisTransform = transform;
    }

    void Start()
    {
        playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
    }

    void OnTriggerEnter(Collider coli)
    {
        if (coli.gameObject.layer == 10)
        {
            // The point on the entering collider's bounds closest to the axe's origin is used as
            // the hit position.
            Vector3 hitPoint = coli.ClosestPointOnBounds(thisTransform.position);
            playerScript.getEnemyHit(damage, hitPoint, thisTransform.rotation);
        }
    }
}
