/*
 * A one-time chest. The first layer-10 contact opens it, plays its animation and grants the
 * reward. It also plays an opening sound, then a collect sound one second later. The experience
 * reward spawns a pooled score text showing the value and adds the same value to the player.
 */
using UnityEngine;
using System.Collections;

public class Chest : MonoBehaviour {
	
	public enum chestRewards {
		experience
	}
	
	public chestRewards whatContain;
	
	public Transform scorePrefab;
	
	public Transform scorePosition;
	
	public AudioClip SFXOpenChest;
	public AudioClip SFXCollectItem;
	
	private PlayerMain playerScript;
	
	/// <summary>
	/// The amount shown and added as experience, 50 by default.
	/// </summary>
	public int value = 50;
	
	private bool chestOpen;
	void Start () {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}
	
	void OnTriggerEnter (Collider coli) {
		
		if(coli.gameObject.layer == 10 && !chestOpen) {
			
			// Set before anything else, so later trigger entries are ignored.
			chestOpen = true;
			
			animation.CrossFade("ChestAnim");
			
			switch(whatContain) {
				
			case chestRewards.experience:
				
				Transform score = PoolManager.Pools["Text"].Spawn(scorePrefab, scorePosition.position, GameManager.playerTransform.rotation);
				Score myScoreScript = score.GetComponent<Score>();
				
				myScoreScript.showScore(value);
				
				playerScript.addExperience(value);
				
				break;
			
			}
			
			if(SFXOpenChest != null) {
				AudioSource.PlayClipAtPoint(SFXOpenChest, GameManager.playerTransform.position, 0.4f);
			}
			
			StartCoroutine("SFXCollect");
			
		}
		
	}
	
	IEnumerator SFXCollect() {
		
		yield return new WaitForSeconds(1);
		
		AudioSource.PlayClipAtPoint(SFXCollectItem, GameManager.playerTransform.position, 0.4f);
		
	}
	
}
