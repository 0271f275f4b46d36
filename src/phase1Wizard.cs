/*
 * Scripts a wizard that trains the player in a duel. startInitialQuest freezes the player and
 * switches to the wizard's camera; startBattle turns on the navigation agent and combat mode.
 * During the battle, Update chases the player and OnTriggerEnter reacts to portals by teleporting
 * behind the player and to weapon hits by blocking. endTraining runs after six teleports or
 * twenty-one blocks, returns both to a calm state, opens the door and shows the end dialog.
 */
using UnityEngine;
using System.Collections;

public class phase1Wizard : MonoBehaviour {

	public Transform	deadPosition;
	public UIPanelManager dialogPanelManager;
	public Camera mainCamera;
	public Camera headCamera;
	public Camera talkingCamera;
	public Transform teleportEffect;
	
	private Transform	thisTransform;
	private Transform playerTransform;
	private PlayerMain playerScript;
	public GameObject door;
	public Camera cameraWizard;
	public float closestDistance=5f;
	public AudioClip SFXTeleport;
	private bool initialBattleStart=false;
	
	private int magicHits;
	private int staffHits;
	private NavMeshAgent AIAgent;
	private float lastDamage;
	private CameraCollisions mainCameraScript;
	
	void Awake(){
		thisTransform=transform;
		AIAgent=GetComponent<NavMeshAgent>();
		// Higher layers take priority, so a staff hit overrides a block, and both override
		// thinking and base-layer clips such as run.
		animation["thinking"].layer=1;	
		animation["staffBlock"].layer=3;
		animation["staffHit"].layer=5;
	}
	
	// The player and its cameras come with the prefabs, after the level's objects wake.
	void Start(){
		playerTransform=GameManager.playerTransform;
		playerScript=playerTransform.GetComponent<PlayerMain>();
		mainCamera=playerScript.getMainCameraObj();
		headCamera=playerScript.getHeadCameraObj();
		mainCameraScript=mainCamera.GetComponent<CameraCollisions>();
	}
	
	public void makeHit(float damage, Vector3 position, Quaternion rotation){
		playerScript.getEnemyHit(damage,position,rotation);
	}

	public void startInitialQuest(){
		//talk to wizzard
		playerScript.enabled=false;
		headCamera.enabled=false;
		mainCamera.enabled=false;
		mainCameraScript.targetLookAtOffset.y=2;
		cameraWizard.enabled=true;
		animation.CrossFade("thinking");
		playerScript.playAnimation("idle1");
		playerTransform.LookAt(thisTransform);
	}
	
	public void startBattle(){
		AIAgent.enabled=true;
		// Setting lastDamage to now lets the first block register at once.
		lastDamage=Time.time;
		AIAgent.enabled=true;
		playerScript.enabled=true;
		playerScript.setCombatMode(true);
		playerScript.addMana(100);
		gameObject.layer=14; //enemies
		initialBattleStart=true;
		animation.CrossFade("combatModeA");
	}
	
	/// <summary>
	/// Returns the squared distance, so with closestDistance 5 the wizard stops within about 2.24
	/// units.
	/// </summary>
	private float calculateDistance(){
		return (playerTransform.position-thisTransform.position).sqrMagnitude;
	}
	
	//follow the player until close enough
	void Update () {
		//look at each other
		Vector3 playerPosition=new Vector3(playerTransform.position.x,thisTransform.position.y,playerTransform.position.z);
		// Aiming at the player at the wizard's own height keeps it turning only around the
		// vertical axis.
		thisTransform.LookAt(playerPosition);
		if(initialBattleStart){
			if(calculateDistance()>closestDistance){
				// While a block or hit clip plays, the wizard neither changes animation nor moves.
				if(!animation.IsPlaying("staffBlock") && !animation.IsPlaying("staffHit")){
					animation.CrossFade("run");
					AIAgent.SetDestination(playerTransform.position);
				}
			}else{
				// Within range the agent stops and the wizard holds its combat stance.
				AIAgent.Stop();
				animation.CrossFade("combatModeA");
				
			}
		}
	}
	
	/// <summary>
	/// Moves to deadPosition, plays the death clip and disables Update.
	/// </summary>
	public void dieNow(){
		thisTransform.position=deadPosition.position;
		gameObject.layer=22; //dead enemies
		animation.Play ("die1");
		enabled=false;
	}
	
	public void enablePlayerScript(bool activate){
		playerScript.enabled=activate;
	}
	
	//for make mage teleport
	void MakeTeleport(){
		AudioSource.PlayClipAtPoint(SFXTeleport, playerTransform.position);
		Vector3 playerBehind=playerTransform.TransformDirection(Vector3.forward*-1);
		// 3 units behind the player, whichever way it faces; the +1.5 on Z is world Z.
		Vector3 finalTeleport=playerTransform.position+playerBehind*3;
		finalTeleport.z+=1.5f;
		thisTransform.position=finalTeleport;
		Vector3 positionEffect=new Vector3(thisTransform.position.x,thisTransform.position.y+1.5f,thisTransform.position.z);
		PoolManager.Pools["Explosions"].Spawn(teleportEffect,positionEffect,thisTransform.rotation);
		magicHits++;
		// The sixth teleport ends training; earlier ones strike back half a second later through
		// attack.
		if(magicHits>5){
			endTraining();
		}else{
			StartCoroutine("attack");
		}
	}
	
	IEnumerator attack(){
		yield return new WaitForSeconds(0.5f);
		animation.CrossFade("staffHit");
	}
	
	
	void endTraining(){
		// Clearing the overlay flag keeps the pause menu from opening over the end dialog.
		GameManager.canOverlayWindow=false;
		initialBattleStart=false;
		AIAgent.enabled=false;
		playerScript.enabled=false;
		playerScript.setCombatMode(false);
		playerScript.playAnimation("idle1");
		gameObject.layer=12; //npc
		animation.Stop();
		animation.CrossFade("idle");
		openDoor();
		// disableDelay stops Update two seconds later; until then the wizard keeps facing the
		// player.
		StartCoroutine("disableDelay");
		
		mainCamera.enabled=false;
		playerScript.changeCameraCulling(200);
		talkingCamera.enabled=true;
		dialogPanelManager.BringIn("End battle");
		AIAgent.enabled=false;
	}
	
	IEnumerator disableDelay(){
		yield return new WaitForSeconds(2);
		enabled=false;
	}
	
	void openDoor () {
		door.active=false;
	}
	
	//For make defense
	void MakeDefense(){
		animation.CrossFade("staffBlock");
		staffHits++;
		// The twenty-first block ends training.
		if(staffHits>20){
			endTraining();
		}
	}	
	
	void OnTriggerEnter (Collider coli){
		if(initialBattleStart){
			int layer=coli.gameObject.layer;
			if(layer==13){ //portal
				MakeTeleport();
			}else if(layer==21 || layer==24){ //weapon or magic staff
			//must block, else do nothing
				if(playerScript.imAttacking(21)==21 || playerScript.imAttacking(24)==24){
					if(Time.time>=lastDamage){
						//store the last damage
						lastDamage=Time.time+0.25f;
						MakeDefense();
					}
				}
			}
		
		}
	}
}
