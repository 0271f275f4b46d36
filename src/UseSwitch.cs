/*
 * While a layer 10 collider is inside the switch trigger, it shows the player's use button and
 * places the door scripts from its child named Cube in GameManager's static fields; leaving the
 * trigger clears them and hides the button.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class UseSwitch : MonoBehaviour 
{
    OpenDoors scriptOpenDoor;
    OpenSingleDoor scriptOpenSingleDoor;

    PlayerMain playerScript;

    void Awake()
    {
        
        // If no such child exists, both door script fields stay null.
        Transform switchChild = transform.FindChild("Cube"); //has door scripts
        if (switchChild != null)
        {
            scriptOpenDoor = switchChild.GetComponent<OpenDoors>();
            scriptOpenSingleDoor = switchChild.GetComponent<OpenSingleDoor>();
        }
    }

    void Start()
    {
        playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
    }

    void OnTriggerEnter(Collider coli)
    {
        if (coli.gameObject.layer == 10)
        {
            // Only non-null scripts are written, so a field already set elsewhere is kept when
            // this switch lacks that script.
            if (scriptOpenDoor != null) { GameManager.scriptOpenDoor = scriptOpenDoor; }
            if (scriptOpenSingleDoor != null) { GameManager.scriptOpenSingleDoor = scriptOpenSingleDoor; }
            playerScript.showUseButton(true);
        }
    }

    void OnTriggerExit(Collider coli)
    {
        if (coli.gameObject.layer == 10)
        {
            // Both fields are cleared, whichever of them this switch set.
            GameManager.scriptOpenDoor = null;
            GameManager.scriptOpenSingleDoor = null;
            playerScript.showUseButton(false);
        }
    }
}
