/*
 * Empty Unity component whose start and per-frame hooks do nothing.
 */
using UnityEngine;

public class SFXDoorClosed : MonoBehaviour {

    void Start() {
      
    }

    void Update() {
      
    }
}
