/*
 * Runs a one-shot trap when a layer 10 collider enters: after one second it plays a sound and
 * animation, then disables the assigned collider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(BoxCollider))]
public class TrapDoor : MonoBehaviour 
{
    public BoxCollider colliderToDisable;
    public AudioClip SFXTrap;

    Transform thisTransform;

    void Awake()
    {
        thisTransform = transform;
    }

    IEnumerator StartTrap()
    {
        yield return new WaitForSeconds(1);
        AudioSource.PlayClipAtPoint(SFXTrap, thisTransform.position);
        animation.CrossFade("TrapBoneAction");
        yield return new WaitForSeconds(0.25f);
        // The collider is turned off a quarter second after the animation starts, so it stays
        // solid until then.
        colliderToDisable.enabled = false;
    }

    void OnTriggerEnter(Collider coli)
    {
        if (coli.gameObject.layer == 10)
        {
            StartCoroutine("StartTrap");
            enabled = false;
        }
    }

}
