/*
 * Runs the player character of a touch, keyboard and gamepad action game. Each frame Update reads
 * touches, arrow keys and the on-screen joystick, turns the character, applies falling and
 * gravity, and then calls playerAnimations. playerAnimations turns queued attack and magic presses
 * and the joystick direction into animations, spells and CharacterController moves. The object
 * survives scene loads, and reAssignGameObjects, guarded by alreadyReassigned, finds the scene's
 * cameras, HUD panels, buttons and managers that Update and the HUD methods use. Health, mana,
 * shield and buff flags live in MyHealth, and level, experience and stats in GameManager statics,
 * which this class reads and updates. Timed effects run as coroutines started by name so they can
 * be stopped by name.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Awake reads the CharacterController with GetComponent; this attribute makes Unity add one when
/// the script is attached, so that lookup has a component to return.
/// </summary>
[RequireComponent (typeof(CharacterController))]
public class PlayerMain : MonoBehaviour {

	/// <summary>
	/// playerState holds the current movement state. stateWanted holds what the input asked for
	/// this frame, lastStrafe the last movement mode entered and lastDirection the previous frame's
	/// state; the rotation code compares them.
	/// </summary>
	public enum state
	{
		idle,
		running,
		walkingBack,
		falling,
		dodgeToLeft,
		dodgeToRight,
		strafeToLeft,
		strafeToRight
	}
	
	public pauseMenuFunctions pauseMenuScript;
	public SpriteText levelHUD;
	private Transform levelHUDTransform;
	private UIPanelManager dialogPanelManager;
	private Camera cameraUI;
	public UIPanelManager panelText;
	public UIPanelManager panelHitPoints;
	public SpriteText spriteHitPoints;
	/// <summary>
	/// Combo counter shown by showHitPoints; delayDismissHitPoints sets it back to 0 after three
	/// quiet seconds.
	/// </summary>
	private int currentHitPoints;
	/// <summary>
	/// Time.time of the last counted hit; a gap longer than 1.5 s restarts the combo at 1.
	/// </summary>
	private float lastHit;
	private GameManager gameManagerScript;
	public Transform slashTransform;
	public Joystick moveJoystick;
	public Joystick cameraHeadJoystick;
	public Transform cameraPivot;
	public Transform headCamera;
	public Transform ancientPowerCamera;
	public UIButton attackButton;
	public UIButton magicButton;
	public UIButton blockButton;
	public UIButton dodgeLeftButton;
	public UIButton dodgeRightButton;
	public UIButton targetButton;
	public Transform minimapCamera;
	public Transform minimapIcon;
	private Camera overlayCamera;
	public FadeScript fadeCameraScript;
	/// <summary>
	/// Flat amount subtracted from each enemy hit when not blocking; computed by
	/// calculatePlayerDefenseReduction from GameManager.playerDefense.
	/// </summary>
	private float playerDefenseReduction;
	/// <summary>
	/// Flat amount subtracted from each enemy hit while the block animation plays.
	/// </summary>
	private float playerBlockingReduction;
	public Transform prefabLevelUp;
	public UIPanelManager panelLevelUp;
	public SpriteText levelUpNumber;
	public AudioClip levelUpSFX;
	/// <summary>
	/// Experience totals needed to leave each level, indexed by player level minus one;
	/// addExperience compares the running total GameManager.experience against them.
	/// </summary>
	public int[] experienceLevels;
	/// <summary>
	/// Cached length of experienceLevels, set in Awake; addExperience only levels up while the
	/// index is below it.
	/// </summary>
	private int howManyExperienceLevels;
	public int ancientPowerDuration = 15;
	public int divineStrengthDuration = 15;
	public float ancientPowerMultiplier = 2.0f;
	public float divineStrengthMultiplier = 2.0f;
	protected bool ancientPower;
	public Transform ancientPowerGroundEffect;
	public ParticleEmitter[] prefabAncientPower;
	public ParticleEmitter divineStrengthEmitter;
	public UIPanelManager ancientPowerPanelManager;
	public UIPanelManager divineStrengthPanelManager;
	public UIPanelManager trueVisionPanelManager;
	public AudioClip[] SFXGetHit;
	public AudioClip SFXAttackSwing;
	public AudioClip SFXAttackBlock;
	public AudioClip[] SFXAttackVoice;
	public AudioClip SFXDie;
	public AudioClip SFXGameOver;
	/// <summary>
	/// Index of the next get-hit clip; getHit cycles it from 0 to totalSFXGetHit and wraps.
	/// </summary>
	private int lastSFXGetHit;
	/// <summary>
	/// Last valid index of SFXGetHit, set in Awake as length minus one.
	/// </summary>
	private int totalSFXGetHit;
	public float SFXVolume = 0.4f;
	public Transform teleportEffect;
	public ParticleEmitter smokeEffect;
	public Transform targetSpell;
	public AudioClip[] SFXMagicSpell;
	public ParticleEmitter[] prefabRuneGlyph;
	public ParticleEmitter[] prefabBlessedGlyph;
	public ParticleEmitter[] prefabHeal;
	public Transform prefabArcaneCircle;
	public Transform[] prefabSpell;
	public float fireballSpeed = 25;
	public float tornadoSpeed = 3;
	public Transform musicControllerObject;
	private MusicController musicControllerScript;
	private Transform thisTransform;
	/// <summary>
	/// Set by attackCoolDown and consumed by playerAnimations on a later Update, which resets it
	/// after starting the swing.
	/// </summary>
	private bool buttonAttack = false;
	/// <summary>
	/// Set by touchMagicButton; playerAnimations reads it before buttonAttack, so a magic press in
	/// the same frame wins.
	/// </summary>
	private bool buttonMagic = false;
	public float speed = 9.0f;
	public float walkingBackSpeed = 4.0f;
	private CharacterController controller;
	private bool canRun = true;
	private Camera ancientPowerCameraObj;
	private Camera mainCameraObj;
	private Camera headCameraObj;
	private CameraAncientPower ancientPowerCameraScript;
	private CameraHead headCameraScript;
	private newMinimapCamera minimapCameraScript;
	private MinimapIconRotate minimapIconScript;
	private CameraDeath cameraDeathScript;
	private CameraCollisions cameraCollisionsScript;
	/// <summary>
	/// Numbers appended to animation names ("idle1", "attack3", ...) to rotate through variants;
	/// idles cycle 1-2, attacks 1-3, spell animations 1-2.
	/// </summary>
	private int animLastIdle = 1;
	private int animLastAttack = 1;
	private int animLastSpell = 1;
	private int lastAttackSFX = 1;
	/// <summary>
	/// True for 0.5 s after an accepted attack press; presses inside that window are dropped, not
	/// queued.
	/// </summary>
	private bool attackCD;
	/// <summary>
	/// Set by checkEnemyDistance when a visible enemy is within enemyCheckRadius; it enables the
	/// target button, the combat idle animation and the true-vision roll after teleports.
	/// </summary>
	private bool combatMode;
	public float enemyCheckRadius = 25.0f;
	/// <summary>
	/// Enemy layer 14, the same layer OnTriggerStay and OnTriggerExit test by number.
	/// </summary>
	private LayerMask enemyLayer = 1 << 14;
	public GameObject spellManagerGameObject;
	private SpellManager mSpell;
	private MyHealth mHealth;
	/// <summary>
	/// Last active layer-14 trigger seen by OnTriggerStay; imDoingSomething clears someoneBlocking
	/// once it is null or inactive.
	/// </summary>
	private Transform enemyBlocking;
	/// <summary>
	/// Shield instance created by castShield or castShieldGreen and parented to the player;
	/// destroyShieldBall removes it.
	/// </summary>
	private Transform shieldBall;
	/// <summary>
	/// Idle buttons are drawn at 25% opacity and switch to normalColor while pressed or dragged.
	/// </summary>
	private Color alphaColor = new Color(1.0f, 1.0f, 1.0f, 0.25f);
	private Color normalColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	/// <summary>
	/// Earliest time the next hit may deal damage. A hit at t = 10.0 with canReceiveDamageAfter 0.5
	/// sets it to 10.5, so hits before then only spawn the hit effect.
	/// </summary>
	private float lastTimeReceivedDamage = 0.0f;
	public float canReceiveDamageAfter = 0.5f;
	[HideInInspector]
	public bool imDead = false;
	/// <summary>
	/// True while an enemy trigger lies within 60 degrees of the wanted movement direction;
	/// imDoingSomething then sets canRun false.
	/// </summary>
	private bool someoneBlocking = false;
	/// <summary>
	/// One entry per Unity layer (32); entries left at 0 make that layer use the camera's far clip
	/// plane, so changeCameraCulling only limits the layers it writes.
	/// </summary>
	private float[] cameraDistances = new float[32];
	/// <summary>
	/// Found by name on the first moveToSpawnPoint call and reused afterwards.
	/// </summary>
	private GameObject SpawnPoint;
	private GameObject SpawnCameraPoint;
	/// <summary>
	/// Position where the current fall began; OnControllerColliderHit measures fall height from its
	/// y.
	/// </summary>
	private Vector3 vectorFalling = Vector3.zero;
	public MeleeWeaponTrail weaponTrail;
	/// <summary>
	/// Shared hit record filled by checkFalling's downward raycast.
	/// </summary>
	private RaycastHit hit;
	private UIPanelManager panelBackground;
	private UIPanelManager panelModalWindow;
	private SpriteText modalWindowTitle;
	private SpriteText modalWindowDescription;
	private UIButton modalWindowIcon;
	private SpriteText modalWindowIconText;
	public bool alreadyReassigned = false;
	
	private UIButton arrowIcon;
	
	
	/// <summary>
	/// Pixel x that splits the screen: touches that begin left of it drive the movement joystick or
	/// HUD buttons, touches right of it turn the character. Computed once in Awake with integer
	/// division, so a 1025-pixel-wide screen gives 512.
	/// </summary>
	private float halfScreen;
	
	/// <summary>
	/// Raised 2 units in each transform's local space before the line-of-sight linecasts to
	/// enemies, so the test runs above ground level.
	/// </summary>
	public Vector3 playerOffset = new Vector3(0.0f, 2.0f, 0.0f);
	
	/// <summary>
	/// Layers 8, 17 and 29 count as ground for checkFalling's raycast; a fall only ends on contact
	/// with layer 8 or 17.
	/// </summary>
	private LayerMask fallingMask = (1 << 8) | 
																	(1 << 17) | 
																	(1 << 29);
	
	private EZScreenPlacement LeftBackgroundJoystick;
	public float jTextureW = 100.0f;
	public float jTextureH = 100.0f;
	/// <summary>
	/// Gravity for normal moves and falls. Code subtracts g × deltaTime from the velocity and
	/// multiplies by deltaTime again in Move, so at 60 fps a frame moves 600 / 3600 ≈ 0.167 units
	/// down.
	/// </summary>
	private float playerGravity = 600.0f;
	/// <summary>
	/// Gravity for strafe and walk-back moves; there it accumulates into the stored move direction
	/// each frame.
	/// </summary>
	private float playerGravityStrafe = 20.0f;
	private UIPanelManager useButtonPanel;
	/// <summary>
	/// Base degrees of turn per pixel of horizontal touch drag; GameManager.rotateSpeed / 180 is
	/// added to it.
	/// </summary>
	private float smoothValue = 3.5f;
	/// <summary>
	/// Base Slerp rate for turning towards targetRotation, also raised by rotateSpeed / 180.
	/// </summary>
	private float smoothRotation = 6.0f;
	private bool trueVision = false;
	/// <summary>
	/// HUD button layer (18), hit by the UI camera ray to tell a button touch from a joystick
	/// touch.
	/// </summary>
	private LayerMask HUDMask = 1 << 18;
	/// <summary>
	/// UI layer (11); a right-side drag that starts over it does not turn the character.
	/// </summary>
	private LayerMask UIMask = 1 << 11;
	
	public state playerState;
	public WhenLevelLoads gameController;
	
	
	/// <summary>
	/// Texture of the floating left joystick, moved under the finger by drawJoystick and hidden by
	/// hideVerticalJoystick.
	/// </summary>
	private GUITexture LeftTouchPadGUITexture;
	public float inAirMultiplier = 0.75f;
	public float jBTextureW = 0.0f;
	public float jBTextureH = 0.0f;
	public float jCTextureW = 0.0f;
	public float jCTextureH = 0.0f;
	
	/// <summary>
	/// Finger ids tracked across frames; -1 means no finger. Left drives movement, right turns the
	/// view, touchButtonId is the finger that pressed a HUD button and receives the release.
	/// </summary>
	private int leftFingerId = -1;
	private int rightFingerId = -1;
	private int touchButtonId = -1;
	/// <summary>
	/// Layer 8 blocks dodges and line of sight to enemies.
	/// </summary>
	private LayerMask wallMask =  1 << 8;
	
	/// <summary>
	/// Synthetic press and release events built in Start and passed by ref to the button handlers,
	/// so keys, gamepad buttons and raw touches reuse the same handlers as real button input.
	/// </summary>
	private POINTER_INFO pressEvt;
	private POINTER_INFO releaseEvt;
	/// <summary>
	/// Level-up effect from the most recent level-up; dismissLevelUpPanel copies it before waiting.
	/// </summary>
	private Transform trPrefabLevelUp;
	/// <summary>
	/// True while a button handler sees a press or drag; Update ignores right-side drags for
	/// turning while it is set.
	/// </summary>
	private bool touchGUIIcon = false;
	/// <summary>
	/// Yaw the character turns towards in Update. Touch drags, target lock, checkpoints and strafe
	/// changes set it; it is reset to the current rotation whenever the player is placed somewhere,
	/// so Update does not turn the player back.
	/// </summary>
	private Quaternion targetRotation;
	
	/// <summary>
	/// World-space directions fixed when a strafe or walk-back starts and scaled by speed;
	/// playerAnimations reuses them each frame while that state lasts.
	/// </summary>
	private Vector3 moveDirectionRight;
	private Vector3 moveDirectionLeft;
	private Vector3 moveDirectionBack;
	/// <summary>
	/// State at the start of the previous movement pass; Update's rotation code checks it to snap
	/// rather than slerp after a strafe.
	/// </summary>
	private state lastDirection;
	
	/// <summary>
	/// True while the left finger owns the joystick; it selects the rotation path in Update.
	/// </summary>
	private bool touchMovement;
	/// <summary>
	/// Shield local position saved before a dodge moves the shield under dodgePoint;
	/// returnShieldParent restores it.
	/// </summary>
	private Vector3 lastShieldPos;
	public Transform dodgePoint;
	/// <summary>
	/// Facing held while strafing or walking back; reapplied every frame of that movement.
	/// </summary>
	private Quaternion strafeRotation;
	private state lastStrafe;
	/// <summary>
	/// Direction the input asks for this frame; used for the fall drift and for which direction
	/// OnTriggerStay checks for blocking enemies.
	/// </summary>
	private state stateWanted;
	
	
	/// <summary>
	/// Range(0, 100) returns 0 to 99, so the chance is (faith + 1) in 100: faith 30 passes for the
	/// 31 values 0..30, and faith 99 or more always passes.
	/// </summary>
	private void shouldActivateTrueVision() {
		int randomNumber = UnityEngine.Random.Range(0, 100);
		if (randomNumber <= GameManager.playerFaith) {
			activateTrueVision(true);
		}
	}
	
	
	
	/// <summary>
	/// The visual effect and the 20 s timeout run as two separate coroutines.
	/// </summary>
	private void instantiateTrueVision() {
		StartCoroutine("trueVisionEffect");
		StartCoroutine("disableTrueVision");
	}
	
	
	/// <summary>
	/// Spawns the effect from the "Spells" pool, plays its clip half a second later and hands the
	/// instance back to the pool 1.5 s after that.
	/// </summary>
	private IEnumerator trueVisionEffect() {
		Transform trueVisionTransform = PoolManager.Pools["Spells"].Spawn(prefabSpell[6], thisTransform.position, thisTransform.rotation);
		yield return new WaitForSeconds(0.5f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[13], thisTransform.position, SFXVolume);
		PoolManager.Pools["Spells"].Despawn(trueVisionTransform, 1.5f);
	}
	
	
	/// <summary>
	/// Ends true vision 20 seconds after it started.
	/// </summary>
	private IEnumerator disableTrueVision() {
		yield return new WaitForSeconds(20);
		activateTrueVision(false);
	}
	
	
	/// <summary>
	/// While trueVision is true, playerAnimations lets Teleport cast without mana and teleportSpell
	/// skips the animation and most of the delay.
	/// </summary>
	public void activateTrueVision(bool _activate) {
		if (_activate) {
			trueVisionPanelManager.BringIn("True Vision");
			instantiateTrueVision();
			trueVision = true;
		} else {
			trueVision = false;
			trueVisionPanelManager.Dismiss();
		}
	}
	
	
	/// <summary>
	/// The string names the panel to bring in on the panel manager.
	/// </summary>
	public void showUseButton(bool _show) {
		if (_show) {
			useButtonPanel.BringIn("Use button Panel");
		} else {
			useButtonPanel.Dismiss();
		}
	}
	
	
	/// <summary>
	/// The target button is only touched in combat mode; outside it checkEnemyDistance keeps it
	/// hidden already.
	/// </summary>
	public void hideControls(bool _hide) {
		attackButton.Hide(_hide);
		magicButton.Hide(_hide);
		blockButton.Hide(_hide);
		dodgeLeftButton.Hide(_hide);
		dodgeRightButton.Hide(_hide);
		if (_hide) {
			if (combatMode) {
				targetButton.Hide(true);
			}
		} else {
			if (combatMode) {
				targetButton.Hide(false);
			}
		}
	}
	
	
	/// <summary>
	/// Clears canOverlayWindow, which switches off Update's touch and turning code, shows the
	/// overlay camera and hides the joystick. Unlike showModalWindow it does not check the flag
	/// first, and the description argument is not used here.
	/// </summary>
	public void showDialogWindow(string description) {
		GameManager.canOverlayWindow = false;
		overlayCamera.enabled = true;
		hideVerticalJoystick();
		
		
		dialogPanelManager.BringIn("Panel Talking");
	}
	
	
	/// <summary>
	/// Ignored while another overlay holds canOverlayWindow. The new-spell icon and its text are
	/// hidden, so the window shows only title and description over a black background.
	/// </summary>
	public void showModalWindow(string title, string description) {
		
		
		if (GameManager.canOverlayWindow) {
			GameManager.canOverlayWindow = false;
			overlayCamera.enabled = true;
			hideVerticalJoystick();
			modalWindowIcon.Hide(true);
			modalWindowIconText.Hide(true);
			modalWindowTitle.Text = title;
			modalWindowDescription.Text = description;
			panelBackground.BringIn("Black background");
			panelModalWindow.BringIn("Help Panel");
			GameManager.pauseGame(false);				
		}
	}
	
	
	/// <summary>
	/// Dismissed after 15 s unless hidePanelText stops the timer and dismisses it first.
	/// </summary>
	public void showPanelText() {
		panelText.BringIn("Text Panel");
		StartCoroutine("dismissPanelText");
	}
	
	
	public void hidePanelText() {
		StopCoroutine("dismissPanelText");
		panelText.Dismiss();
	}
	
	
	private IEnumerator dismissPanelText() {
		yield return new WaitForSeconds(15);
		panelText.Dismiss();
	}
	
	
	/// <summary>
	/// Falls back to the level spawn point when no checkpoint was reached. In both cases the
	/// minimap camera and icon are refreshed afterwards.
	/// </summary>
	public void moveToLastCheckpoint() {
		if (GameManager.lastCheckpoint == null) {
			moveToSpawnPoint();
		} else {
		
		thisTransform.position = GameManager.lastCheckpoint.position;
		thisTransform.rotation = GameManager.lastCheckpoint.rotation;
		
		// Keeps Update from turning the player back to the pre-teleport facing.
		targetRotation = thisTransform.rotation;
		
		cameraPivot.position = GameManager.lastCameraCheckpoint.position;
		cameraPivot.rotation = GameManager.lastCameraCheckpoint.rotation;
		}
	
		minimapCameraScript.MoveMinimap();
		minimapIconScript.rotateIcon();
		
	}
	
	
	/// <summary>
	/// Places the player and camera at the objects named "Spawn Point" and "Spawn Camera Point" and
	/// makes them the current checkpoint.
	/// </summary>
	public void moveToSpawnPoint() {
		if (SpawnPoint == null) {
			SpawnPoint = GameObject.Find("Spawn Point");
			SpawnCameraPoint = GameObject.Find("Spawn Camera Point");
		}
		
		
		Transform spawnPointTransform = SpawnPoint.transform;
		Transform cameraSpawnPointTransform = SpawnCameraPoint.transform;
		
		
		transform.position = spawnPointTransform.position;
		transform.rotation = spawnPointTransform.rotation;
	
		targetRotation = thisTransform.rotation;
		
		cameraPivot.position = cameraSpawnPointTransform.position;
		cameraPivot.rotation = cameraSpawnPointTransform.rotation;
		
		GameManager.lastCheckpoint = spawnPointTransform;
		GameManager.lastCameraCheckpoint = cameraSpawnPointTransform;
		
		// Without a saved game the checkpoint to load goes back to 0, which paramsLevel treats as
		// "start at the spawn point".
		if (gameController != null) {
			if (!gameController.getSavedGame()) {
				GameManager.checkpointToLoad = 0;
			}
		
		}
		
	}
	
	
	/// <summary>
	/// Looks through the children of "Checkpoints" for the Checkpoint whose id equals
	/// GameManager.checkpointToLoad and uses the first match; each checkpoint's first child gives
	/// the camera position. paramsLevel sets targetRotation after this.
	/// </summary>
	public void moveToCheckpointSaved() {
		
		GameObject checkpointsObject = GameObject.Find("Checkpoints");
		if (checkpointsObject != null) {
			Transform checkpointsTransform = checkpointsObject.GetComponent<Transform>();
			if (checkpointsTransform != null) {
				foreach (Transform childTransform in checkpointsTransform) {
    				Checkpoint checkpointScript = childTransform.GetComponent<Checkpoint>();
					// Every child is expected to carry a Checkpoint component.
					if (checkpointScript.checkpointId == GameManager.checkpointToLoad) {
						transform.position = childTransform.position;
						transform.rotation = childTransform.rotation;
						GameManager.lastCheckpoint = childTransform;
						Transform lastCameraPosition = childTransform.GetChild(0).GetComponent<Transform>();
						GameManager.lastCameraCheckpoint = lastCameraPosition;
						cameraPivot.position = lastCameraPosition.position;
						cameraPivot.rotation = lastCameraPosition.rotation;
						break;
					}
				}
			}
		}
		
	}
	
	
	/// <summary>
	/// Unity calls this with the build index after a scene load; the object survives loads because
	/// of DontDestroyOnLoad in Awake.
	/// </summary>
	void OnLevelWasLoaded(int level) {
		paramsLevel(level);
	}
	
	
	/// <summary>
	/// A level of -1 means "use WhenLevelLoads.levelLoaded". Indices 0 to 2 change nothing; from 3
	/// up the player goes to the spawn point, cameras are switched on and finger tracking is
	/// cleared. From 4 up the joystick and minimap are also reset. Levels 3 to 8 then get cull and
	/// far-clip distances; other levels keep the previous ones. A saved checkpoint then overrides
	/// the spawn position, and targetRotation is taken from the final facing. Level 5, for example,
	/// spawns, restarts the joystick and limits culling to 120.
	/// </summary>
	public void paramsLevel(int level) {
		
		if (level == -1) {
			level = WhenLevelLoads.levelLoaded;
		}
		
		if (level > 2) {
			Shader.WarmupAllShaders();
			moveToSpawnPoint();
			GameManager.bossFight = false;
			mainCameraObj.enabled = true;
			cameraUI.enabled = true;
			cameraCollisionsScript.enabled = true;
			resetFingersId();
			
			// Reasserts the spawn point as last checkpoint when the lookup in moveToSpawnPoint
			// found it.
			if (SpawnPoint != null) {
				GameManager.lastCheckpoint = SpawnPoint.transform;
			}
			
			if (level > 3) {
				// restart joystick
				moveJoystick.Restart();
				moveJoystick.tapCount = 0;
				minimapCameraScript.MoveMinimap();
				minimapIconScript.setVariables();
				minimapIconScript.rotateIcon();
			}
			
			switch (level) {
				case 3:
					// Only level 3 changes the controller's step height.
					controller.stepOffset = 0.75f;
					changeCameraCulling(55);
					changeCameraFarClipPlane(55);
				break;
				case 4:
					changeCameraCulling(160);
					changeCameraFarClipPlane(160);
				break;
				case 5:
					changeCameraCulling(120);
					changeCameraFarClipPlane(120);
				break;
				case 6:
					changeCameraCulling(120);
					changeCameraFarClipPlane(120);
				break;
				case 7:
					changeCameraCulling(200);
					changeCameraFarClipPlane(200);
				break;
				case 8:
					changeCameraCulling(200);
					changeCameraFarClipPlane(200);
				break;
			}
			
			
			if (gameController != null) {
				// Checkpoint 0 is the spawn point, so only higher ids move the player again.
				if (gameController.getSavedGame() && GameManager.checkpointToLoad > 0) {
					moveToCheckpointSaved();
				}
			}
			targetRotation = thisTransform.rotation;
			
		}
		
	}
	
	
	/// <summary>
	/// Starts from strength, applies the divine-strength multiplier, then adds a dexterity bonus.
	/// Range(1, 300) returns 1 to 299, so the bonus chance is dexterity / 299. Strength 20 with
	/// divine strength (×2) gives 40; dexterity 30 gives a 30/299 chance of adding 30 / 2 + 5 = 20,
	/// for 60.
	/// </summary>
	public float getWeaponDamage() {
		float returnDamage = GameManager.playerStrength;
		if (mHealth.iveDivineStrength()) {
			returnDamage *= divineStrengthMultiplier;
		}
		
		// dexterity adds to damage
		int randomNumber = UnityEngine.Random.Range(1, 300);
		if (randomNumber <= GameManager.playerDexterity) {
			returnDamage += ((GameManager.playerDexterity / 2) + 5);
		}
		
		return returnDamage;
	}
	
	
	/// <summary>
	/// Keeps this component alive across scene loads and caches components on this object. Scene
	/// objects are looked up later, in reAssignGameObjects.
	/// </summary>
	void Awake() {
		
		UnityEngine.Object.DontDestroyOnLoad(this);
		
		thisTransform = transform;
		controller  = GetComponent<CharacterController>();
		ancientPowerCameraObj = ancientPowerCamera.GetComponent<Camera>();
		ancientPowerCameraScript = ancientPowerCamera.GetComponent<CameraAncientPower>();
		mHealth = GetComponent<MyHealth>();
		totalSFXGetHit = SFXGetHit.Length - 1;
		
		GameObject gameControllerObject = GameObject.FindGameObjectWithTag("GameController");
		if (gameControllerObject != null) {
			gameController = gameControllerObject.GetComponent<WhenLevelLoads>();
		}
		
		howManyExperienceLevels = experienceLevels.Length;
		
		// Taken once from the screen width at Awake; later resolution changes do not update it.
		halfScreen = Screen.width / 2;
	}
	
	
	/// <summary>
	/// Sets the starting state, lets the first hit deal damage only after the start time, and
	/// computes the defense reductions from the current stats.
	/// </summary>
	void Start () {
		
		playerState = state.idle;
		lastTimeReceivedDamage = Time.time;
		calculatePlayerDefenseReduction();
		
		LeftTouchPadGUITexture = GameObject.Find("LeftTouchPad").GetComponent<GUITexture>();
		LeftBackgroundJoystick = GameObject.Find("Left Background Joystick").GetComponent<EZScreenPlacement>();
		
		// The handlers only read evt, so these two events are built once and reused for every
		// emulated press and release.
		pressEvt = new POINTER_INFO();
		pressEvt.evt = POINTER_INFO.INPUT_EVENT.PRESS;
		
		releaseEvt = new POINTER_INFO();
		releaseEvt.evt = POINTER_INFO.INPUT_EVENT.RELEASE_OFF;
		
		
		
	}
	
	
	public Camera getMainCameraObj() {
		return mainCameraObj;
	}
	
	
	public Camera getHeadCameraObj() {
		return headCameraObj;
	}
	
	
	public Camera getUICameraObj() {
		return cameraUI;
	}
	
	
	/// <summary>
	/// Runs its body only once per lifetime, because of alreadyReassigned. Buttons and joysticks
	/// are looked up only when not already assigned. Input delegates are registered for attack,
	/// magic and block; target and dodge buttons are instead driven from Update's HUD raycast and
	/// from keys.
	/// </summary>
	public void reAssignGameObjects() {
		
		if (alreadyReassigned) {
			return;
		}
		
		gameManagerScript = GameManager.thisTransform.GetComponent<GameManager>();
		
		mainCameraObj = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
		cameraPivot = mainCameraObj.transform;
		
		cameraUI = GameObject.Find("UI Camera").GetComponent<Camera>();
		
		cameraCollisionsScript = mainCameraObj.GetComponent<CameraCollisions>();
		cameraDeathScript = mainCameraObj.GetComponent<CameraDeath>();
		
		headCameraObj = headCamera.GetComponent<Camera>();
		headCameraScript = headCamera.GetComponent<CameraHead>();
		
		minimapIcon = GameObject.Find("Player icon").transform;
		if (minimapIcon != null) {
			minimapIconScript = minimapIcon.GetComponent<MinimapIconRotate>();
		}
		
		minimapCamera = GameObject.Find("new Minimap Camera").transform;
		minimapCameraScript = minimapCamera.GetComponent<newMinimapCamera>();
		
		spellManagerGameObject = GameObject.Find("Spell Manager");
		
		if (spellManagerGameObject != null) {
			mSpell = spellManagerGameObject.GetComponent<SpellManager>();
		}
		
		// Layers are set on this object's animation clips, so later CrossFades on higher layers
		// override lower ones.
		addLayersAnimations();
		
		if (attackButton == null) {
			attackButton = GameObject.FindGameObjectWithTag("GUIAttackButton").GetComponent<UIButton>();
			blockButton = GameObject.FindGameObjectWithTag("GUIBlockButton").GetComponent<UIButton>();
			magicButton = GameObject.FindGameObjectWithTag("GUICastButton").GetComponent<UIButton>();
			moveJoystick = GameObject.Find("LeftTouchPad").GetComponent<Joystick>();
			cameraHeadJoystick = GameObject.Find("RightTouchPad").GetComponent<Joystick>();
			dodgeRightButton = GameObject.Find("Dodge Right").GetComponent<UIButton>();
			dodgeLeftButton = GameObject.Find("Dodge Left").GetComponent<UIButton>();
			targetButton = GameObject.Find("Target button").GetComponent<UIButton>();
			// The head camera gets the newly found right touch pad as its joystick.
			headCameraScript.reAssignJoystick(cameraHeadJoystick);
		}
		
		attackButton.AddInputDelegate(parseAttackButton);
		magicButton.AddInputDelegate(parseMagicButton);
		blockButton.AddInputDelegate(parseBlockButton);
		
		attackButton.SetColor(alphaColor);
		magicButton.SetColor(alphaColor);
		blockButton.SetColor(alphaColor);
		dodgeRightButton.SetColor(alphaColor);
		dodgeLeftButton.SetColor(alphaColor);
		targetButton.SetColor(alphaColor);
		
		ancientPowerPanelManager = GameObject.Find("Ancient Power Manager").GetComponent<UIPanelManager>();
		divineStrengthPanelManager = GameObject.Find("Divine Strength Manager").GetComponent<UIPanelManager>();
		trueVisionPanelManager = GameObject.Find("True Vision Manager").GetComponent<UIPanelManager>();
		
		mHealth.healthBar = GameObject.FindGameObjectWithTag("GUIHealthBar").GetComponent<UIProgressBar>();
		mHealth.manaBar = GameObject.FindGameObjectWithTag("GUIManaBar").GetComponent<UIProgressBar>();
		
		levelHUDTransform = GameObject.Find("Player Level HUD").GetComponent<Transform>();
		
		// Health and mana come from the values held in GameManager.
		mHealth.setHealth(GameManager.health);
		mHealth.setMana(GameManager.mana);
		
		languageButtons lang = GameObject.Find("Spanish Translations").GetComponent<languageButtons>();
		lang.doTranslations();
		
		pauseMenuScript = GameObject.Find("PauseFunctions").GetComponent<pauseMenuFunctions>();
		levelHUD = GameObject.Find("Player Level HUD").GetComponent<SpriteText>();
		panelText = GameObject.Find("PText").GetComponent<UIPanelManager>();
		
		fadeCameraScript = GameObject.Find("Fade Script").GetComponent<FadeScript>();
		
		panelLevelUp = GameObject.Find("Level Up Text").GetComponent<UIPanelManager>();
		levelUpNumber = GameObject.Find("Level Number").GetComponent<SpriteText>();
		
		musicControllerObject = GameObject.Find("Music Manager").GetComponent<Transform>();
		musicControllerScript = musicControllerObject.GetComponent<MusicController>();
		
		panelHitPoints = GameObject.Find("Hit points").GetComponent<UIPanelManager>();
		spriteHitPoints = GameObject.Find("Hit text").GetComponent<SpriteText>();
		
		panelBackground = GameObject.Find("Panel Background").GetComponent<UIPanelManager>();
		
		panelModalWindow = GameObject.Find("Help Panel Manager").GetComponent<UIPanelManager>();
		modalWindowTitle = GameObject.Find("Title Modal").GetComponent<SpriteText>();
		modalWindowDescription = GameObject.Find("Description Modal").GetComponent<SpriteText>();
		modalWindowIcon = GameObject.Find("New Spell Icon").GetComponent<UIButton>();
		modalWindowIconText = GameObject.Find("New Spell Text").GetComponent<SpriteText>();
		
		overlayCamera = GameObject.Find("Overlay Camera").GetComponent<Camera>();
		
		
		dialogPanelManager = GameObject.Find("Dialog Manager").GetComponent<UIPanelManager>();
		
		levelHUD.Text = GameManager.playerLevel.ToString();
		
		arrowIcon = GameObject.Find("Arrow Icon").GetComponent<UIButton>();
		
		// Levels of two digits need the HUD text shifted.
		if (GameManager.playerLevel > 9) {
			fixPlayerLevelHUDPosition();
		}
		
		// Applies the saved "hide controls" option to the freshly found buttons.
		hideControls(GameManager.hideControls);
		
		useButtonPanel = GameObject.Find("Use button Panel Manager").GetComponent<UIPanelManager>();
		
		alreadyReassigned = true;
	}
	
	
	/// <summary>
	/// Writes the same cull distance to eight layers of the shared array and applies it to the
	/// main, head and ancient-power cameras; all other layers stay at 0 and use each camera's far
	/// clip plane.
	/// </summary>
	public void changeCameraCulling(int max) {
		cameraDistances[0] = max;
		cameraDistances[8] = max;
    cameraDistances[12] = max;
    cameraDistances[14] = max;
    cameraDistances[22] = max;
		cameraDistances[23] = max;
		cameraDistances[26] = max;
		cameraDistances[27] = max;
		
		mainCameraObj.layerCullDistances = cameraDistances;
		headCameraObj.layerCullDistances = cameraDistances;
		ancientPowerCameraObj.layerCullDistances = cameraDistances;
	}
	
	
	/// <summary>
	/// Only the main and head cameras get the new far clip plane.
	/// </summary>
	public void changeCameraFarClipPlane(int max) {
		mainCameraObj.farClipPlane = max;
		headCameraObj.farClipPlane = max;
	}
	
	
	/// <summary>
	/// Moves the level HUD text to a fixed local x; called when the level has two digits.
	/// </summary>
	private void fixPlayerLevelHUDPosition() {
		Vector3 hudPosition = levelHUDTransform.localPosition;
		hudPosition.x = -0.01f;
		levelHUDTransform.localPosition = hudPosition;
	}
	
	
	/// <summary>
	/// Level 1 returns experienceLevels[0]; the last index reached is the array length minus one.
	/// </summary>
	public int getPlayerExperienceNextLevel() {
		return experienceLevels[GameManager.playerLevel - 1];
	}
	
	
	/// <summary>
	/// Experience total at which the current level began: level 1 gives 0, level 3 gives
	/// experienceLevels[1].
	/// </summary>
	public int getPlayerExperienceCurrentLevel() {
		if (GameManager.playerLevel >= 2) {
			return experienceLevels[GameManager.playerLevel - 2];
		} else {
			return 0;
		}
	}
	
	
	/// <summary>
	/// Two seconds after the level-up, shows the arrow icon and a hint window in the current
	/// language. Any other language leaves title and description null. After 30 s the arrow is
	/// hidden if still visible.
	/// </summary>
	private IEnumerator touchSkillPointsHint() {
		yield return new WaitForSeconds(2.0f);
		arrowIcon.Hide(false);
		
		string titleHint = null;
		string descriptionHint = null;
		
		if (GameManager.Lang == GameManager.Languages.spanish) {
			titleHint = "Consejo";
			descriptionHint = "Toca este icono para repartir tus puntos de habilidad";
		} else if (GameManager.Lang == GameManager.Languages.english) {
			titleHint = "Hint";
			descriptionHint = "Touch this icon to manage your skill points";
		} else if (GameManager.Lang == GameManager.Languages.german) {
			titleHint = "Andeuten";
			descriptionHint = "Berühre dieses Symbol um die Skillpunkte zu verwalten.";
		}
		
		showModalWindow(titleHint, descriptionHint);
		
		
		
		yield return new WaitForSeconds(30);
		
		if (!arrowIcon.IsHidden()) {
			arrowIcon.Hide(true);
		}
		
	}
	
	
	/// <summary>
	/// Ignored when dead or at the level cap. A single call raises at most one level, even if the
	/// gain crosses several thresholds. Example: level 1 with 80 experience, threshold 100, gain 30
	/// gives 110, so level 2. The gain is added to the total whether or not a level was reached.
	/// </summary>
	public void addExperience(int howMuch) {
		if (imDead || GameManager.playerLevel == GameManager.maxLevel) {
			return;
		}
		
		
		int levelIndex = GameManager.playerLevel - 1;
		int newExperience = GameManager.experience + howMuch;
		
		
		if (levelIndex < howManyExperienceLevels) {
			if (newExperience >= experienceLevels[levelIndex]) {
				// Fix level HUD position
				if (GameManager.playerLevel == 9) {
					fixPlayerLevelHUDPosition();
				}
				GameManager.playerLevel++;
				
				string playerLevelString = GameManager.playerLevel.ToString();
				
				// Each level-up gives 2 physical points and 1 magic point, plus 1 more magic point
				// on reaching level 20.
				GameManager.physicPoints += 2;
				GameManager.magicPoints++;
				if (GameManager.playerLevel == 20) {
					GameManager.magicPoints++;
				}
				
				levelUpNumber.Text = "-" + playerLevelString + "-";
				levelHUD.Text = playerLevelString;
				
				if (levelUpSFX != null) {
					AudioSource.PlayClipAtPoint(levelUpSFX, thisTransform.position);
				}
				
				trPrefabLevelUp = (Transform)Instantiate(prefabLevelUp, thisTransform.position, thisTransform.rotation);
				
				panelLevelUp.BringIn("Level Up Panel");
				StartCoroutine("dismissLevelUpPanel");
				
				// Level 2 adds (2 × 10) / 5 = 4 to maximum and current health.
				float addHealthPoints = (GameManager.playerLevel * 10) / 5;
				
				mHealth.addMaxHealth(addHealthPoints);
				mHealth.addHealth(addHealthPoints);
				
				// Level 2 adds (2 × 10) / 4 = 5 to maximum and current mana.
				float addManaPoints = (GameManager.playerLevel * 10) / 4;
				
				mHealth.addMaxMana(addManaPoints);
				mHealth.addMana(addManaPoints);
				
				if (GameManager.playerLevel == 2 && GameManager.difficulty == GameManager.gameDifficulty.normal) {
					StartCoroutine("touchSkillPointsHint");
				}
				
			}
		}
		
		GameManager.experience += howMuch;
	
	}
	
	
	/// <summary>
	/// Hides the level-up panel after 4 s and destroys the effect it captured before waiting.
	/// </summary>
	private IEnumerator dismissLevelUpPanel() {
		// The effect it was started for: a second level-up within the wait makes its own.
		Transform levelUpEffect = trPrefabLevelUp;
		yield return new WaitForSeconds(4.0f);
		
		panelLevelUp.Dismiss();
		
		if (levelUpEffect != null) {
			Destroy(levelUpEffect.gameObject);
		}
	}
	
	
	public void instantKill() {
		mHealth.instantKill();
	}
	
	
	/// <summary>
	/// Runs once until Reset clears imDead: stops and removes any shield, plays one of two death
	/// animations at 50/50, plays death music and switches to the main camera with its death
	/// script. Last, it disables this component, so Update stops running.
	/// </summary>
	public void GameOver() {
		
		if (!imDead) {
			imDead = true;
			
			cameraCollisionsScript.changeRunningForwardPivot();
			
			StopCoroutine("castShield");
			StopCoroutine("castShieldGreen");
			
			destroyShieldBall();
			
			int rnd = UnityEngine.Random.Range(0, 100);
			if (rnd < 50) {
				animation.CrossFade("die1");
			} else {
				animation.CrossFade("die2");
			}
			
			AudioSource.PlayClipAtPoint(SFXDie, thisTransform.position, SFXVolume);
			
			musicControllerScript.playMusic(3);
			
			targetSpell.renderer.enabled = false;
			
			headCameraScript.enabled = false;
			cameraCollisionsScript.enabled = false;
			
			headCameraObj.enabled = false;
			mainCameraObj.enabled = true;
			cameraDeathScript.enabled = true;
			
			fadeCameraScript.DeathPanelFadeIn();
			
			targetButton.Hide(true);
			
			if (trueVision) {
				activateTrueVision(false);
			}
			
			// A joystick that is still shown is hidden before finger tracking is cleared.
			if (leftFingerId != -1) {
				hideVerticalJoystick();
			}
			
			resetFingersId();
			
			enabled = false;
		}
	}
	
	
	private void resetFingersId() {
		leftFingerId = -1; rightFingerId = -1; touchButtonId = -1;
	}
	
	
	/// <summary>
	/// Restores the main camera, full health and mana from the GameManager maximums and the idle
	/// state. The target marker is shown only if the current spell aims at a target. Boss music
	/// resumes if a boss fight is on.
	/// </summary>
	public void Reset() {
		
		cameraDeathScript.enabled = false;
		mainCameraObj.enabled = true;
		cameraCollisionsScript.enabled = true;
		headCameraObj.enabled = false;		
		mHealth.enabled = true;
		
		// Only the MyHealth shield flag is cleared here; GameOver already destroyed the shield
		// instance.
		mHealth.setShield(false);
		mHealth.setHealth(GameManager.maxHealth);
		mHealth.setMana(GameManager.maxMana);
		
		targetSpell.renderer.enabled = mSpell.isCurrentSpellTarget();
		imDead = false;
		playerState = state.idle;
		animation.Stop();
		animation.Play("idle1");
		if (!GameManager.bossFight) {
			musicControllerScript.playBackgroundMusic();
		} else {
			musicControllerScript.playBossMusic();
		}
		
		minimapCameraScript.MoveMinimap();
		minimapIconScript.rotateIcon();
	}
	
	
	/// <summary>
	/// Blocking hits play nothing. Otherwise the clips play in order and wrap: with 3 clips the
	/// order is 0, 1, 2, 0.
	/// </summary>
	public void getHit() {
		if (imBlocking()) {
			return;
		}
		animation.CrossFade("takingHit");
		AudioSource.PlayClipAtPoint(SFXGetHit[lastSFXGetHit], thisTransform.position, SFXVolume);
		
		if (lastSFXGetHit == totalSFXGetHit) {
			lastSFXGetHit = 0;
		} else { lastSFXGetHit++; }
	}
	
	
	public float getDivineStrengthMultiplier() {
		return divineStrengthMultiplier;
	}
	
	
	public float getAncientPowerMultiplier() {
		return ancientPowerMultiplier;
	}
	
	
	public void setDivineStrengthMultiplier(float newValue) {
		divineStrengthMultiplier = newValue;
	}
	
	
	public void setAncientPowerMultiplier(float newValue) {
		ancientPowerMultiplier = newValue;
	}
	
	
	public int getPlayerDefense() {
		return GameManager.playerDefense;
	}
	
	
	/// <summary>
	/// After 0.1 s, pushes the player backwards at running speed with SimpleMove for two frames.
	/// </summary>
	private IEnumerator retroceso() {
		yield return new WaitForSeconds(0.1f);
		
		
		
		int frames = 0;
		while (frames < 2) {
			Vector3 backDirection = thisTransform.TransformDirection(Vector3.forward * -1);
			controller.SimpleMove(backDirection * speed);
			frames++;
			yield return null;
		}
	}
	
	
	public void setHealthValue(float howMuch) {
		mHealth.setHealthValue(howMuch);
	}
	
	
	public void setManaValue(float howMuch) {
		mHealth.setManaValue(howMuch);
	}
	
	
	public void addHealth(float howMuch) {
		mHealth.addHealth(howMuch);
	}
	
	
	public void addMana(float howMuch) {
		mHealth.addMana(howMuch);
	}
	
	
	public void delHealth(float howMuch) {
		mHealth.delHealth(howMuch);
	}
	
	
	/// <summary>
	/// Blood spawns only with the blood option on and while not blocking.
	/// </summary>
	public void showBlood(Vector3 position, Quaternion rotation) {
		if (GameManager.blood && !imBlocking()) {
			PoolManager.Pools["Effects"].Spawn(gameManagerScript.randomRedBlood(), position, rotation);
		}
	}
	
	
	/// <summary>
	/// Defense 12 gives 12 × 0.65 / 6 = 1.3 off normal hits. The blocking value uses integer
	/// arithmetic, so defense 10 gives 40 / 6 = 6, not 6.67. Call this again whenever defense
	/// changes.
	/// </summary>
	public void calculatePlayerDefenseReduction() {
		
		playerDefenseReduction = GameManager.playerDefense * 0.65f / 6f;
		
		playerBlockingReduction = (GameManager.playerDefense * 4) / 6;
		
	}
	
	
	/// <summary>
	/// Ignored while dead or while the ancient-power camera cut plays. The hit effect always
	/// spawns, but damage applies at most once per canReceiveDamageAfter. With defense 12, a
	/// 10-point hit deals 8.7, or 2 when blocking. When the reduction is at least the damage,
	/// health is untouched.
	/// </summary>
	public void getEnemyHit(float howMuch, Vector3 position, Quaternion rotation) {
		
		if (imDead || ancientPowerCameraObj.enabled) {return;}
		
		PoolManager.Pools["Effects"].Spawn(gameManagerScript.getRandomHit(), position, rotation);
		
		
		float currentTime = Time.time;
		
		if (currentTime > lastTimeReceivedDamage) {
			
			lastTimeReceivedDamage = currentTime + canReceiveDamageAfter;
			
			if (imBlocking()) {
				howMuch -= playerBlockingReduction;
			} else {
				howMuch -= playerDefenseReduction;
			}
			
			if (howMuch > 0) {
				mHealth.delHealth(howMuch);
			}
		}
	}
	
	
	/// <summary>
	/// Any pending dismiss is stopped first, so the panel stays for 3 s after the latest hit.
	/// </summary>
	public void showHitPoints(bool enemyKilled) {
		
		float currentTime = Time.time;
		StopCoroutine("delayDismissHitPoints");
		
		// Continues the combo when the last hit was at most 1.5 s ago or the counter was reset.
		if (currentTime - lastHit <= 1.5f || currentHitPoints == 0) {
			lastHit = Time.time;
			
			currentHitPoints++;
			
			if (currentHitPoints == 1) {
				spriteHitPoints.Text = "1 hit";
			} else {
				if (enemyKilled) {
					// Range(1, 9) returns 1 to 8, one case per word.
					int lastCombo = UnityEngine.Random.Range(1, 9);
					switch(lastCombo) {
						case 1:
							spriteHitPoints.Text = "Nice!";
						break;
						case 2:
							spriteHitPoints.Text = "Good!";
						break;
						case 3:
							spriteHitPoints.Text = "Yes!";
						break;
						case 4:
							spriteHitPoints.Text = "Killer!";
						break;
						case 5:
							spriteHitPoints.Text = "Yeah!";
						break;
						case 6:
							spriteHitPoints.Text = "Fuck yeah!";
						break;
						case 7:
							spriteHitPoints.Text = "Superb!";
						break;
						case 8:
							spriteHitPoints.Text = "Awesome!";
						break;
						default:
							spriteHitPoints.Text = "Nice!";
						break;
					}
				} else {
					spriteHitPoints.Text = currentHitPoints.ToString() + " hits";
					// Checked from the largest divisor down: 40 shows "Awesome!", 30 "Perfect!",
					// 10 "Master!", 25 "Combo!", and other counts keep "N hits".
					if (currentHitPoints % 20 == 0) {
						spriteHitPoints.Text = "Awesome!";
					} else if (currentHitPoints % 15 == 0) {
						spriteHitPoints.Text = "Perfect!";
					} else if (currentHitPoints % 10 == 0) {
						spriteHitPoints.Text = "Master!";
					} else if (currentHitPoints % 5 == 0) {
						spriteHitPoints.Text = "Combo!";
					}
				}
			}
			
			panelHitPoints.DismissImmediate();
			panelHitPoints.BringIn("Panel Hit Points");
			StartCoroutine("delayDismissHitPoints");
			
		} else {
			
			// A gap longer than 1.5 s starts a new combo at 1.
			lastHit = Time.time;
			currentHitPoints = 1;
			spriteHitPoints.Text = "1 hit";
			
			panelHitPoints.DismissImmediate();
			panelHitPoints.BringIn("Panel Hit Points");
			StartCoroutine("delayDismissHitPoints");
			
			
		} 
			
	}
	
	
	/// <summary>
	/// Three seconds without a new hit end the combo.
	/// </summary>
	private IEnumerator delayDismissHitPoints() {
		yield return new WaitForSeconds(3);
		
		currentHitPoints = 0;
		
		panelHitPoints.Dismiss();
	}
	
	
	/// <summary>
	/// Outside combat or while falling, only the refusal clip plays. Otherwise it turns the player
	/// towards the nearest enemy, by squared distance, that has no wall in the line between them.
	/// Only the horizontal direction is used, so the player stays upright.
	/// </summary>
	private void touchTargetButton() {
		
		if (!combatMode || playerState == state.falling) {
			AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
			return;
		}
		
		// Nothing happens, not even a sound, when no enemy collider is in range.
		Collider[] colliders = Physics.OverlapSphere(thisTransform.position, enemyCheckRadius, enemyLayer);
		if (colliders.Length > 0) {
			Transform enemyFocus = null;
			float shortestDistance = Mathf.Infinity;
			foreach (Collider collider in colliders) {
				Transform enemyTr = collider.transform;
				Vector3 direction = enemyTr.position - thisTransform.position;
				float magnitude = direction.sqrMagnitude;
				if (shortestDistance > magnitude && !Physics.Linecast(thisTransform.TransformPoint(playerOffset), enemyTr.TransformPoint(playerOffset), wallMask)) {
					shortestDistance = magnitude;
					enemyFocus = enemyTr;
				}
			}
			
			if (enemyFocus != null) {
				playerState = state.idle;
				if (SFXMagicSpell[12] != null) {
					AudioSource.PlayClipAtPoint(SFXMagicSpell[12], thisTransform.position, SFXVolume);
				}
				Vector3 lookAtPos = new Vector3(enemyFocus.position.x, thisTransform.position.y, enemyFocus.position.z);
				thisTransform.LookAt(lookAtPos);
				// Keeps Update from turning the player back after the lock-on.
				targetRotation = thisTransform.rotation;
				cameraCollisionsScript.changeRunningForwardPivot();
				thisTransform.forward = thisTransform.TransformDirection(Vector3.forward);
			} else {
				AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
			}
		}
	}
	
	
	/// <summary>
	/// Press locks onto a target, press and drag keep the button opaque, and any other event fades
	/// it. While paused or during the ancient-power camera the refusal clip plays on press and on
	/// every drag or no-change event.
	/// </summary>
	private void parseTargetButton(ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				targetButton.SetColor(normalColor);
				touchTargetButton();
			} else {
				AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
			}
		} else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				targetButton.SetColor(normalColor);
			} else {
				AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
			}
		} else {
			targetButton.SetColor(alphaColor);
		}
	}
	
	
	/// <summary>
	/// Press queues an attack through the cooldown. Press and drag set touchGUIIcon, so the finger
	/// on the button does not also turn the view; release clears it.
	/// </summary>
	private void parseAttackButton(ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				touchGUIIcon = true;
				attackButton.SetColor(normalColor);
				touchAttackButton();
			} 
		} else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				touchGUIIcon = true;
				attackButton.SetColor(normalColor);
			}
		} else {
			attackButton.SetColor(alphaColor);
			touchGUIIcon = false;
		}
	}
	
	
	public void playAnimation(string animString) {
		animation.CrossFade(animString);
	}
	
	
	/// <summary>
	/// Starts a block only when not already blocking, not casting and alive. The block animation
	/// plays on layer 2 with a 0.7 s weapon trail. imBlocking is true while the animation plays,
	/// and getEnemyHit, getHit and showBlood read that.
	/// </summary>
	private void parseBlockButton(ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				touchGUIIcon = true;
				blockButton.SetColor(normalColor);
				// No staff flash during divine strength, because flashStaff would switch off the
				// emitter that divine strength keeps on.
				if (!animation.IsPlaying("staffBlock")) {
					if (!imCastingSpell()) {
						if (!imDead) {
							if (!iveDivineStrength()) {
								StartCoroutine("flashStaff");
							}
							StopCoroutine("showWeaponTrail");
							StopCoroutine("blockWeaponTrail");
							StartCoroutine("blockWeaponTrail");
							animation.CrossFade("staffBlock");
							AudioSource.PlayClipAtPoint(SFXAttackBlock, thisTransform.position, SFXVolume);
						}
					}
				}
			} 
		} else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				touchGUIIcon = true;
				blockButton.SetColor(normalColor);
			}
		} else {
			blockButton.SetColor(alphaColor);
			touchGUIIcon = false;
		}
	}
	
	
	/// <summary>
	/// Casts a 1.5-unit ray to the right from 1.5 units above the feet against walls. A wall or a
	/// busy animation plays the refusal clip instead of dodging.
	/// </summary>
	private void parseDodgeRightButton(ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				dodgeRightButton.SetColor(normalColor);
				if (playerState != state.falling && !animation.IsPlaying("dodgeToRight")) {
					Vector3 raycastPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
					if (!Physics.Raycast(raycastPos, thisTransform.TransformDirection(Vector3.right), 1.5f, wallMask) && canDodge()) {
					playerState = state.dodgeToRight;
					
						// A shield is moved under dodgePoint for the dodge and put back after 1 s
						// by returnShieldParent.
						if (mHealth.iveShield()) {
							lastShieldPos = shieldBall.localPosition;
							shieldBall.parent = dodgePoint;
							StartCoroutine("returnShieldParent");
						}
				
							StopCoroutine("showWeaponTrail");
							StopCoroutine("blockWeaponTrail");
							
							StartCoroutine("blockWeaponTrail");
							
							animation.CrossFade("dodgeToRight");
							
							AudioSource.PlayClipAtPoint(SFXAttackBlock, thisTransform.position, SFXVolume);

					} else {
						AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
					}
				}
			} 
		} else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				dodgeRightButton.SetColor(normalColor);
			}
		} else {
			dodgeRightButton.SetColor(alphaColor);
		}
	}
	
	
	/// <summary>
	/// Mirror of parseDodgeRightButton, casting the wall ray to the left.
	/// </summary>
	private void parseDodgeLeftButton(ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				dodgeLeftButton.SetColor(normalColor);
				if (playerState != state.falling && !animation.IsPlaying("dodgeToLeft")) {
					Vector3 raycastPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
					if (!Physics.Raycast(raycastPos, thisTransform.TransformDirection(Vector3.left), 1.5f, wallMask) && canDodge()) {
						playerState = state.dodgeToLeft;

						if (mHealth.iveShield()) {
							lastShieldPos = shieldBall.localPosition;
							shieldBall.parent = dodgePoint;
							StartCoroutine("returnShieldParent");
						}

							StopCoroutine("showWeaponTrail");
							StopCoroutine("blockWeaponTrail");
							
							StartCoroutine("blockWeaponTrail");
							
							animation.CrossFade("dodgeToLeft");
							
							AudioSource.PlayClipAtPoint(SFXAttackBlock, thisTransform.position, SFXVolume);

					
					} else {
						AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
					}
				}
			} 
		} else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				dodgeLeftButton.SetColor(normalColor);
			}
		} else {
			dodgeLeftButton.SetColor(alphaColor);
		}
	}
	
	
	/// <summary>
	/// Press queues a cast through buttonMagic; playerAnimations checks mana and casts on the next
	/// frame.
	/// </summary>
	private void parseMagicButton(ref POINTER_INFO ptr) {
		if ( ptr.evt == POINTER_INFO.INPUT_EVENT.PRESS ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				touchGUIIcon = true;
				magicButton.SetColor(normalColor);
				touchMagicButton();
			} 
		} else if ( ptr.evt == POINTER_INFO.INPUT_EVENT.DRAG || ptr.evt == POINTER_INFO.INPUT_EVENT.NO_CHANGE ) {
			if (!GameManager.gamePaused && !ancientPowerCameraObj.enabled) {
				touchGUIIcon = true;
				magicButton.SetColor(normalColor);
			}
		} else {
			touchGUIIcon = false;
			magicButton.SetColor(alphaColor);
		}
	}
	
	
	/// <summary>
	/// Shows the staff particles for one second.
	/// </summary>
	private IEnumerator flashStaff() {
		divineStrengthEmitter.emit = true;
		yield return new WaitForSeconds(1.0f);
		divineStrengthEmitter.emit = false;
	}
	
	
	private IEnumerator delayedDivineStrengthEmission() {
		yield return new WaitForSeconds(0.6f);
		divineStrengthEmitter.emit = true;
	}
	
	
	
	/// <summary>
	/// Cut scene for divine strength. It switches to the ancient-power camera, and after 0.3 s
	/// slows time to 0.1. WaitForSeconds counts scaled time, so the 0.15 s wait lasts about 1.5 s
	/// of real time. It then restores time and cameras and shows the buff panel. The buff ends
	/// after divineStrengthDuration seconds. prefabAncientPower needs at least seven entries.
	/// </summary>
	private IEnumerator divineStrengthEffect() {
		
		attackButton.SetColor(alphaColor);
		animation.CrossFade("magicHelixSpell");
		StartCoroutine("delayedDivineStrengthEmission");
		
		ancientPowerCameraObj.enabled = true;
		mainCameraObj.enabled = false;
		ancientPowerCameraScript.enabled = true;
		
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 0.1f;
	
		Vector3 newPosition = new Vector3(thisTransform.position.x, thisTransform.position.y + 1, thisTransform.position.z);
		
		for (int i = 0; i < 7; i++) {
			PoolManager.Pools["AncientPower"].Spawn(prefabAncientPower[i], newPosition, thisTransform.rotation);
		}
		
		yield return new WaitForSeconds(0.15f);
		Time.timeScale = 1.0f;
		
		mainCameraObj.enabled = true;
		ancientPowerCameraObj.enabled = false;
		ancientPowerCameraScript.enabled = false;
		
		divineStrengthPanelManager.BringIn("Divine Strength");
		
		yield return new WaitForSeconds(divineStrengthDuration);
		
		mHealth.setDivineStrength(false);
		divineStrengthPanelManager.Dismiss();
		divineStrengthEmitter.emit = false;
		
	}
	
	
	/// <summary>
	/// Same cut scene as divineStrengthEffect without the helix animation or staff emitter; ends
	/// the ancient-power flag after ancientPowerDuration seconds.
	/// </summary>
	private IEnumerator ancientPowerEffect() {
		magicButton.SetColor(alphaColor);
		
		ancientPowerCameraObj.enabled = true;
		mainCameraObj.enabled = false;
		ancientPowerCameraScript.enabled = true;
		
		yield return new WaitForSeconds(0.3f);
		Time.timeScale = 0.1f;
	
		Vector3 newPosition = new Vector3(thisTransform.position.x, thisTransform.position.y + 1, thisTransform.position.z);
		
		for (int i = 0; i < 7; i++) {
			PoolManager.Pools["AncientPower"].Spawn(prefabAncientPower[i], newPosition, thisTransform.rotation);
		}
		
		yield return new WaitForSeconds(0.15f);
		Time.timeScale = 1.0f;
		
		mainCameraObj.enabled = true;
		ancientPowerCameraObj.enabled = false;
		ancientPowerCameraScript.enabled = false;
		
		ancientPowerPanelManager.BringIn("Ancient Power");
		
		yield return new WaitForSeconds(ancientPowerDuration);
		
		mHealth.setAncientPower(false);
		ancientPowerPanelManager.Dismiss();
		
	}
	
	
	/// <summary>
	/// Ancient power shortens spell delays and picks different cast animations in the spell methods
	/// below.
	/// </summary>
	public bool iveAncientPower() {
		return mHealth.iveAncientPower();
	}
	
	
	public float getShieldDamageReduction() {
		return mSpell.getSpellDamage("Shield");
	}
	
	
	public bool iveDivineStrength() {
		return mHealth.iveDivineStrength();
	}
	
	
	/// <summary>
	/// Range(0, 200) returns 0 to 199, so dexterity 19 gives 20 / 200 = 10%. Reached through
	/// imAttacking, so each query while an attack plays can trigger it.
	/// </summary>
	private void randomDivineStrength() {
		if (!iveDivineStrength()) {
			int randomNumber = UnityEngine.Random.Range(0, 200);
			if (randomNumber <= GameManager.playerDexterity) {
				mHealth.setDivineStrength(true);
				StopCoroutine("blockWeaponTrail");
				StopCoroutine("showWeaponTrail");
				StopCoroutine("largeWeaponTrail");
				StartCoroutine("largeWeaponTrail");
				StartCoroutine("divineStrengthEffect");
			}
		}
	}
	
	
	/// <summary>
	/// Range(0, 100) returns 0 to 99, so faith 9 gives a 10% chance per cast of a spell that calls
	/// this.
	/// </summary>
	private void randomAncientPower() {
		if (!iveAncientPower()) {
			int randomNumber = UnityEngine.Random.Range(0, 100);
			if (randomNumber <= GameManager.playerFaith) {
				mHealth.setAncientPower(true);
				StartCoroutine("ancientPowerEffect");
			}
		}
	}
	
	
	private void touchMagicButton() {
		buttonMagic = true;
	}
	
	/// <summary>
	/// Attacks pressed during a spell cast are dropped.
	/// </summary>
	private void touchAttackButton() {
		if (!imCastingSpell()) {
			StartCoroutine(attackCoolDown());
		}
	}
	
	/// <summary>
	/// Higher layers override lower ones. Dodges and most spells use 3, the helix spell 4 and the
	/// death animations 10. Attacks, hits and blocks use 2, so a dodge or cast plays over them.
	/// </summary>
	private void addLayersAnimations() {
		animation["dodgeToLeft"].layer = 3;
		animation["dodgeToRight"].layer = 3;
		animation["duckBelowSwing"].layer = 1;
		animation["attack1"].layer = 2;
		animation["attack2"].layer = 2;
		animation["attack3"].layer = 2;
		animation["runAttack1"].layer = 2;
		animation["runAttack2"].layer = 2;
		animation["runAttack3"].layer = 2;
		animation["takingHit"].layer = 2;
		animation["staffBlock"].layer = 2;
		animation["magicLightSpell"].layer = 3;
		animation["magicShootStright"].layer = 3;
		animation["drinkingPotion"].layer = 3;
		animation["spellCast1"].layer = 3;
		animation["spellCast2"].layer = 3;
		animation["spellCast3"].layer = 3;
		animation["spellCast4"].layer = 3;
		animation["fireballSpell"].layer = 3;
		animation["staffEarthquakeSpell"].layer = 3;
		animation["buffSpell1"].layer = 3;
		animation["buffSpell2"].layer = 3;
		animation["magicHelixSpell"].layer = 4;
		animation["die1"].layer = 10;
		animation["die2"].layer = 10;
	}
	
	
	/// <summary>
	/// For layer-14 enemies, compares the direction to the enemy with the wanted movement
	/// direction. At 60 degrees or less the enemy blocks movement, so an enemy straight ahead while
	/// running (0°) blocks and one beside the player (90°) does not. Inactive enemies and layer-22
	/// contacts clear the flag.
	/// </summary>
	private void OnTriggerStay (Collider coli) {
		
		int colliderLayer = coli.gameObject.layer;
		
		if (colliderLayer == 14) {
			if (!coli.gameObject.active) {
				someoneBlocking = false;
				return;
			} else {
				enemyBlocking = coli.transform;
			}
			
			Vector3 direction = coli.transform.position - thisTransform.position;
			
			float angle = 0;
			
			if (stateWanted == state.walkingBack) {
				angle = Vector3.Angle(direction, thisTransform.TransformDirection(Vector3.back));
			} else if (stateWanted == state.strafeToLeft) {
				angle = Vector3.Angle(direction, thisTransform.TransformDirection(Vector3.left));
			} else if (stateWanted == state.strafeToRight) {
				angle = Vector3.Angle(direction, thisTransform.TransformDirection(Vector3.right));
			} else {
				angle = Vector3.Angle(direction, thisTransform.TransformDirection(Vector3.forward));
			}
			
			if (angle > 60) {
				someoneBlocking = false;
			} else {
				someoneBlocking = true;
			}
			
		} else if (colliderLayer == 22) {
			someoneBlocking = false;
		}
	}
	
	
	
	/// <summary>
	/// Leaving any layer-14 trigger clears blocking, even if another enemy still overlaps.
	/// </summary>
	private void OnTriggerExit (Collider coli) {
		int colliderLayer = coli.gameObject.layer;
		if (colliderLayer == 14) {
			someoneBlocking = false;
		}
	}
	
	
	/// <summary>
	/// Waits 8 s, then searches for the nearest visible enemy like touchTargetButton and sets
	/// combatMode and the target button from the result. Update starts one each frame, so after the
	/// first 8 s combat mode is refreshed every frame.
	/// </summary>
	private IEnumerator checkEnemyDistance() {
		yield return new WaitForSeconds(8f);
		Collider[] colliders = Physics.OverlapSphere(thisTransform.position, enemyCheckRadius, enemyLayer);
		if (colliders.Length > 0) {
			Transform enemyFocus = null;
			float shortestDistance = Mathf.Infinity;
			foreach (Collider collider in colliders) {
				Transform enemyTr = collider.transform;
				Vector3 direction = enemyTr.position - thisTransform.position;
				float magnitude = direction.sqrMagnitude;
				if (shortestDistance > magnitude && !Physics.Linecast(thisTransform.TransformPoint(playerOffset), enemyTr.TransformPoint(playerOffset), wallMask)) {
					shortestDistance = magnitude;
					enemyFocus = enemyTr;
				}
			}
			
			if (enemyFocus != null) {
				combatMode = true;
				
				if (!GameManager.hideControls) {
					targetButton.Hide(false);
				} else {
					targetButton.Hide(true);
				}
			} else {
				combatMode = false;
				targetButton.Hide(true);
			}
		} else {
			combatMode = false;
			targetButton.Hide(true);
		}
	}
	
	public void setCombatMode(bool activate) {
		combatMode = activate;
	}
	
	/// <summary>
	/// Ends a fall on contact with layer 8 or 17. A drop of 6 or more units hurts by difficulty:
	/// falling from y = 20 to y = 10 costs 10 on normal, 20 on hard, and kills on hardcore or
	/// heroic. Shorter drops cost nothing.
	/// </summary>
	private void OnControllerColliderHit (ControllerColliderHit colliderHit) {
		if (playerState == state.falling) {
			if (colliderHit.gameObject.layer == 8 || colliderHit.gameObject.layer == 17) {
			
				float fallingHeight = vectorFalling.y - thisTransform.position.y;
				if (fallingHeight < 0) {
					fallingHeight *= -1;
				}

				if (fallingHeight >= 6) {
					switch(GameManager.difficulty) {
						case GameManager.gameDifficulty.normal:
							mHealth.delHealth(fallingHeight);
						break;
						case GameManager.gameDifficulty.hard:
							mHealth.delHealth(fallingHeight * 2);
						break;
						case GameManager.gameDifficulty.hardcore:
						case GameManager.gameDifficulty.heroic:
							mHealth.instantKill();
						break;
					}
				}
				// A fatal landing leaves the state as it is.
				if (!imDead) {
					playerState = state.idle;
				}
			}
		
		}
	}
	
	/// <summary>
	/// When airborne and ground on fallingMask lies 8 or more units below, starts a fall and
	/// records its start. Ground further than 500 units away is not detected, so no fall begins.
	/// </summary>
	private void checkFalling() {
		if (!controller.isGrounded) {
			if (Physics.Raycast(thisTransform.position, Vector3.down, out hit, 500, fallingMask)) {
				if (hit.distance >= 8 && playerState != state.falling) {
					playerState = state.falling;
					vectorFalling = thisTransform.position;
					animation.CrossFade("falling");
				}
			}
			
		}
	}
	
	/// <summary>
	/// Also forgets the left finger, so the next left-side touch can claim the joystick.
	/// </summary>
	public void hideVerticalJoystick() {
		leftFingerId = -1;		
		LeftTouchPadGUITexture.enabled = false;
		LeftBackgroundJoystick.renderer.enabled = false;
	}
	
	/// <summary>
	/// Run at every touch end, so spell-icon presses do not block turning afterwards.
	/// </summary>
	private void disableIconSpellTouched() {
		mSpell.iconSpellTouched = false;
	}
	
	/// <summary>
	/// Centers the joystick under the finger: a touch at (200, 150) with a 100 × 100 texture gives
	/// an inset of (150, 100). The joystick is disabled while its inset changes and enabled after
	/// reAssignPixelInset. The background's corner sits jBTextureW/H halves from the finger, at the
	/// finger itself with the default 0 sizes.
	/// </summary>
	private void drawJoystick(Vector2 touchPosition) {
		float newValueW = touchPosition.x - (jTextureW / 2);
		float newValueH = touchPosition.y - (jTextureH / 2);
		
		moveJoystick.setStartPosition(new Vector2(newValueW, newValueH));
		
		LeftTouchPadGUITexture.enabled = true;
		
		moveJoystick.enabled = false;
		
		LeftTouchPadGUITexture.pixelInset = new Rect(newValueW, newValueH, jTextureW, jTextureH);
	
		moveJoystick.reAssignPixelInset();
		
		moveJoystick.enabled = true;
		
		LeftBackgroundJoystick.screenPos = new Vector3(touchPosition.x - (jBTextureW / 2), touchPosition.y - (jBTextureH / 2), 1);
		
		LeftBackgroundJoystick.PositionOnScreen();
		
		LeftBackgroundJoystick.renderer.enabled = true;	
	}

	/// <summary>
	/// Per frame: pause keys, then touch and arrow-key turning while no overlay window is open.
	/// Then the enemy check, head-camera switching, fall handling and finally playerAnimations plus
	/// forward or backward joystick movement.
	/// </summary>
	void Update () {
		
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Return)) {
			// The pause menu only reacts while the main camera renders, not during the head camera
			// or the cut scene.
			if (pauseMenuScript != null && mainCameraObj.enabled) {
				if (!pauseMenuScript.menuOpened) {
					pauseMenuScript.showPauseMenu();
				} else {
					pauseMenuScript.back();
				}
			}
		}
		
		if (GameManager.canOverlayWindow) {
			int touchCount = Input.touchCount;
			
			if (touchCount > 0) {
				for (int i = 0; i < touchCount; i++) {
					TouchPhase phase = Input.GetTouch(i).phase;
					Vector2 touchPosition = Input.GetTouch(i).position;
					float horizontalDelta = Input.GetTouch(i).deltaPosition.x;
					int touchFingerId = Input.GetTouch(i).fingerId;

					if (phase == TouchPhase.Began) {
						
						// A left-side touch that misses the HUD becomes the joystick finger; one
						// that hits a HUD button becomes the button finger and is dispatched by
						// the hit object's name.
						if (touchPosition.x < halfScreen) {
							
							RaycastHit hit;
							Vector3 screenPoint = new Vector3(touchPosition.x, touchPosition.y, 0);
							Ray ray = cameraUI.ScreenPointToRay(screenPoint);
							
							if (!Physics.Raycast(ray, out hit, 5, HUDMask)) {
								if (leftFingerId == -1) {
									// Start tracking the left finger if it wasn't being tracked
									leftFingerId = touchFingerId;
									touchMovement = true;
									drawJoystick(touchPosition);
									
								}
							} else {
								if (touchButtonId == -1) {
									touchButtonId = touchFingerId;
									
									string objName = hit.transform.name;
									
									if (objName == "Target button") {
										parseTargetButton(ref pressEvt);
									} else if (objName == "Dodge Left") {
										parseDodgeLeftButton(ref pressEvt);
									} else if (objName == "Dodge Right") {
										parseDodgeRightButton(ref pressEvt);
									}
								}
							}
						} else {
							if (rightFingerId == -1) {
								// Start tracking the right finger if it wasn't being tracked
								rightFingerId = touchFingerId;
							}
						}
					} else if (phase == TouchPhase.Moved) {
						// Get input for looking around
						if (touchPosition.x >= halfScreen && !touchGUIIcon) {
							// only look around when the touch doesn't overlap any GUI icon
							if (playerState != state.strafeToLeft && playerState != state.strafeToRight && playerState != state.walkingBack) {
								
								Vector3 screenPoint = new Vector3(touchPosition.x, touchPosition.y, 0);
							
								Ray ray = cameraUI.ScreenPointToRay(screenPoint);
								
								RaycastHit hit;

								bool didHitUI = Physics.Raycast(ray, out hit, 5, UIMask);
								
								if (!mSpell.iconSpellTouched && !didHitUI && mainCameraObj.enabled) {
									// only look around when the touch doesn't started on the spell icons as well as the UI (pause menu and stuff)
									targetRotation = thisTransform.rotation * Quaternion.AngleAxis(horizontalDelta * (smoothValue + (GameManager.rotateSpeed / 180)), Vector3.up);
								}
								
								
								rightFingerId = touchFingerId;
							}
						}
					} else if (phase == TouchPhase.Ended){
						if (touchFingerId == leftFingerId) {
							// Stop tracking the left finger
							leftFingerId = -1; touchMovement = false; hideVerticalJoystick();
							
						} else if (touchFingerId == rightFingerId) {
							// Stop tracking the right finger
							rightFingerId = -1;

							touchGUIIcon = false;
						}
						
						// The release goes to all three handlers, since only the finger, not which
						// button it pressed, is remembered.
						if (touchFingerId == touchButtonId) {
							touchButtonId = -1;
							
							parseTargetButton(ref releaseEvt);
							parseDodgeLeftButton(ref releaseEvt);
							parseDodgeRightButton(ref releaseEvt);
						}
						
						disableIconSpellTouched();
					}
				}
			}
			
			
			// ************** For Desktop Mode
			if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow)) {
				// Left arrow turns negative; with rotateSpeed 180 the turn rate is 1.5 × 180 = 270
				// degrees per second.
				float turnRate = 1.5f;
				if (Input.GetKey(KeyCode.LeftArrow)) {
					turnRate *= -1;
				}
				thisTransform.Rotate(0, turnRate * GameManager.rotateSpeed * Time.deltaTime, 0);
				minimapIconScript.rotateIcon();
				targetRotation = thisTransform.rotation;
			} else 	if (touchMovement) {
				// Right after a strafe or walk-back the facing snaps to the target instead of
				// slerping.
				if (thisTransform.rotation != targetRotation && playerState != state.strafeToLeft && playerState != state.strafeToRight && playerState != state.walkingBack) {
					
					if ((lastDirection == state.strafeToLeft || lastDirection == state.strafeToRight) && (playerState == state.running || playerState == state.walkingBack)) {
						thisTransform.rotation = targetRotation;
					} else if((lastDirection == state.strafeToLeft || lastDirection == state.strafeToRight || lastDirection == state.walkingBack) && playerState == state.idle) {
						thisTransform.rotation = targetRotation;
					} else {
						thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * (smoothRotation + (GameManager.rotateSpeed / 180)));
					}
					
					
					
					minimapIconScript.rotateIcon();
				}
			} else {
				// Without a joystick finger, leaving a strafe or walk-back makes the current
				// facing the new target, so the character keeps facing the way it moved and the
				// camera pivot resets to running forward.
				if (thisTransform.rotation != targetRotation && playerState != state.strafeToLeft && playerState != state.strafeToRight && playerState != state.walkingBack) {
					
					if ((lastDirection == state.strafeToLeft || lastDirection == state.strafeToRight) && (playerState == state.running || playerState == state.walkingBack)) {
						targetRotation = thisTransform.rotation;
						thisTransform.rotation = targetRotation;
					} else if((lastDirection == state.strafeToLeft || lastDirection == state.strafeToRight || lastDirection == state.walkingBack) && playerState == state.idle) {
						targetRotation = thisTransform.rotation;
						switch(lastDirection) {
							case state.strafeToLeft:
								thisTransform.forward = thisTransform.TransformDirection(Vector3.left);
								break;
								case state.strafeToRight:
									thisTransform.forward = thisTransform.TransformDirection(Vector3.right);
								break;
								case state.walkingBack:
									thisTransform.forward = thisTransform.TransformDirection(Vector3.back);
								break;
								default:
									thisTransform.forward = thisTransform.TransformDirection(Vector3.forward);
								break;
						}
						cameraCollisionsScript.changeRunningForwardPivot();
						thisTransform.rotation = targetRotation;
					} else {
						if (playerState == state.idle) {
							thisTransform.rotation = Quaternion.Slerp(thisTransform.rotation, targetRotation, Time.deltaTime * (smoothRotation + (GameManager.rotateSpeed / 180)));
						} else {
							thisTransform.rotation = targetRotation;
						}
					}
					
					minimapIconScript.rotateIcon();
				}
			}
		}
		
		
		// Started every frame; each instance checks enemies 8 s later.
		StartCoroutine("checkEnemyDistance");
		
		// check headCamera
		if (Input.touchCount > 0) {
			if (cameraHeadJoystick.tapCount > 0) {
				if (!headCameraObj.enabled && !headCameraScript.enabled) {
					headCameraScript.enabled = true;
					headCameraObj.enabled = true;
					mainCameraObj.enabled = false;
				} else if (mainCameraObj.enabled) {
					headCameraObj.enabled = false;
					headCameraScript.enabled = false;
				}
			} else {
				if (headCameraObj.enabled && headCameraScript.enabled) {
					mainCameraObj.enabled = true;
					headCameraObj.enabled = false;
					headCameraScript.enabled = false;
				}
			}
		} else { if (headCameraObj.enabled && headCameraScript.enabled) {
					mainCameraObj.enabled = true;
					headCameraObj.enabled = false;
					headCameraScript.enabled = false;
			}
		}
		
		// ******** Keyboard movements
		lastDirection = playerState;
		
		// Must run before the falling check below so a new fall is handled in the same frame.
		checkFalling();
			
		// While falling the player drifts in the wanted direction at inAirMultiplier units per
		// second (0.75) and drops under gravity. The early return skips animations, attacks and
		// normal movement until landing.
		if (playerState == state.falling) {
			Vector3 movefall = Vector3.zero;
			switch(stateWanted) {
				case state.running:
					movefall = thisTransform.TransformDirection(Vector3.forward);
				break;
				case state.strafeToLeft:
					movefall = thisTransform.TransformDirection(Vector3.left);
				break;
				case state.strafeToRight:
					movefall = thisTransform.TransformDirection(Vector3.right);
				break;
				case state.walkingBack:
					movefall = thisTransform.TransformDirection(Vector3.back);
				break;
				default:
					movefall = thisTransform.TransformDirection(Vector3.forward);
				break;
			}
			
			movefall.y -= playerGravity * Time.deltaTime;
			movefall.x *= inAirMultiplier;
			movefall.z *= inAirMultiplier;
			controller.Move(movefall * Time.deltaTime);
			return;
		}
		
		playerAnimations();
		
		// Forward and back moves from the joystick or arrow keys; strafing and the walk-back
		// facing are handled in playerAnimations.
		if (moveJoystick.tapCount > 0 || Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow)) {
			float vertical = moveJoystick.position.y;
			// Dead zone: joystick values between -0.75 and 0.75 count as 0, so 0.5 does not move
			// the player.
			if (vertical < 0.75f && vertical > -0.75f) {
				vertical = 0;
			}
			if (Input.GetKey(KeyCode.UpArrow)) {
				vertical = 1;
			} else if (Input.GetKey(KeyCode.DownArrow)) {
				vertical = -1;
			}
				
			// Updates canRun; attacks, casts, blocks, dodges, hits or a blocking enemy stop these
			// moves.
			imDoingSomething();
			if (canRun) {
				if (playerState == state.walkingBack) {
					Vector3 backDirection = thisTransform.TransformDirection(Vector3.back);
					if (animation.IsPlaying("walkBack")) {
						backDirection = backDirection * walkingBackSpeed;
						backDirection.y -= playerGravity * Time.deltaTime;
						if (vertical < 0) {
							vertical *= -1;
						}
						controller.Move(backDirection * vertical * Time.deltaTime);
						
						minimapCameraScript.MoveMinimap();
					} else {
						Vector3 gravityMove = Vector3.zero;
						gravityMove.y -= playerGravity * Time.deltaTime;
						controller.Move(gravityMove * Time.deltaTime);
					}
				} else if (playerState == state.running) {
					
					// Forward motion only while a run or running-attack animation plays; otherwise
					// only gravity applies.
					if (animation.IsPlaying("run") || animation.IsPlaying("runAttack1") || animation.IsPlaying("runAttack2") || animation.IsPlaying("runAttack3")) {
						
						Vector3 runDirection = thisTransform.TransformDirection(Vector3.forward);
						runDirection = runDirection * speed;
						runDirection.y -= playerGravity * Time.deltaTime;
						if (vertical < 0) {
							vertical *= -1;
						}
						controller.Move(runDirection * vertical * Time.deltaTime);
					} else {
						Vector3 gravityMove = Vector3.zero;
						gravityMove.y -= playerGravity * Time.deltaTime;
						controller.Move(gravityMove * Time.deltaTime);
					}
					
					minimapCameraScript.MoveMinimap();
				} else if (playerState == state.idle) {
					Vector3 gravityMove = Vector3.zero;
					gravityMove.y -= playerGravity * Time.deltaTime;
					controller.Move(gravityMove * Time.deltaTime);
				}
			}
		} else {
			Vector3 gravityMove = Vector3.zero;
			gravityMove.y -= playerGravity * Time.deltaTime;
			controller.Move(gravityMove * Time.deltaTime);
		}
		
	}
	
	
	/// <summary>
	/// Moves forward at half running speed for this one frame, with gravity.
	/// </summary>
	public void simpleRun() {
		Vector3 runDirection = thisTransform.TransformDirection(Vector3.forward);
		runDirection = runDirection * speed;
		runDirection.y -= playerGravity * Time.deltaTime;
		controller.Move(runDirection * 0.5f * Time.deltaTime);
	}
	
	
	public bool imBlocking() {
		return animation.IsPlaying("staffBlock");
	}
	
	/// <summary>
	/// Returns 24 while a third attack plays, 21 for other attacks or the helix spell, and 0 when
	/// not attacking. Each attacking answer also rolls for divine strength.
	/// </summary>
	public int imAttacking(int colliderLayer) {
		if (animation.IsPlaying("magicHelixSpell") || animation.IsPlaying("attack1") || animation.IsPlaying("attack2") || animation.IsPlaying("attack3") || animation.IsPlaying("runAttack1") || animation.IsPlaying("runAttack2") || animation.IsPlaying("runAttack3")) {
			randomDivineStrength();
			if (animation.IsPlaying("attack3") || animation.IsPlaying("runAttack3")) {
				return 24;
			}
			return 21;
		}
		return 0;
	}
	
	/// <summary>
	/// Running attacks are not listed, so a dodge may interrupt them.
	/// </summary>
	private bool canDodge() {
		if (animation.IsPlaying("attack1") || animation.IsPlaying("attack2") || animation.IsPlaying("attack3") || animation.IsPlaying("takingHit") || imCastingSpell() || animation.IsPlaying("dodgeToLeft") || animation.IsPlaying("dodgeToRight")) {
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// A blocking enemy that was destroyed or deactivated no longer stops movement.
	/// </summary>
	private void imDoingSomething() {
		if (animation.IsPlaying("attack1") || animation.IsPlaying("attack2") || animation.IsPlaying("attack3") || animation.IsPlaying("takingHit") || imCastingSpell() || someoneBlocking || imBlocking() || animation.IsPlaying("dodgeToLeft") || animation.IsPlaying("dodgeToRight")) {
			if (someoneBlocking) {
				if (enemyBlocking == null || !enemyBlocking.gameObject.active) {
					someoneBlocking = false;
					canRun = true;
				} else {
					canRun = false;
				}
			} else {
				canRun = false;
			}
			
		} else {
			canRun = true;
		}
	}
	
	public bool imCastingSpell() {
		if (animation.IsPlaying("spellCast1") || animation.IsPlaying("spellCast2") || animation.IsPlaying("spellCast3") || animation.IsPlaying("spellCast4") || animation.IsPlaying("fireballSpell") || animation.IsPlaying("drinkingPotion") || animation.IsPlaying("magicShootStright") || animation.IsPlaying("magicLightSpell") || animation.IsPlaying("magicHelixSpell") || animation.IsPlaying("staffEarthquakeSpell")) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// The first press queues one attack and locks further presses for 0.5 s; presses in that
	/// window are not queued.
	/// </summary>
	private IEnumerator attackCoolDown() {
		if (!attackCD) {
			attackCD = true;
			buttonAttack = true;
			yield return new WaitForSeconds(0.5f);
			attackCD = false;
		}
	}
	
	/// <summary>
	/// Plays a clip and spawns the ritual ground effect from GameManager's prefab at the player's
	/// feet.
	/// </summary>
	private void makeNightmareRitual() {
		AudioSource.PlayClipAtPoint(SFXMagicSpell[11], thisTransform.position, SFXVolume);
		PoolManager.Pools["Effects"].Spawn(gameManagerScript.pentagramRitual, thisTransform.position, thisTransform.rotation);
	}
	
	private void makeManaRitual() {
		AudioSource.PlayClipAtPoint(SFXMagicSpell[0], thisTransform.position, SFXVolume);
		PoolManager.Pools["Effects"].Spawn(gameManagerScript.manaRitual, thisTransform.position, thisTransform.rotation);
	}
	
	private void makeArcaneRitual() {
		AudioSource.PlayClipAtPoint(SFXMagicSpell[0], thisTransform.position, SFXVolume);
		PoolManager.Pools["Effects"].Spawn(gameManagerScript.arcaneRitual, thisTransform.position, thisTransform.rotation);
	}
	
	/// <summary>
	/// Spawns six blessed-glyph particle sets and the sacred-ground effect; prefabBlessedGlyph
	/// needs at least six entries.
	/// </summary>
	private void makeBlessedGlyph() {
		AudioSource.PlayClipAtPoint(SFXMagicSpell[0], thisTransform.position, SFXVolume);
		for (int i = 0; i < 6; i++) {
			PoolManager.Pools["Spells"].Spawn(prefabBlessedGlyph[i], thisTransform.position, thisTransform.rotation);
		}
		PoolManager.Pools["Effects"].Spawn(gameManagerScript.sacredGround, thisTransform.position, thisTransform.rotation);
	}
	
	/// <summary>
	/// Delay before the projectile: 0.25 s extra while the cut-scene camera shows, then 0.5 s with
	/// ancient power or 1.6 s without. It spawns 1.25 units up and one unit ahead and flies forward
	/// at fireballSpeed (25 units per second by default).
	/// </summary>
	private IEnumerator MakeFireball() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.25f);
		}
		if (iveAncientPower()) {
			yield return new WaitForSeconds(0.5f);
		} else {
			if (ancientPowerCameraObj.enabled) {
				StopCoroutine("MakeFireball");
			} else {
				yield return new WaitForSeconds(1.6f);
			}
		}
		AudioSource.PlayClipAtPoint(SFXMagicSpell[1], thisTransform.position, SFXVolume);
		Vector3 fireballPosition = thisTransform.position;
		fireballPosition.y += 1.25f;
		
		Transform newFireball = PoolManager.Pools["Spells"].Spawn(prefabSpell[0], fireballPosition + thisTransform.forward, thisTransform.rotation);
		
		Rigidbody fireballRB = newFireball.GetComponent<Rigidbody>();
		fireballRB.velocity = thisTransform.TransformDirection(Vector3.forward * fireballSpeed);
	}
	
	/// <summary>
	/// Same timing and launch as MakeFireball, with GameManager's arcane missile prefab.
	/// </summary>
	private IEnumerator MakeArcaneMissile() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.25f);
		}
		if (iveAncientPower()) {
			yield return new WaitForSeconds(0.5f);
		} else {
			if (ancientPowerCameraObj.enabled) {
				StopCoroutine("MakeArcaneMissile");
			} else {
				yield return new WaitForSeconds(1.6f);
			}
		}
		AudioSource.PlayClipAtPoint(SFXMagicSpell[1], thisTransform.position, SFXVolume);
		Vector3 fireballPosition = thisTransform.position;
		fireballPosition.y += 1.25f;
		
		Transform newFireball = PoolManager.Pools["Spells"].Spawn(gameManagerScript.arcaneMissile, fireballPosition + thisTransform.forward, thisTransform.rotation);
		
		Rigidbody fireballRB = newFireball.GetComponent<Rigidbody>();
		fireballRB.velocity = thisTransform.TransformDirection(Vector3.forward * fireballSpeed);
	}
	
	/// <summary>
	/// With ancient power, Range(2, 4) picks spellCast2 or spellCast3. Otherwise it plays the
	/// arcane ritual and alternates spellCast1 and fireballSpell through animLastSpell (1, 2, 1,
	/// ...).
	/// </summary>
	private void arcaneMissileSpell() {
		if (iveAncientPower()) {
			animation.CrossFade("spellCast" + UnityEngine.Random.Range(2, 4));
			StartCoroutine("MakeArcaneMissile");
		} else {
			makeArcaneRitual();
			switch(animLastSpell) {
				case 1:
					animation.CrossFade("spellCast1");
					StartCoroutine("MakeArcaneMissile");
				break;
				case 2:
					animation.CrossFade("fireballSpell");
					StartCoroutine("MakeArcaneMissile");
				break;
			}
			if (animLastSpell >= 2) {
				animLastSpell = 1;
			} else {
				animLastSpell++;
			}
		}
	}
	
	
	/// <summary>
	/// Same animation choice as arcaneMissileSpell, with the nightmare ritual and rotating axes.
	/// </summary>
	private void rotatingAxesSpell() {
		if (iveAncientPower()) {
			animation.CrossFade("spellCast" + UnityEngine.Random.Range(2, 4));
			StartCoroutine("MakeRotatingAxes");
		} else {
			makeNightmareRitual();
			switch(animLastSpell) {
				case 1:
					animation.CrossFade("spellCast1");
					StartCoroutine("MakeRotatingAxes");
				break;
				case 2:
					animation.CrossFade("fireballSpell");
					StartCoroutine("MakeRotatingAxes");
				break;
			}
			if (animLastSpell >= 2) {
				animLastSpell = 1;
			} else {
				animLastSpell++;
			}
		}
	}
	
	
	/// <summary>
	/// Same timing and launch as MakeFireball, with the rotating-axes prefab.
	/// </summary>
	private IEnumerator MakeRotatingAxes() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.25f);
		}
		if (iveAncientPower()) {
			yield return new WaitForSeconds(0.5f);
		} else {
			if (ancientPowerCameraObj.enabled) {
				StopCoroutine("MakeRotatingAxes");
			} else {
				yield return new WaitForSeconds(1.6f);
			}
		}
		AudioSource.PlayClipAtPoint(SFXMagicSpell[1], thisTransform.position, SFXVolume);
		Vector3 fireballPosition = thisTransform.position;
		fireballPosition.y += 1.25f;
		
		Transform newFireball = PoolManager.Pools["Spells"].Spawn(gameManagerScript.rotatingAxes, fireballPosition + thisTransform.forward, thisTransform.rotation);
		
		Rigidbody fireballRB = newFireball.GetComponent<Rigidbody>();
		fireballRB.velocity = thisTransform.TransformDirection(Vector3.forward * fireballSpeed);
	}
	
	
	/// <summary>
	/// Same timing and launch as MakeFireball, with the lightning-ball prefab.
	/// </summary>
	private IEnumerator MakeLightningBall() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.25f);
		}
		if (iveAncientPower()) {
			yield return new WaitForSeconds(0.5f);
		} else {
			if (ancientPowerCameraObj.enabled) {
				StopCoroutine("MakeLightningBall");
			} else {
				yield return new WaitForSeconds(1.6f);
			}
		}
		AudioSource.PlayClipAtPoint(SFXMagicSpell[1], thisTransform.position, SFXVolume);
		Vector3 fireballPosition = thisTransform.position;
		fireballPosition.y += 1.25f;
		
		Transform newFireball = PoolManager.Pools["Spells"].Spawn(gameManagerScript.lightningBall, fireballPosition + thisTransform.forward, thisTransform.rotation);
		
		Rigidbody fireballRB = newFireball.GetComponent<Rigidbody>();
		fireballRB.velocity = thisTransform.TransformDirection(Vector3.forward * fireballSpeed);
	}
	
	
	/// <summary>
	/// Same timing as MakeFireball, but spawns at the target marker instead of launching a
	/// projectile.
	/// </summary>
	private IEnumerator MakeZombieArms() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.25f);
		}
		if (iveAncientPower()) {
			yield return new WaitForSeconds(0.5f);
		} else {
			if (ancientPowerCameraObj.enabled) {
				StopCoroutine("MakeZombieArms");
			} else {
				yield return new WaitForSeconds(1.6f);
			}
		}
		AudioSource.PlayClipAtPoint(SFXMagicSpell[1], thisTransform.position, SFXVolume);
		PoolManager.Pools["Spells"].Spawn(gameManagerScript.zombieArms, targetSpell.position, thisTransform.rotation);
	}
	
	/// <summary>
	/// With ancient power always plays spellCast2; otherwise alternates like the other projectile
	/// spells.
	/// </summary>
	private void zombieArmsSpell() {
		if (iveAncientPower()) {
			animation.CrossFade("spellCast2");
			StartCoroutine("MakeZombieArms");
		} else {
			makeNightmareRitual();
			switch(animLastSpell) {
				case 1:
					animation.CrossFade("spellCast1");
					StartCoroutine("MakeZombieArms");
				break;
				case 2:
					animation.CrossFade("fireballSpell");
					StartCoroutine("MakeZombieArms");
				break;
			}
			if (animLastSpell >= 2) {
				animLastSpell = 1;
			} else {
				animLastSpell++;
			}
		}
	}
	
	private void lightningBallSpell() {
		if (iveAncientPower()) {
			animation.CrossFade("spellCast" + UnityEngine.Random.Range(2, 4));
			StartCoroutine("MakeLightningBall");
		} else {
			makeManaRitual();
			switch(animLastSpell) {
				case 1:
					animation.CrossFade("spellCast1");
					StartCoroutine("MakeLightningBall");
				break;
				case 2:
					animation.CrossFade("fireballSpell");
					StartCoroutine("MakeLightningBall");
				break;
			}
			if (animLastSpell >= 2) {
				animLastSpell = 1;
			} else {
				animLastSpell++;
			}
		}
	}
	
	private void fireballSpell() {
		if (iveAncientPower()) {
			animation.CrossFade("spellCast" + UnityEngine.Random.Range(2, 4));
			StartCoroutine("MakeFireball");
		} else {
			makeBlessedGlyph();
			switch(animLastSpell) {
				case 1:
					animation.CrossFade("spellCast1");
					StartCoroutine("MakeFireball");
				break;
				case 2:
					animation.CrossFade("fireballSpell");
					StartCoroutine("MakeFireball");
				break;
			}
			if (animLastSpell >= 2) {
				animLastSpell = 1;
			} else {
				animLastSpell++;
			}
		}
	}
	
	/// <summary>
	/// Spawns the tornado one unit ahead after 0.5 s (plus 0.25 s during the cut scene). It only
	/// gets its push of tornadoSpeed 1.5 s later, as an instant velocity change.
	/// </summary>
	private IEnumerator MakeTornado() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.25f);
		}
		if (iveAncientPower()) {
			animation.CrossFade("magicLightSpell");
			yield return new WaitForSeconds(0.5f);
		} else {
			yield return new WaitForSeconds(0.5f);
		}
		PoolManager.Pools["Explosions"].Spawn(smokeEffect, thisTransform.position, thisTransform.rotation);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[7], thisTransform.position, SFXVolume);
		Vector3 tornadoPosition = thisTransform.position;
		
		Transform newTornado = PoolManager.Pools["Spells"].Spawn(prefabSpell[4], tornadoPosition + thisTransform.forward, thisTransform.rotation);
		yield return new WaitForSeconds(1.5f);
		Rigidbody tornadoRB = newTornado.GetComponent<Rigidbody>();
		tornadoRB.AddForce(thisTransform.TransformDirection(Vector3.forward * tornadoSpeed), ForceMode.VelocityChange);
		
	}
	
	private void tornadoSpell() {
		animation.CrossFade("magicLightSpell");
		StartCoroutine("MakeTornado");
	}
	
	private void magmaSpell() {
		animation.CrossFade("staffEarthquakeSpell");
		StartCoroutine("MakeMagma");
	}
	
	
	/// <summary>
	/// With true vision the teleport skips the cast animation and lands after 0.1 s instead of 0.7
	/// s.
	/// </summary>
	private void teleportSpell() {
		if (!trueVision) {
			animation.CrossFade("magicShootStright");
			StartCoroutine("MakeTeleport");
		} else {
			StartCoroutine("MakeTeleportWithTrueVision");
		}
	}
	
	
	private IEnumerator MakeTeleportWithTrueVision() {
		yield return new WaitForSeconds(0.1f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[9], thisTransform.position);
		thisTransform.position = targetSpell.position;
		Vector3 effectPosition = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
		PoolManager.Pools["Explosions"].Spawn(teleportEffect, effectPosition, thisTransform.rotation);
		minimapCameraScript.MoveMinimap();
	}
	
	
	private void fireStorm() {
		animation.CrossFade("magicShootStright");
		StartCoroutine("makeFireStorm");
	}
	
	
	/// <summary>
	/// The storm appears 5 units above the target marker half a second after the cast.
	/// </summary>
	private IEnumerator makeFireStorm() {
		yield return new WaitForSeconds(0.5f);
		Vector3 newPosition = targetSpell.position;
		newPosition.y += 5;
		PoolManager.Pools["Spells"].Spawn(gameManagerScript.prefabFireStorm, newPosition, targetSpell.rotation);
	}
	
	
	/// <summary>
	/// Lands at the target marker after 0.7 s. In combat without true vision it then rolls for true
	/// vision.
	/// </summary>
	private IEnumerator MakeTeleport() {
		yield return new WaitForSeconds(0.2f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[9], thisTransform.position);
		yield return new WaitForSeconds(0.5f);
		thisTransform.position = targetSpell.position;
		Vector3 effectPosition = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
		PoolManager.Pools["Explosions"].Spawn(teleportEffect, effectPosition, thisTransform.rotation);
		minimapCameraScript.MoveMinimap();
		
		if (!trueVision) {
			if (combatMode) {
				shouldActivateTrueVision();
			}
		}
	}
	
	/// <summary>
	/// Strikes 0.65 s after the cast (0.96 s during the cut scene), shakes the camera before the
	/// blast and destroys the strike object 2.5 s later.
	/// </summary>
	private IEnumerator MakeMagma() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.31f);
		}
		yield return new WaitForSeconds(0.15f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[8], thisTransform.position, SFXVolume);
		yield return new WaitForSeconds(0.25f);
		cameraCollisionsScript.shakeLow();
		yield return new WaitForSeconds(0.25f);
		// Explosion
		PoolManager.Pools["Explosions"].Spawn(smokeEffect, targetSpell.position, thisTransform.rotation);
		
		Transform magmaStrike = (Transform)Instantiate(prefabSpell[5], targetSpell.position, thisTransform.rotation);
		Destroy(magmaStrike.gameObject, 2.5f);
	}
	
	
	/// <summary>
	/// The strike appears at the target marker 0.7 s after the cast (0.91 s during the cut scene)
	/// and is destroyed after 1.5 s.
	/// </summary>
	private IEnumerator castHolyStrikeSpell() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.21f);
		}
		yield return new WaitForSeconds(0.2f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[2], thisTransform.position, SFXVolume);
		yield return new WaitForSeconds(0.5f);
		Transform holyStrike = (Transform)Instantiate(prefabSpell[1], targetSpell.position, thisTransform.rotation);
		Destroy(holyStrike.gameObject, 1.5f);
	}
	
	/// <summary>
	/// Same timing as castHolyStrikeSpell; the lightning object lasts 4 s.
	/// </summary>
	private IEnumerator castLightningSpell() {
		if (ancientPowerCameraObj.enabled) {
			yield return new WaitForSeconds(0.21f);
		}
		yield return new WaitForSeconds(0.2f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[3], thisTransform.position);
		yield return new WaitForSeconds(0.5f);
		Transform lightningSpell = (Transform)Instantiate(prefabSpell[2], targetSpell.position, thisTransform.rotation);
		Destroy(lightningSpell.gameObject, 4f);
	}
	
	/// <summary>
	/// Heals 20 after 0.85 s with five heal particle sets; prefabHeal needs at least five entries.
	/// </summary>
	private IEnumerator castHealSpell() {
		yield return new WaitForSeconds(0.85f);
		Vector3 newPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
		for (int i = 0; i < 5; i++) {
			PoolManager.Pools["HealSpell"].Spawn(prefabHeal[i], newPos, thisTransform.rotation);
		}
		mHealth.addHealth(20.0f);
	}
	
	private void healSpell() {
		AudioSource.PlayClipAtPoint(SFXMagicSpell[4], thisTransform.position, SFXVolume);
		animation.CrossFade("drinkingPotion");
		StartCoroutine("castHealSpell");
	}
	
	/// <summary>
	/// Same as castHealSpell but heals 45.
	/// </summary>
	private IEnumerator castHealSpellHigh() {
		yield return new WaitForSeconds(0.85f);
		Vector3 newPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
		for (int i = 0; i < 5; i++) {
			PoolManager.Pools["HealSpell"].Spawn(prefabHeal[i], newPos, thisTransform.rotation);
		}
		mHealth.addHealth(45.0f);
	}
	
	private void healSpellHigh() {
		AudioSource.PlayClipAtPoint(SFXMagicSpell[4], thisTransform.position, SFXVolume);
		animation.CrossFade("drinkingPotion");
		StartCoroutine("castHealSpellHigh");
	}
	
	/// <summary>
	/// Callers stop the other trail coroutines first, so an earlier, shorter trail cannot switch
	/// Emit off during this one.
	/// </summary>
	private IEnumerator showWeaponTrail() {
		weaponTrail.Emit = true;
		yield return new WaitForSeconds(0.5f);
		weaponTrail.Emit = false;
	}
	
	private IEnumerator blockWeaponTrail() {
		weaponTrail.Emit = true;
		yield return new WaitForSeconds(0.7f);
		weaponTrail.Emit = false;
	}
	
	private IEnumerator largeWeaponTrail() {
		weaponTrail.Emit = true;
		yield return new WaitForSeconds(2.0f);
		weaponTrail.Emit = false;
	}
	
	/// <summary>
	/// The shield appears 0.7 s after the cast, parented to the player, and is removed after 30 s.
	/// GameOver stops this coroutine by name.
	/// </summary>
	private IEnumerator castShield() {
		yield return new WaitForSeconds(0.2f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[5], thisTransform.position, SFXVolume);
		yield return new WaitForSeconds(0.5f);
		Vector3 shieldPos = new Vector3(thisTransform.position.x, thisTransform.position.y - 0.3f, thisTransform.position.z);
		shieldBall = (Transform)Instantiate(prefabSpell[3], shieldPos, thisTransform.rotation);
		shieldBall.parent = thisTransform;
		mHealth.setShield(true);
		yield return new WaitForSeconds(30);
		destroyShieldBall();
	}
	
	/// <summary>
	/// Same as castShield, but uses GameManager's green shield, sits 1.15 units up and lasts 45 s.
	/// </summary>
	private IEnumerator castShieldGreen() {
		yield return new WaitForSeconds(0.2f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[5], thisTransform.position, SFXVolume);
		yield return new WaitForSeconds(0.5f);
		Vector3 shieldPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.15f, thisTransform.position.z);
		shieldBall = (Transform)Instantiate(gameManagerScript.shieldGreen, shieldPos, thisTransform.rotation);
		shieldBall.parent = thisTransform;
		mHealth.setShield(true);
		yield return new WaitForSeconds(45);
		destroyShieldBall();
	}
	
	/// <summary>
	/// After 0.4 s spawns a slash in front of the slash point, with its rotation picked from the
	/// attack animation then playing; with none playing the rotation stays default.
	/// </summary>
	private IEnumerator showWeaponSlash() {
			yield return new WaitForSeconds(0.4f);
			Quaternion finalRotation = new Quaternion();
			if (animation.IsPlaying("attack1") || animation.IsPlaying("runAttack1")) {
				finalRotation = new Quaternion(1, 0, 0, 1);
			} else if (animation.IsPlaying("attack2") || animation.IsPlaying("runAttack2")) {
				finalRotation = new Quaternion(0, 0, 0, 0);
			} else if (animation.IsPlaying("attack3") || animation.IsPlaying("runAttack3")) {
				finalRotation = new Quaternion(0, 0, 0, 0);
			}
			
			PoolManager.Pools["Slashes"].Spawn(gameManagerScript.getSlashObject(1), slashTransform.position + thisTransform.forward, finalRotation);
	}
	
	/// <summary>
	/// Does nothing unless MyHealth reports a shield.
	/// </summary>
	public void destroyShieldBall() {
		if (mHealth.iveShield()) {
			Destroy(shieldBall.gameObject);
			mHealth.setShield(false);
		}
	}
	
	public void setState(state newState) {
		playerState = newState;
	}
	
	private IEnumerator MakeIceStorm() {
		yield return new WaitForSeconds(0.5f);
		AudioSource.PlayClipAtPoint(SFXMagicSpell[10], thisTransform.position, SFXVolume);
		PoolManager.Pools["Spells"].Spawn(gameManagerScript.prefabIceStorm, targetSpell.position, thisTransform.rotation);
	}
	
	public void iceStormSpell() {
		animation.CrossFade("magicLightSpell");
		StartCoroutine("MakeIceStorm");
	}
	
	public bool isDodging() {
		if (animation.IsPlaying("dodgeToLeft") || animation.IsPlaying("dodgeToRight")) {
			return true;
		} else {
			return false;
		}
	}
	
	
	/// <summary>
	/// One second after a dodge, returns a surviving shield to the player at its saved local
	/// position.
	/// </summary>
	private IEnumerator returnShieldParent() {
		yield return new WaitForSeconds(1.0f);
		if (mHealth.iveShield()) {
			shieldBall.parent = thisTransform;
			shieldBall.localPosition = lastShieldPos;
			shieldBall.rotation = new Quaternion(0, 0, 0, 0);
		}
	}
	
	
	
	/// <summary>
	/// Maps gamepad buttons and keys onto the button handlers through the synthetic press and
	/// release events. Then, in priority order, handles one queued cast, one queued attack, or
	/// movement from the joystick.
	/// </summary>
	private void playerAnimations () {
		
		if (Input.GetKeyDown("joystick button 1")) {
			parseAttackButton(ref pressEvt);
		} else if (Input.GetKeyUp("joystick button 1")) {
			parseAttackButton(ref releaseEvt);
		}
		
		if (Input.GetKeyDown("joystick button 0")) {
			parseBlockButton(ref pressEvt);
		} else if (Input.GetKeyUp("joystick button 0")) {
			parseBlockButton(ref releaseEvt);
		}
		
		if (Input.GetKeyDown("joystick button 3")) {
			parseMagicButton(ref pressEvt);
		} else if (Input.GetKeyUp("joystick button 3")) {
			parseMagicButton(ref releaseEvt);
		}
		
		// Gamepad button 2 cycles the active spell slot and wraps to 0 at totalSlots.
		if (Input.GetKeyDown("joystick button 2")) {
			mSpell.currentSlot++;
			if (mSpell.currentSlot >= mSpell.totalSlots) {
				mSpell.currentSlot = 0;
			}
			mSpell.activateSlot(mSpell.currentSlot);
		}
		
		if (Input.GetKeyDown(KeyCode.Pause)) {
			parseTargetButton(ref pressEvt);
		} else if (Input.GetKeyUp(KeyCode.Pause)) {
			parseTargetButton(ref releaseEvt);
		}
		
		if (Input.GetKeyDown(KeyCode.RightShift)) {
			parseDodgeRightButton(ref pressEvt);
		} else if (Input.GetKeyUp(KeyCode.RightShift)) {
			parseDodgeRightButton(ref releaseEvt);
		}
		
		if (Input.GetKeyDown(KeyCode.LeftShift)) {
			parseDodgeLeftButton(ref pressEvt);
		} else if (Input.GetKeyUp(KeyCode.LeftShift)) {
			parseDodgeLeftButton(ref releaseEvt);
		}
		
		if (buttonMagic) {
			if (imCastingSpell()) {
				buttonMagic = false;
				return;
			}
			
			// Continues only with enough mana, or for Teleport while true vision is on. The
			// refusal clip plays otherwise.
			if (!(((mSpell.getCurrentSpell() == SpellManager.Spells.Teleport) && trueVision) || mHealth.iveMana(mSpell.getManaCost()))) {
				// Play no mana SFX
				AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
				buttonMagic = false;
				return;
			}
			
			if (!iveDivineStrength()) {
				StartCoroutine("flashStaff");
			}
			
			// Mana is taken only after a spell starts. Heals at full health and shields while one
			// is up are refused without cost, and teleport under true vision is free.
			switch (mSpell.getCurrentSpell()) {
				case SpellManager.Spells.Fireball:
					randomAncientPower();
					fireballSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.HolyStrike:
					randomAncientPower();
					animation.CrossFade("magicShootStright");
					StartCoroutine("castHolyStrikeSpell");
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.Lightning:
					randomAncientPower();
					animation.CrossFade("magicShootStright");
					StartCoroutine("castLightningSpell");
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.Heal:
					if (mHealth.getHealth() < mHealth.getMaxHealth()) {
						healSpell();
						mHealth.delMana(mSpell.getManaCost());
					} else {
						AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
						buttonMagic = false;
						return;
					}
				break;
				case SpellManager.Spells.Shield:
					if (!mHealth.iveShield()) {
						animation.CrossFade("magicLightSpell");
						StartCoroutine("castShield");
						mHealth.delMana(mSpell.getManaCost());
					} else {
						AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
						buttonMagic = false;
						return;
					}
				break;
				case SpellManager.Spells.Tornado:
					randomAncientPower();
					tornadoSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.Magma:
					randomAncientPower();
					magmaSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.Teleport:
					teleportSpell();
					if (!trueVision) {
						mHealth.delMana(mSpell.getManaCost());
					}
				break;
				case SpellManager.Spells.IceStorm:
					randomAncientPower();
					iceStormSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.ArcaneMissile:
					randomAncientPower();
					arcaneMissileSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.LightningBall:
					randomAncientPower();
					lightningBallSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.ZombieArms:
					randomAncientPower();
					zombieArmsSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.ShieldGreen:
					if (!mHealth.iveShield()) {
						animation.CrossFade("magicLightSpell");
						StartCoroutine("castShieldGreen");
						mHealth.delMana(mSpell.getManaCost());
					} else {
						AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
						buttonMagic = false;
						return;
					}
				break;
				case SpellManager.Spells.RotatingAxes:
					randomAncientPower();
					rotatingAxesSpell();
					mHealth.delMana(mSpell.getManaCost());
				break;
				case SpellManager.Spells.HealHigh:
					if (mHealth.getHealth() < mHealth.getMaxHealth()) {
						healSpellHigh();
						mHealth.delMana(mSpell.getManaCost());
					} else {
						AudioSource.PlayClipAtPoint(SFXMagicSpell[6], thisTransform.position, SFXVolume);
						buttonMagic = false;
						return;
					}
				break;
				case SpellManager.Spells.FireStorm:
					randomAncientPower();
					fireStorm();
					mHealth.delMana(mSpell.getManaCost());
				break;
				default:
					mHealth.delMana(mSpell.getManaCost());
				break;
			}
			
			buttonMagic = false;
			
		} else if (buttonAttack) {
			// Press attack button
			if (animation.IsPlaying("dodgeToLeft") || animation.IsPlaying("dodgeToRight")) {
				return;
			}
			
			if (!iveDivineStrength()) {
				StartCoroutine("flashStaff");
			}
			
			// A swing started while running plays the running variant of the same combo step.
			if (animation.IsPlaying("run")) {
				animation.CrossFade("runAttack" + animLastAttack);
			} else {
				animation.CrossFade("attack" + animLastAttack);
			}
			StopCoroutine("blockWeaponTrail");
			StopCoroutine("showWeaponTrail");
			StartCoroutine("showWeaponTrail");
			
			// Picks one of ten voice clips but never repeats the last one: a repeat moves to the
			// next index, and 9 wraps to 0. With last = 4 and a roll of 4 the clip is 5.
			int randomSFX = UnityEngine.Random.Range(0, 10);
			
			if (randomSFX == lastAttackSFX) {
				if (randomSFX == 9) {
					randomSFX = 0;
				} else {
					randomSFX++;
				}
			}
			
			lastAttackSFX = randomSFX;
			
			AudioSource.PlayClipAtPoint(SFXAttackSwing, thisTransform.position, SFXVolume);
			AudioSource.PlayClipAtPoint(SFXAttackVoice[randomSFX], thisTransform.position, SFXVolume);
			if (animLastAttack >= 3) {
				animLastAttack = 1;
			} else {
				animLastAttack++;
			}
			buttonAttack = false;
		} else {
			
			if (playerState == state.falling) {
				return;
			}
			
			// Joystick up (0.75 or more) or the up arrow starts running; the actual forward move
			// happens in Update.
			if ((leftFingerId != -1 && moveJoystick.position.y >= 0.75f) || Input.GetKey(KeyCode.UpArrow)) {
				stateWanted = state.running;
				if (playerState != state.running) {
					// When the camera reports it, the player is turned 180 degrees first so
					// running goes away from the camera.
					if (cameraCollisionsScript.needToRotate()) {
						// force change direction
						thisTransform.Rotate(new Vector3(0, 180.0f, 0));
					}
					cameraCollisionsScript.changeRunningForwardPivot();
					playerState = state.running;
					lastStrafe = state.running;
					animation.CrossFade("run");
					
				}
				
			}else if (leftFingerId != -1 && moveJoystick.position.x > 0.75f && moveJoystick.position.y > -0.75f && moveJoystick.position.y < 0.75f) {
				stateWanted = state.strafeToRight;
				if (canRun) {
					if (playerState != state.strafeToRight) {
						playerState = state.strafeToRight;
						cameraCollisionsScript.changeRunningStrafeRightPosition();
						// Coming from walk-back the player faces the other way, so the strafe
						// rotation and direction are mirrored.
						if (lastStrafe == state.walkingBack) {
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(-90, Vector3.up);
							targetRotation = thisTransform.rotation * Quaternion.AngleAxis(-180.0f, Vector3.up);
							moveDirectionRight = thisTransform.TransformDirection(Vector3.left);
						} else {
							targetRotation = thisTransform.rotation;
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(90, Vector3.up);
							moveDirectionRight = thisTransform.TransformDirection(Vector3.right);
						}
						
						lastStrafe = state.strafeToRight;
						
						moveDirectionRight *= speed;
						animation.CrossFade("run");
					}
					thisTransform.rotation = strafeRotation;
					minimapIconScript.rotateIcon();
					// The downward part accumulates each frame: after one second at -20 per second
					// it is -20, and it restarts when a strafe state is entered again.
					moveDirectionRight.y -= playerGravityStrafe * Time.deltaTime;
					controller.Move(moveDirectionRight * Time.deltaTime);
					minimapCameraScript.MoveMinimap();
				} else {
					Vector3 gravityMove = Vector3.zero;
					gravityMove.y -= playerGravityStrafe * Time.deltaTime;
					controller.Move(gravityMove * Time.deltaTime);
				}
				
			} else if (leftFingerId != -1 && moveJoystick.position.x < -0.75f && moveJoystick.position.y > -0.75f && moveJoystick.position.y < 0.75f) {
				stateWanted = state.strafeToLeft;
				if (canRun) {
					if (playerState != state.strafeToLeft) {
						playerState = state.strafeToLeft;
						cameraCollisionsScript.changeRunningStrafeLeftPosition();
						if (lastStrafe == state.walkingBack) {
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(90, Vector3.up);
							targetRotation = thisTransform.rotation * Quaternion.AngleAxis(180.0f, Vector3.up);
							moveDirectionLeft = thisTransform.TransformDirection(Vector3.right);
						} else {
							targetRotation = thisTransform.rotation;
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(-90, Vector3.up);
							moveDirectionLeft = thisTransform.TransformDirection(Vector3.left);
						}
						
						lastStrafe = state.strafeToLeft;
						
						moveDirectionLeft *= speed;
						animation.CrossFade("run");
					}
					thisTransform.rotation = strafeRotation;
					minimapIconScript.rotateIcon();
					moveDirectionLeft.y -= playerGravityStrafe * Time.deltaTime;
					controller.Move(moveDirectionLeft * Time.deltaTime);
					minimapCameraScript.MoveMinimap();
				} else {
					Vector3 gravityMove = Vector3.zero;
					gravityMove.y -= playerGravityStrafe * Time.deltaTime;
					controller.Move(gravityMove * Time.deltaTime);
				}
				
			} else if ((leftFingerId != -1 && moveJoystick.position.y <= -0.75f) || Input.GetKey(KeyCode.DownArrow)) {
				stateWanted = state.walkingBack;
				if (canRun) {
					if (playerState != state.walkingBack) {
						
						playerState = state.walkingBack;
						cameraCollisionsScript.changeRunningBackwardPivot();
						
						if (lastStrafe == state.strafeToLeft) {
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(-90, Vector3.up);
							targetRotation = thisTransform.rotation * Quaternion.AngleAxis(90.0f, Vector3.up);
							moveDirectionBack = thisTransform.TransformDirection(Vector3.left);
						} else if (lastStrafe == state.strafeToRight) {
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(90, Vector3.up);
							targetRotation = thisTransform.rotation * Quaternion.AngleAxis(-90.0f, Vector3.up);
							moveDirectionBack = thisTransform.TransformDirection(Vector3.right);
						} else {
							targetRotation = thisTransform.rotation;
							strafeRotation = thisTransform.rotation * Quaternion.AngleAxis(180, Vector3.up);
							moveDirectionBack = thisTransform.TransformDirection(Vector3.back);
						}
						
						moveDirectionBack *= speed;
						
						lastStrafe = state.walkingBack;
						
						animation.CrossFade("run");

					}
					
					thisTransform.rotation = strafeRotation;
					minimapIconScript.rotateIcon();
					
					moveDirectionBack.y -= playerGravityStrafe * Time.deltaTime;
					controller.Move(moveDirectionBack * Time.deltaTime);
					minimapCameraScript.MoveMinimap();
				}	else { 
					Vector3 gravityMove = Vector3.zero;
					gravityMove.y -= playerGravityStrafe * Time.deltaTime;
					controller.Move(gravityMove * Time.deltaTime);
				}
			} else {
				// No movement input returns to idle and resets the camera pivot once.
				stateWanted = state.idle;
				if (playerState != state.idle) {
					cameraCollisionsScript.changeRunningForwardPivot();
					playerState = state.idle;
					lastStrafe = state.idle;
				}
				if (combatMode) {
					animation.CrossFade("combatMode1");
				} else {
					// In normal mode the idles alternate, and a new one only starts when neither
					// idle animation is playing.
					if (!animation.IsPlaying("idle1") && !animation.IsPlaying("idle2") && !animation.IsPlaying("idle" + animLastIdle)) {
						animation.CrossFade("idle" + animLastIdle);
						if (animLastIdle >= 2) {
							animLastIdle = 1;
						} else {
							animLastIdle++;
						}
					}
				}
			}
		}
	}
}
