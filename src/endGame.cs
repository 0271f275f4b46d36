/*
 * Runs the closing cutscene and credits. activate places the player and dark mage, switches to
 * this object's camera and starts resurrectDarkMage. That coroutine ends by starting the crystals
 * and re-enabling this component. spawnPortal then chains showDruid, makePlayerRun and showCredits
 * through coroutines that share cameraTarget and rotateAround. LateUpdate steers the camera from
 * those fields until showingCredits is set. From then on it scrolls the credits and counts taps,
 * and the second tap loads the main menu before the 62-second timeout does.
 */
using UnityEngine;
using System.Collections;

public class endGame : MonoBehaviour {
	public	Transform	darkMage;
	public	Transform	darkMageIniPos;
	public	Transform	playerIniPos;

	public	AudioSource	endGameMusic;
	public	AudioSource	creditsMusic;
	public	MusicController	musicManagerScr;

	public	AudioClip[]	SFXClip;

	private	PlayerMain	playerScript;
	private	Transform	thisTransform;
	private Camera		thisCamera;
	private	CutScene	cutSceneScript;

	public	ParticleEmitter	smokeEffect;

	public	GameObject	manaSource;
	public	Transform	crystals;
	private	RotateCrystals	crystalsScript;

	public	GameObject	portal;
	public	GameObject	druid;
	private	Transform	druidTransform;
	public	Transform	fireball;

	/// <summary>
	/// What LateUpdate aims at or orbits; while it is null the camera does not move.
	/// </summary>
	private	Transform	cameraTarget;

	public	SpriteText	cutSceneText;

	public	GameObject	finalMages;
	public	finalSceneMages[]	finalSceneMagesScript;
	private	bool	rotateAround = false;

	public	MeshRenderer	blackWindow;
	public	SpriteText	creditsText;
	public	Transform	creditsRoll;
	public	string	creditsSpa;
	public	string	creditsEng;
	public	string	creditsGer;
	private	bool	showingCredits = false;
	/// <summary>
	/// Counts only touches that begin while credits show; at 2 the menu loads.
	/// </summary>
	private	int	touches = 0;

	/// <summary>
	/// Indexed by step in each language: 0 is the dark mage's line, 1 the druid's line, 2 the first
	/// credits screen.
	/// </summary>
	public	string[]	conversationEng;
	public	string[]	conversationSpa;
	public	string[]	conversationGer;

	void Awake(){
		thisTransform = transform;
		thisCamera = camera;
		// The cutscene camera stays off until activate turns it on.
		thisCamera.enabled = false;
		cutSceneScript = GetComponent<CutScene> ();
		crystalsScript = crystals.GetComponent<RotateCrystals>();
		druidTransform = druid.GetComponent <Transform>();
		// The fireball spell plays once so showDruid can fade back to the looping combat-ready
		// pose.
		druidTransform.animation["WizardFireBallSpell"].wrapMode = WrapMode.Once;
		druidTransform.animation["WizardCombatReadyA"].wrapMode = WrapMode.Loop;
	}
	// Use this for initialization
	void Start () {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
		musicManagerScr = GameObject.Find("Music Manager").GetComponent<MusicController>();
		cutSceneScript.changeTarget = GameManager.playerTransform;
		// LateUpdate stays off until resurrectDarkMage has set cameraTarget, so the camera does
		// not turn early.
		enabled = false;
	}
	
	/// <summary>
	/// Needs Start to have run first, because it uses playerScript and musicManagerScr.
	/// </summary>
	public void activate(){
		Destroy(manaSource.gameObject);
		musicManagerScr.stopMusic();
		endGameMusic.Play();
		GameManager.playerTransform.position = playerIniPos.position;
		GameManager.playerTransform.rotation = playerIniPos.rotation;
		darkMage.position = darkMageIniPos.position;
		thisTransform.LookAt(darkMage.position);

		thisCamera.enabled = true;
		playerScript.animation.Stop();
		playerScript.animation.CrossFade("combatMode1");
		cutSceneScript.startCutScene();
		StartCoroutine("resurrectDarkMage");
		enabled = false;
	}

	IEnumerator switchAnimation(){
		yield return new WaitForSeconds(2f);
		darkMage.animation.CrossFade ("idle-1");
	}

	IEnumerator resurrectDarkMage(){
		yield return new WaitForSeconds(10f);
		AudioSource.PlayClipAtPoint (SFXClip[0], GameManager.playerTransform.position);
		PoolManager.Pools["Explosions"].Spawn(smokeEffect, darkMageIniPos.position, darkMageIniPos.rotation);
		darkMage.animation.Stop();
		// Keeps the mage's own height so LookAt turns it only around the vertical axis.
		Vector3 darkMageLook = new Vector3(playerIniPos.position.x, darkMage.position.y, playerIniPos.position.z);
		darkMage.LookAt(darkMageLook);
		darkMage.animation.CrossFade ("emo-4");
		// Runs alongside this coroutine and fades the mage into idle 2 s after the emote.
		StartCoroutine ("switchAnimation");
		if(GameManager.Lang == GameManager.Languages.spanish){
			cutSceneText.Text = conversationSpa[0];
		}else if(GameManager.Lang == GameManager.Languages.english){
			cutSceneText.Text = conversationEng[0];
		}else if(GameManager.Lang == GameManager.Languages.german){
			cutSceneText.Text = conversationGer[0];
		}
		cutSceneText.Hide(false);
		yield return new WaitForSeconds(5f);
		cutSceneText.Hide(true);
		yield return new WaitForSeconds(3f);
		playerScript.animation.CrossFade ("magicLightSpell");
		yield return new WaitForSeconds(0.5f);
		AudioSource.PlayClipAtPoint(SFXClip[1], GameManager.playerTransform.position);		
		crystalsScript.activate();
		cameraTarget = crystals;
		// Turns LateUpdate back on, now easing the camera toward the crystals.
		enabled = true;
	}

	/// <summary>
	/// Fallback so the credits end after 62 s even with no taps.
	/// </summary>
	IEnumerator loadMainMenuDelay(){
		yield return new WaitForSeconds(62f);
		loadMainMenu();
	}

	void loadMainMenu(){
		// Stopping by name works here because showCredits started this coroutine with a string.
		StopCoroutine("loadMainMenuDelay");
		playerScript.gameController.setUpdateWhenLoading (true);
		playerScript.gameController.gameFinished = true;
		playerScript.gameController.setLevelToLoad (1);
		playerScript.gameController.setSavedGame (false);
		playerScript.gameController.setLoadFromMainMenu (false);
		playerScript.gameController.setDestroyObjects (true);
		// The game controller flags are set before the load, so the next scene reads them.
		Application.LoadLevel (2);
	}

	/// <summary>
	/// Runs after the frame's Update calls, so it acts on this frame's positions.
	/// </summary>
	void LateUpdate(){
		if(showingCredits){
			if(Input.touchCount > 0){
				if(Input.GetTouch(0).phase == TouchPhase.Began){
					touches++;
					if(touches >= 2){
						loadMainMenu();
					}
				}
			}
			// The roll rises 0.05 units per second along its own up axis.
			creditsRoll.Translate(0f, 0.05f * Time.deltaTime, 0f);
		}else{
			if(cameraTarget != null){
			if(rotateAround){
				// At 6 degrees per second a full orbit of the target takes 60 s.
				thisTransform.RotateAround(cameraTarget.position, Vector3.up, Time.deltaTime * 6f);
			}else{
				Quaternion rotation = Quaternion.LookRotation(cameraTarget.position - thisTransform.position, Vector3.up);
				// With t = deltaTime × 2 (about 0.033 at 60 fps), each frame closes about 3% of
				// the remaining angle, so the turn eases out.
				thisTransform.rotation  = Quaternion.Slerp(thisTransform.rotation, rotation, Time.deltaTime * 2f);
			}
		}
		}
	}

	public void spawnPortal(){
		AudioSource.PlayClipAtPoint (SFXClip[2], GameManager.playerTransform.position);
		PoolManager.Pools["Explosions"].Spawn(smokeEffect, crystals.position, crystals.rotation);
		// Turns on the portal and all its children.
		portal.SetActiveRecursively(true);
		StartCoroutine("showDruid");
	}

	IEnumerator showDruid(){
		yield return new WaitForSeconds(4f);
		druidTransform.animation.CrossFade ("WizardCombatReadyA");
		// The druid is aimed on the flat plane at the dark mage before it is shown, so it appears
		// already facing him.
		Vector3 newLook = new Vector3(darkMage.position.x, druidTransform.position.y, darkMage.position.z);
		druidTransform.LookAt (newLook);
		druid.SetActiveRecursively(true);
		cutSceneText.Text = null;
		yield return new WaitForSeconds(3f);
		if(GameManager.Lang == GameManager.Languages.spanish){
			cutSceneText.Text = conversationSpa [1];
		}else if(GameManager.Lang == GameManager.Languages.english){
			cutSceneText.Text = conversationEng [1];
		}else if(GameManager.Lang == GameManager.Languages.german){
			cutSceneText.Text = conversationGer [1];
		}
		cutSceneText.Hide (false);
		yield return new WaitForSeconds(1.0f);
		druidTransform.animation.CrossFade ("WizardFireBallSpell");
		yield return new WaitForSeconds(1.5f);
		AudioSource.PlayClipAtPoint (SFXClip [3], GameManager.playerTransform.position);
		druidTransform.animation.CrossFade ("WizardCombatReadyA");
		// The fireball starts 1.5 units above the druid and moves at 6 units per second along its
		// forward axis in world space.
		Vector3 newPos = new Vector3(druidTransform.position.x, druidTransform.position.y + 1.5f, druidTransform.position.z);
		Transform objectSpell = PoolManager.Pools["Spells"].Spawn (fireball, newPos, druidTransform.rotation);
		cameraTarget = objectSpell;
		Rigidbody fireballRB =  objectSpell.GetComponent<Rigidbody>();			
		fireballRB.velocity = objectSpell.TransformDirection(Vector3.forward * 6f);
		yield return new WaitForSeconds(2f);
		cutSceneText.Hide (true);
		yield return new WaitForSeconds (3f);
		// Five seconds after the text hides, the camera returns to the player and the druid is
		// removed.
		cameraTarget = GameManager.playerTransform;
		Destroy (druid.gameObject);
		Vector3 lookPortal = new Vector3(portal.transform.position.x, GameManager.playerTransform.position.y, portal.transform.position.z);
		GameManager.playerTransform.LookAt (lookPortal);
		StartCoroutine ("makePlayerRun");
	}

	IEnumerator makePlayerRun(){
		yield return new WaitForSeconds(2f);
		GameManager.playerTransform.animation.CrossFade ("run");
		// Calls simpleRun once a frame for 100 frames, so the run time follows the frame rate
		// (about 1.7 s at 60 fps).
		for(int i=0; i<100; i++){
			playerScript.simpleRun();
			yield return null;
		}
		yield return new WaitForSeconds(2f);
		PoolManager.Pools["Explosions"].Spawn(smokeEffect, crystals.position, crystals.rotation);
		portal.SetActiveRecursively(false);
		yield return new WaitForSeconds(2f);
		cameraTarget = darkMage;
		finalMages.SetActiveRecursively (true);
		// Starts exactly three mages, so finalSceneMagesScript needs at least three entries.
		for(int i=0; i<3; i++){
			finalSceneMagesScript[i].startMoving();
		}
		yield return new WaitForSeconds(2f);
		// The camera orbits the dark mage for 9.5 s, then the credits start.
		rotateAround = true;
		yield return new WaitForSeconds(9.5f);
		showCredits();
	}

	public void showCredits(){
		endGameMusic.Stop ();
		creditsMusic.Play ();
		if(GameManager.Lang == GameManager.Languages.spanish){
			creditsText.Text = conversationSpa [2];
		}else if(GameManager.Lang == GameManager.Languages.english){
			creditsText.Text = conversationEng [2];
		}else if(GameManager.Lang == GameManager.Languages.german){
			creditsText.Text = conversationGer [2];
		}
			
		// Moves up 1.2 here and down 1 in newCredits, so the roll starts its scroll 0.2 above its
		// scene position.
		creditsRoll.Translate (0f, 1.2f, 0f);
		blackWindow.renderer.enabled = true;
		creditsText.Hide (false);
		StartCoroutine ("loadMainMenuDelay");
		StartCoroutine ("newCredits");
	}
	
	IEnumerator newCredits(){
		yield return new WaitForSeconds(4f);
		creditsText.Text = null;
		creditsRoll.Translate (0f, -1f, 0f);
		if(GameManager.Lang == GameManager.Languages.spanish){
			creditsText.Text = creditsSpa;
		}else if(GameManager.Lang == GameManager.Languages.english){
			creditsText.Text = creditsEng;
		}else if(GameManager.Lang == GameManager.Languages.german){
			creditsText.Text = creditsGer;
		}
		// From here LateUpdate scrolls the credits and counts taps instead of moving the camera.
		showingCredits = true;
	}
}
