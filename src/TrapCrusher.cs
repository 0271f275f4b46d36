/*
 * Kills the player outright when a collider on layer 10 enters this trigger.
 */
using UnityEngine;

public class TrapCrusher : MonoBehaviour
{

    PlayerMain playerScript;
    
	void Start () 
    {
        playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
	
    void OnTriggerEnter(Collider coli)
    {
        if (coli.gameObject.layer == 10)
        {
            playerScript.instantKill();
        }
    }
}
