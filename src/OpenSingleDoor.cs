/*
 * Opens a door when its 3D switch button is pressed, or when doTouch is called from other code.
 * Start hooks the button delegates and reads the door's clip names. Each activation is refused
 * while either clip plays or after a one-time use; otherwise it plays the switch sound, enables
 * the traps on first use and starts the opening coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(UIButton3D))]
public class OpenSingleDoor : MonoBehaviour 
{
	public Camera cameraOpenDoor;
	
	UIButton3D  buttonSwitch;
	
	public Animation singleDoor;
	
	public bool doorOpened;
	
	public AudioClip SFXOpenDoor;
	public AudioClip SFXCloseDoor;
	public AudioClip SFXSwitch;
	
	Transform parentTransform;
	public ActivateTrap[] traps;
	bool firstTime = false;
	
	int totalTraps;
	
	string animationOpen;
	string animationClose;
	
	public bool oneTimeUse = false;
	bool doorUsed = false;
	
	
	void Awake() 
	{
		// Counted once here, so traps assigned after Awake are not counted.
		totalTraps = traps.Length;
		buttonSwitch = gameObject.GetComponent<UIButton3D>();
		parentTransform = transform.parent;
	}
	
	void Start() 
	{
		
		// parseInput filters raw pointer events before parseTouch is raised as the value-changed
		// delegate.
		buttonSwitch.AddInputDelegate(parseInput);
		buttonSwitch.AddValueChangedDelegate(parseTouch);
		
		if (singleDoor != null) 
		{
			// The first enumerated state becomes the open clip, and each later state overwrites
			// the close clip, so the last one is kept.
			foreach (AnimationState state in singleDoor) 
			{
				if(animationOpen == null) 
				{
					animationOpen = state.name;
				}
				else 
				{
					animationClose = state.name;
				}
			}
		}
	}
	
	void parseInput( ref POINTER_INFO ptr ) 
	{ 
		// Use this for a button that shouldnt slide
		if( ptr.evt != POINTER_INFO.INPUT_EVENT.PRESS ) {
			ptr.evt = POINTER_INFO.INPUT_EVENT.NO_CHANGE;
		}
	}
	
	void parseTouch(IUIObject obj)
	{
		if(singleDoor.IsPlaying(animationOpen) || singleDoor.IsPlaying(animationClose) || (oneTimeUse && doorUsed)) 
		{
			return;
		}
		
		AudioSource.PlayClipAtPoint(SFXSwitch, GameManager.playerTransform.position, 0.4F);
		
		// firstTime is never reset, so the traps are enabled only once, even for a reusable door.
		if(totalTraps > 0 && !firstTime) 
		{
			firstTime = true;
			for(int i = 0; i < totalTraps; i++) 
			{
				traps[i].enabled = true;
			}		
		}
		openDoor();
	}
	
	/// <summary>
	/// Runs the same checks and steps as parseTouch, for callers that have no button event.
	/// </summary>
	public void doTouch() 
	{
		if(singleDoor.IsPlaying(animationOpen) || singleDoor.IsPlaying(animationClose) || (oneTimeUse && doorUsed)) 
		{
			return;
		}
		
		AudioSource.PlayClipAtPoint(SFXSwitch, GameManager.playerTransform.position, 0.4F);
		
		if(totalTraps > 0 && !firstTime) 
		{
			firstTime = true;
			for(int i = 0; i < totalTraps; i++) 
			{
				traps[i].enabled = true;
			}		
		}
		openDoor();
	}
	
	
	IEnumerator animOpenDoor() 
	{
		// With a camera, the door waits 2 seconds in all before opening and turns the camera off 2
		// seconds after the cross-fade starts. Without a camera, it waits 1 second.
		if(cameraOpenDoor != null) 
		{
			cameraOpenDoor.enabled = true;
			yield return new WaitForSeconds(1f);
		}
		
		yield return new WaitForSeconds(1f);
		AudioSource.PlayClipAtPoint(SFXOpenDoor, GameManager.playerTransform.position, 0.4F);
		singleDoor.CrossFade(animationOpen);
		
		if(cameraOpenDoor != null) 
		{
			yield return new WaitForSeconds(2f);
			cameraOpenDoor.enabled = false;
		}
	}
	
	IEnumerator animCloseDoor() 
	{
		yield return new WaitForSeconds(1f);
		singleDoor.CrossFade(animationClose);
		
		AudioSource.PlayClipAtPoint(SFXCloseDoor, GameManager.playerTransform.position, 0.4F);
		// The object is deactivated as soon as the close cross-fade starts.
		gameObject.active = false;
	}
	
	void openDoor() 
	{
		// doorUsed is set before the coroutine runs, so a second press is rejected at once.
		if(oneTimeUse) 
		{
			doorUsed = true;
		}
		doorOpened = true;
		parentTransform.animation.CrossFade("Switch On");
		StartCoroutine("animOpenDoor");
	}
	
	void closeDoor() 
	{
		doorOpened = false;
		parentTransform.animation.CrossFade("Switch Off");
		StartCoroutine("animCloseDoor");
	}
}
