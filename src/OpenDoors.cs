using UnityEngine;
using System.Collections;

/// <summary>
/// Switch for a double door, on the "Cube" child of a UseSwitch and worked by the Use button.
/// Same path as OpenSingleDoor.doTouch, with both doors playing their default clip together.
/// </summary>
public class OpenDoors : MonoBehaviour 
{
	public Animation doorLeft;
	public Animation doorRight;
	
	public AudioClip SFXOpenDoor;
	public AudioClip SFXSwitch;
	
	Transform parentTransform;
	public ActivateTrap[] traps;
	bool firstTime = false;
	
	int totalTraps;
	
	public bool oneTimeUse = false;
	bool doorUsed = false;
	
	void Awake() 
	{
		totalTraps = traps.Length;
		parentTransform = transform.parent;
	}
	
	/// <summary>
	/// Ignored while either door moves or once a one-time switch was used. Traps are armed on the
	/// first accepted use only.
	/// </summary>
	public void doTouch() 
	{
		if(doorLeft.IsPlaying(doorLeft.clip.name) || doorRight.IsPlaying(doorRight.clip.name) || (oneTimeUse && doorUsed)) 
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
		
		if(oneTimeUse) 
		{
			doorUsed = true;
		}
		parentTransform.animation.CrossFade("Switch On");
		StartCoroutine("animOpenDoors");
	}
	
	IEnumerator animOpenDoors() 
	{
		yield return new WaitForSeconds(1f);
		AudioSource.PlayClipAtPoint(SFXOpenDoor, GameManager.playerTransform.position, 0.4F);
		doorLeft.Play();
		doorRight.Play();
	}
}
