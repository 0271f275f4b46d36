/*
 * Drives one enemy's combat bookkeeping in a Unity scene. Start caches shared prefabs and
 * references from GameManager, configures animation layers for each enemy type and scales stats by
 * difficulty. It then disables the component until startBattle re-enables it together with the nav
 * agent and the health bar. Hits arrive through OnTriggerEnter, which sorts the colliding object
 * by layer into weapon, spell and ally damage; every path applies its resistance and ends in
 * delHealth. When health reaches zero, delHealth rewards the player, starts timed coroutines for
 * mana, item drop, explosion and destruction, and calls the overridable OnDie, while changeToState
 * keeps the death state from ever being left.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

/// <summary>
/// These attributes make Unity add a NavMeshAgent, BoxCollider and Rigidbody when the component is
/// attached, so the GetComponent&lt;NavMeshAgent&gt; lookups in Start and activateNavigation find
/// an agent.
/// </summary>
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Rigidbody))]

public class EnemyAI : MonoBehaviour
{
	/// <summary>
	/// Entries may be null. The start and stop loops skip null slots and walk only the first
	/// totalDynamicMana entries, a count captured once in Start.
	/// </summary>
	public DynamicMana[] dynamicMana;
	[HideInInspector] public bool battleStarted;

	/// <summary>
	/// Selects which animation clip names Start configures. Only the two goblin types get idle
	/// handling in doAnimationIdle, and DarkMage is excluded from the built-in death state change
	/// in delHealth.
	/// </summary>
	public enum Enemies {
		GoblinWarrior,
		GoblinArcher,
		SkeletonWarrior,
		Horror,
		Worm,
		DarkKnight,
		Ogre,
		UndeadKnight,
		Kimera,
		Werewolf,
		UnderworldWarrior,
		Barbarian,
		Berseker,
		DarkMage
	};

	public Enemies enemyType;
	/// <summary>
	/// Raised by 1, 2 or 3 in Start on the hard, hardcore and heroic difficulties.
	/// </summary>
	public int enemyLevel = 1;

	public int dropExperience = 50;

	public float speed = 8.0f;
	public float maxHealth = 60.0f;
	/// <summary>
	/// Current health. delHealth can drive it below zero, and imDead treats any value at or below
	/// zero as dead. Start multiplies it by the same difficulty factor as maxHealth, so the bar
	/// still starts full.
	/// </summary>
	public float health = 60.0f;
	
	public bool retroceso = true;

	/// <summary>
	/// One clip is picked at random on every hit, so this must hold at least one clip:
	/// Random.Range(0, count) returns index 0 even when the count is zero.
	/// </summary>
	public AnimationClip[] getHitAnimation;

	private int totalGetHitAnimation;

	public AnimationClip tornadoAnimation;

	/// <summary>
	/// Resistances are percentages. Exactly 100 in a magic school makes the enemy immune to that
	/// school, and lower values scale damage down in resistanceMagic.
	/// </summary>
	public float resPiromancy = 0.0f;
	public float resNecromancy = 0.0f;
	public float resHoly = 0.0f;
	public float resLightning = 0.0f;

	/// <summary>
	/// Percentage cut applied to weapon and ally hits in OnHitReceived; a value at or below zero
	/// leaves damage unchanged.
	/// </summary>
	public float resPhysic = 0.0f;

	public Transform specialItemDrop;
	public float closestDistance = 5.0f;
	public float maxDistance = 1500.0f;
	public float attackRate = 3.0f;
	public float weaponDamage = 6.0f;

	/// <summary>
	/// Seconds from death until destroyThis removes the object. delayedExplosion fires 0.1 s
	/// earlier, so the explosion effect appears before the object is gone.
	/// </summary>
	public float delayedDestroy = 6.0f;

	/// <summary>
	/// Cooldown in seconds after a player weapon hit, during which further weapon contacts are
	/// ignored.
	/// </summary>
	public float canReceiveDamageAfter = 0.5f;

	/// <summary>
	/// Mask of layers 8 and 17, used by the downward raycast in moveDown to detect the ground.
	/// </summary>
	private LayerMask groundMask = 1<<8 | 1<<17;

	protected Transform target;
	protected Transform spellManagerObject;

	public Transform healthTransform;
	protected UIProgressBar healthProgressBar;

	public GameObject[] skinnedMeshRenderersToHide;
	protected Transform scorePrefab;
	protected Transform manaWhenDie;
	protected Transform DeathExplosion;

	protected Transform prefabShockWave;

	protected ParticleEmitter[] prefabHit;

	public AudioClip[] SFXYell;
	public AudioClip[] SFXPresence;
	public AudioClip[] SFXSwing;
	public AudioClip SFXWeaponHit;
	public AudioClip SFXDeath;

	public AudioClip[] SFXFootStep;
	public float SFXVolume = 0.4f;

	protected int SFXYellLength;
	protected int SFXSwingLength;
	protected int SFXPresenceLength;

	private bool leftFootStep = false;
	protected bool playingFootSteps = false;

	public float delayFootStep = 0.3f;

	protected Transform thisTransform;
	protected PlayerMain playerScript;
	protected SpellManager spellManager;

	/// <summary>
	/// Death is terminal, because changeToState refuses to leave it.
	/// </summary>
	public enum EnemyState {idle=0, idleFight=1, running=2, attacking=3, jumping=4, returningHome=5, death=6, specialAttack=7}
	public EnemyState state;

	protected float elapsedTime;
	protected float idle2Time;
	/// <summary>
	/// Time before which player weapon hits are ignored. Start sets it to the start time, so the
	/// first hit is accepted.
	/// </summary>
	protected float lastDamageTime;

	protected int totalMeshRenderers;

	//Special Attack
	public float specialAttackDamage = 25.0f;

	/// <summary>
	/// Spawn position recorded in Start. returnHome navigates back to it, and
	/// calculateDistanceToHome measures against it.
	/// </summary>
	protected Vector3 initialPosition;
	/// <summary>
	/// Saved when a tornado captures the enemy, before the enemy is moved onto the tornado and
	/// parented to it.
	/// </summary>
	protected Vector3 positionBeforeTornado;
	protected Vector3 playerRotation;

	protected	NavMeshAgent AIAgent;
	protected	GameManager gameManagerScript;
	protected	FadeScript fadeCameraObject;

	private Vector3 hitPosition;

	private int totalDynamicMana;

	/// <summary>
	/// Overwritten on every damage event; it is true only when the damage came from the spell layer
	/// 13.
	/// </summary>
	protected bool lastAttackWasMagic;

	public bool throwManaWhenDie = true;
	public int howManyManaWhenDie = 10;

	/// <summary>
	/// Calls startRandomize on every non-null dynamic mana entry. startBattle calls it only when
	/// the cached count is non-zero.
	/// </summary>
	protected void startAllDynamicMana() {
		for(int i=0; i<totalDynamicMana; i++) {
			if(dynamicMana[i] != null) {
				dynamicMana[i].startRandomize();
			}
		}
	}

	protected void stopAllDynamicMana() {
		for(int i=0; i<totalDynamicMana; i++) {
			if(dynamicMana[i] != null) {
				dynamicMana[i].stopRandomize();
			}
		}
	}

	/// <summary>
	/// Refreshes the renderer count, and fetches the health bar and nav agent only while they are
	/// still unassigned, so existing references are never overwritten.
	/// </summary>
	protected void reAssignComponents() {
		totalMeshRenderers = skinnedMeshRenderersToHide.Length;
		if(healthProgressBar == null) { healthProgressBar = healthTransform.GetComponent<UIProgressBar>(); }
		if(AIAgent == null) { AIAgent = GetComponent<NavMeshAgent>(); }
	}

	/// <summary>
	/// Undoes the inert setup left by Start. It shows the bar and renderers, moves the object to
	/// layer 14, enables navigation, requests idle and re-enables the component so its per-frame
	/// callbacks run again.
	/// </summary>
	public virtual void startBattle() {
		healthProgressBar.Hide(false);
		showAllMeshRenderers(true);
		gameObject.layer = 14;
		AIAgent.enabled = true;
		changeToState(EnemyAI.EnemyState.idle);
		enabled = true;

		//iniciar rutinas de dynamic mana
		if(totalDynamicMana > 0) {
			startAllDynamicMana();
		}
	}

	public virtual bool imAttacking() {
		if(state == EnemyAI.EnemyState.attacking) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Immunity needs the resistance for the spell's school to be exactly 100. Unlike
	/// resistanceMagic, the player's school level is not subtracted here, so a resistance of 100
	/// stays immune at any player level.
	/// </summary>
	protected bool immuneMagic(GameManager.magicSchool magicSchool) {
		bool immuneValue = false;
		//Piro
		if(resPiromancy == 100 && magicSchool == GameManager.magicSchool.Piromancy) {
			immuneValue = true;
		}
		//Necro
		else if(resNecromancy == 100 && magicSchool == GameManager.magicSchool.Necromancy) {
			immuneValue = true;
		}
		//Holy
		else if(resHoly == 100 && magicSchool == GameManager.magicSchool.Holy) {
			immuneValue = true;
		}
		//Light
		else if(resLightning == 100 && magicSchool == GameManager.magicSchool.Lightning) {
			immuneValue = true;
		}
		return immuneValue;
	}

	/// <summary>
	/// Effective resistance is the school resistance minus 5 per player level in that school. For
	/// example, resPiromancy 50 with piromancyLevel 2 gives 40, so 100 damage becomes 100 - 40 =
	/// 60.
	/// </summary>
	protected float resistanceMagic(float damage, GameManager.magicSchool magicSchool) {
		float damageResult = 0.0f;
		float resValue = 0.0f;

		//Piro
		if(magicSchool == GameManager.magicSchool.Piromancy) {
			resValue = resPiromancy - (5 * GameManager.piromancyLevel);
		}
		//Necro
		else if(magicSchool == GameManager.magicSchool.Necromancy) {
			resValue = resNecromancy - (5 * GameManager.necromancyLevel);
		}
		//Holy
		else if(magicSchool == GameManager.magicSchool.Holy) {
			resValue = resHoly - (5 * GameManager.holyLevel);
		}
		//Light
		else if(magicSchool == GameManager.magicSchool.Lightning) {
			resValue = resLightning - (5 * GameManager.lightningLevel);
		}

		// A resistance reduced to zero or below, or a school not listed above, passes the damage
		// through unchanged. Player levels therefore never raise damage above its base value.
		if(resValue <= 0) {
			return damage;
		}

		damageResult = damage - (damage * resValue / 100);

		return damageResult;
	}
	
	/// <summary>
	/// Runs once before the enemy's first frame and ends by disabling this component, so the enemy
	/// stays inert until startBattle enables it.
	/// </summary>
	void Start()
	{
		totalDynamicMana = dynamicMana.Length;

		totalGetHitAnimation = getHitAnimation.Length;

		// These static GameManager lookups require the manager, the player and the spell manager
		// to exist when the enemy starts.
		gameManagerScript = GameManager.thisTransform.GetComponent<GameManager>();
		prefabHit = gameManagerScript.prefabHit;
		scorePrefab = gameManagerScript.prefabScore;
		manaWhenDie = gameManagerScript.prefabMana;
		DeathExplosion = gameManagerScript.prefabExplosionDie;
		prefabShockWave = gameManagerScript.prefabShockWave;
		
		// Sleep stops physics simulation of the body until something wakes it.
		rigidbody.Sleep();

		// Assigned only while still null, so a value set earlier by a subclass is kept.
		if(thisTransform == null) {
			thisTransform = transform;
		}

		// Cash player and player's transform
		target = GameManager.playerTransform;
		playerScript = target.GetComponent<PlayerMain>();

		// Spell Manager
		spellManagerObject = GameManager.spellManagerTransform;
		spellManager = spellManagerObject.GetComponent<SpellManager>();

		//Sounds
		SFXYellLength = SFXYell.Length;
		SFXSwingLength = SFXSwing.Length;
		SFXPresenceLength = SFXPresence.Length;

		//Timer
		elapsedTime = Time.time;
		idle2Time = elapsedTime;
		lastDamageTime = elapsedTime;

		totalMeshRenderers = skinnedMeshRenderersToHide.Length;

		//initial position
		initialPosition = thisTransform.position;

		healthProgressBar = healthTransform.GetComponent<UIProgressBar>();
		// The bar shows the fraction health/maxHealth, so 1.0 is full.
		healthProgressBar.Value = 1.0f;

		// Assigns Unity animation layers per enemy type. A clip on a higher layer overrides lower
		// layers while it plays, which is why the death clips sit on layer 10 above attacks and
		// hits. ClampForever holds the last frame of a death clip instead of looping it. Every
		// clip named for a type must exist on that object's Animation component.
		switch(enemyType)
		{
		
		case Enemies.GoblinWarrior:
			//Layers
			animation["idle break 2"].layer = 3;
			animation["jump complete"].layer = 4;
			animation["sword attack"].layer = 5;
			animation["sword double attack"].layer = 5;
			animation["blocking"].layer = 6;
			animation["falling"].layer = 7;
			animation["die soft"].layer = 10;
			animation["die hard"].layer = 10;
			break;
		case Enemies.GoblinArcher:
			//Layers
			animation["idle break 2"].layer = 3;
			animation["jump complete"].layer = 4;
			animation["sword attack"].layer = 5;
			animation["sword double attack"].layer = 5;
			animation["arch attack"].layer = 5;
			animation["blocking"].layer = 6;
			animation["falling"].layer = 7;
			animation["die soft"].layer = 10;
			animation["die hard"].layer = 10;
			break;
		case Enemies.SkeletonWarrior:
			animation["attack"].layer = 2;
			animation["gethit"].layer = 3;
			animation["die"].layer = 10;
			break;
		case Enemies.Worm:
			animation["attack_01"].layer = 2;
			animation["attack_02"].layer = 2;
			animation["hit_01"].layer = 3;
			animation["hit_02"].layer = 3;
			animation["taunt"].layer = 3;
			animation["die"].layer = 10;
			break;
		case Enemies.DarkKnight:
			animation["jump"].layer = 1;
			animation["attack1"].layer = 2;
			animation["attack2"].layer = 2;
			animation["attack3"].layer = 2;
			animation["attack4"].layer = 2;
			animation["attack5"].layer = 2;
			animation["attack6"].layer = 2;
			animation["hit1"].layer = 3;
			animation["hit2"].layer = 3;
			animation["hit3"].layer = 3;
			animation["emotion1"].layer = 8;
			animation["emotion2"].layer = 8;
			animation["death1"].layer = 10;
			animation["death2"].layer = 10;
			break;
		case Enemies.Horror:
			animation["AttackA"].layer = 2;
			animation["AttackB"].layer = 2;
			animation["Hit"].layer = 3;
			animation["Death"].layer = 10;
			animation["AttackA"].wrapMode = WrapMode.Once;
			animation["AttackB"].wrapMode = WrapMode.Once;
			animation["Hit"].wrapMode = WrapMode.Once;
			animation["Death"].wrapMode = WrapMode.ClampForever;
			break;
		case Enemies.UndeadKnight:
			animation["attack1"].layer = 1;
			animation["attack2"].layer = 1;
			animation["taunt"].layer = 2;
			animation["hit1"].layer = 3;
			animation["hit2"].layer = 3;
			animation["die"].layer = 10;
			break;
		case Enemies.Kimera:
			animation["attack1"].layer = 1;
			animation["attack2"].layer = 1;
			animation["skill"].layer = 2;
			animation["damage"].layer = 3;
			animation["dead"].layer = 10;
			break;
		case Enemies.Werewolf:
			animation["Attack1"].layer = 1;
			animation["Attack1"].wrapMode = WrapMode.Once;
			animation["Attack2"].layer = 1;
			animation["Attack2"].wrapMode = WrapMode.Once;
			animation["Attack20"].layer = 1;
			animation["Attack20"].wrapMode = WrapMode.Once;
			animation["Attack3"].layer = 1;
			animation["Attack3"].wrapMode = WrapMode.Once;
			animation["Beaten"].layer = 2;
			animation["Beaten"].wrapMode = WrapMode.Once;
			animation["recover"].layer = 2;
			animation["recover"].wrapMode = WrapMode.Once;
			animation["Roar"].layer = 3;
			animation["Roar"].wrapMode = WrapMode.Once;
			animation["Jump"].layer = 4;
			animation["Jump"].wrapMode = WrapMode.Once;
			animation["Death"].layer = 10;
			animation["Death"].wrapMode = WrapMode.ClampForever;
			break;
		case Enemies.UnderworldWarrior:
			animation["attack1"].layer = 1;
			animation["attack1"].wrapMode = WrapMode.Once;
			animation["attack2"].layer = 1;
			animation["attack2"].wrapMode = WrapMode.Once;
			animation["attack3"].layer = 1;
			animation["attack3"].wrapMode = WrapMode.Once;
			animation["hit"].layer = 3;
			animation["hit"].wrapMode = WrapMode.Once;
			animation["recover"].layer = 3;
			animation["recover"].wrapMode = WrapMode.Once;
			animation["dodge"].layer = 5;
			animation["dodge"].wrapMode = WrapMode.Once;
			animation["jump"].layer = 6;
			animation["jump"].wrapMode = WrapMode.Once;
			animation["dead"].layer = 10;
			animation["dead"].wrapMode = WrapMode.ClampForever;
			break;
		case Enemies.Barbarian:
			animation["idle"].wrapMode = WrapMode.Loop;
			animation["walk"].wrapMode = WrapMode.Loop;
			animation["attack_idle"].wrapMode = WrapMode.Loop;
			animation["death"].wrapMode = WrapMode.ClampForever;
			animation["attack01"].layer = 2;
			animation["attack02"].layer = 2;
			animation["attack03"].layer = 2;
			animation["attack04"].layer = 2;
			animation["attack05"].layer = 2;
			animation["hit"].layer = 3;
			animation["jump"].layer = 4;
			animation["recover"].layer = 5;
			animation["taunt"].layer = 5;
			animation["death"].layer = 10;
			break;
		case Enemies.Berseker:
			animation["idle"].wrapMode = WrapMode.Loop;
			animation["walk"].wrapMode = WrapMode.Loop;
			animation["attack_idle"].wrapMode = WrapMode.Loop;
			animation["death"].wrapMode = WrapMode.ClampForever;
			animation["attack1"].layer = 2;
			animation["attack2"].layer = 2;
			animation["attack3"].layer = 2;
			animation["attack4"].layer = 2;
			animation["attack5"].layer = 2;
			animation["hit"].layer = 3;
			animation["jump"].layer = 4;
			animation["recover"].layer = 5;
			animation["taunt"].layer = 5;
			animation["death"].layer = 10;
			break;
		case Enemies.DarkMage:
			animation["attack-1"].layer = 2;
			animation["attack-2"].layer = 2;
			animation["attack-3"].layer = 2;
			animation["attack-4"].layer = 2;
			animation["attack-5"].layer = 2;
			animation["spell-1"].layer = 3;
			animation["spell-2"].layer = 3;
			animation["spell-5"].layer = 3;
			animation["hit-1"].layer = 4;
			animation["hit-2"].layer = 4;
			animation["hit-3"].layer = 4;
			animation["emo-1"].layer = 8;
			animation["emo-2"].layer = 8;
			animation["emo-3"].layer = 8;
			animation["emo-4"].layer = 8;
			animation["once death-1"].layer = 10;
			animation["once death-2"].layer = 10;
			break;
		case Enemies.Ogre:
			// For the ogre every clip first defaults to looping, then the attack, dodge and dying
			// clips are overridden one by one.
			animation.wrapMode = WrapMode.Loop;
			animation["Club_Swing_Low_Left"].layer = 2;
			animation["Club_Swing_Low_Right"].layer = 2;
			animation["Club_Thrust_Mid"].layer = 2;
			animation["Club_High_Straight_Down"].layer = 2;
			animation["Club_Swing_Low_Left"].wrapMode = WrapMode.Once;
			animation["Club_Swing_Low_Right"].wrapMode = WrapMode.Once;
			animation["Club_Thrust_Mid"].wrapMode = WrapMode.Once;
			animation["Club_High_Straight_Down"].wrapMode = WrapMode.Once;
			animation["Dodge_Backwards"].layer = 5;
			animation["Dodge_Backwards"].wrapMode = WrapMode.Once;
			animation["DyingA"].layer = 10;
			animation["DyingB"].layer = 10;
			animation["DyingA"].wrapMode = WrapMode.ClampForever;
			animation["DyingB"].wrapMode = WrapMode.ClampForever;
			break;
		}

		// Fetched before the difficulty switch, because the harder cases raise the agent's own
		// speed as well as the speed field.
		AIAgent = GetComponent<NavMeshAgent>();
		
		// Scales stats once per enemy. For example, on hard the default maxHealth of 60 becomes
		// 120 and weaponDamage 6 becomes 12, while on heroic they become 300 and 30. Any
		// difficulty not listed leaves the stats unchanged.
		switch(GameManager.difficulty) {
		case (GameManager.gameDifficulty.hard):
			maxHealth = maxHealth * 2;
			health = health * 2;
			weaponDamage = weaponDamage * 2;
			howManyManaWhenDie = howManyManaWhenDie * 2;
			enemyLevel = enemyLevel + 1;
			break;
		case (GameManager.gameDifficulty.hardcore):
			maxHealth = maxHealth * 3;
			health = health * 3;
			weaponDamage = weaponDamage * 3;
			speed = speed + 1;
			AIAgent.speed = AIAgent.speed + 1;
			// With the default of 3.0 this gives 2.0 on hardcore, and the heroic case gives 1.0.
			attackRate = attackRate - 1;
			howManyManaWhenDie = howManyManaWhenDie * 2;
			enemyLevel = enemyLevel + 2;
			break;
		case (GameManager.gameDifficulty.heroic):
			maxHealth = maxHealth * 5;
			health = health * 5;
			weaponDamage = weaponDamage * 5;
			speed = speed + 2;
			AIAgent.speed = AIAgent.speed + 2;
			attackRate = attackRate - 2;
			howManyManaWhenDie = howManyManaWhenDie * 3;
			enemyLevel = enemyLevel + 3;
			break;
		}
		
		enabled = false;

	}

	/// <summary>
	/// Resets health and the bar only when the enemy is damaged.
	/// </summary>
	protected void restoreFullHealth() {
		if(health < maxHealth) {
			health = maxHealth; 
			healthProgressBar.Value = health/maxHealth;
		}
	}

	/// <summary>
	/// Alternates between the first and second footstep clips on each call, so SFXFootStep needs at
	/// least two entries.
	/// </summary>
	protected void playFootStep() {
		if(!leftFootStep) {
			AudioSource.PlayClipAtPoint(SFXFootStep[0], thisTransform.position, SFXVolume);
			leftFootStep = true;
		} else {
			AudioSource.PlayClipAtPoint(SFXFootStep[1], thisTransform.position, SFXVolume);
			leftFootStep = false;
		}
	}

	/// <summary>
	/// Lowers the enemy 0.1 units per frame until a 0.5-unit downward ray hits a layer in
	/// groundMask, then enables navigation. If ground is already within reach, navigation is
	/// enabled at once.
	/// </summary>
	IEnumerator moveDown() {
		if(!Physics.Raycast(thisTransform.position, -Vector3.up, 0.5f, groundMask)) {
			while(!Physics.Raycast(thisTransform.position, -Vector3.up, 0.5f, groundMask)) {
				float newY = thisTransform.position.y - 0.1f;
				thisTransform.position = new Vector3(thisTransform.position.x, newY, thisTransform.position.z);
				yield return null;
			}
		}
		activateNavigation(true);
	}

	/// <summary>
	/// Fetches the agent lazily, so this works even when called before Start.
	/// </summary>
	public void activateNavigation(bool activate) {
		if(AIAgent == null) { AIAgent = GetComponent<NavMeshAgent>(); }
		AIAgent.enabled = activate;
	}

	/// <summary>
	/// Only the two goblin types get an idle animation here; other types do nothing. A dead enemy
	/// is never switched back to idle.
	/// </summary>
	public void doAnimationIdle() {
		switch(enemyType)
		{
		case Enemies.GoblinWarrior:
			if(state != EnemyState.death) {
				animation.Stop();
				animation.CrossFade("idle");
			}
			break;
		case Enemies.GoblinArcher:
			if(state != EnemyState.death) {
				animation.Stop();
				animation.CrossFade("idle fight");
			}
			break;
		}
	}

	public bool imDead() {
		if(health <= 0.0f) { return true; }
		return false;
	}

	/// <summary>
	/// Routes each trigger contact by the other object's layer: player weapons on 21 and 24, spells
	/// on 13, ally weapons on 31. The layers are distinct, so one contact takes at most one path.
	/// Dead enemies ignore contacts entirely.
	/// </summary>
	void OnTriggerEnter(Collider coli) {
		
		if(state == EnemyState.death) { return; }
			
		int otherLayer = coli.gameObject.layer;
		
		//player weapon
		if((otherLayer == 21 && playerScript.imAttacking(21) == 21) || (otherLayer == 24 && playerScript.imAttacking(24) == 24)) {
			
			float currentTime = getTime();
			
			// With canReceiveDamageAfter 0.5, a hit at 10.0 s moves the threshold to 10.5 s.
			// Overlaps before then are ignored, even while the swing continues.
			if(currentTime > lastDamageTime) {
				
				OnHitReceived(coli, playerScript.getWeaponDamage(), otherLayer);
				
				lastDamageTime = getTime() + canReceiveDamageAfter;
				
			}
			
			return;
		}

		//Magic Receive
		if(otherLayer == 13) {
			// The spell collider's tag serves as the spell name for the school and damage lookups.
			string spellName = coli.gameObject.tag;
			//Tornado Especial
			if(spellName == "Tornado") {
				// The tornado deals no damage. It moves the enemy onto the tornado, parents it
				// there and turns navigation off while it is carried. Enemies without a tornado
				// animation show the immune text instead.
				if(tornadoAnimation != null) {
					positionBeforeTornado = thisTransform.position;
					Transform tornadoTransform = coli.gameObject.transform;
					thisTransform.position = tornadoTransform.position;
					thisTransform.parent = tornadoTransform;
					activateNavigation(false);
					animation.CrossFade(tornadoAnimation.name);
				} else {
					hitPosition = coli.ClosestPointOnBounds(thisTransform.position);
					showImmune(hitPosition);
				}
			} else {
				GameManager.magicSchool magicSchoolSpell = spellManager.getSpellSchool(spellName);
				hitPosition = coli.ClosestPointOnBounds(thisTransform.position);
				if(!immuneMagic(magicSchoolSpell)) {
					// Spell damage is first multiplied by the ancient power factor, then reduced
					// by resistanceMagic.
					animation.CrossFade(getHitAnimation[Random.Range(0,totalGetHitAnimation)].name);
					float newDamage = spellManager.getSpellDamage(spellName);
					if(playerScript.iveAncientPower()) {
						newDamage = newDamage * playerScript.getAncientPowerMultiplier();
					}
					playRandomSFXYell(hitPosition, true);
					// Passing layer 13 makes delHealth mark this damage as magic.
					delHealth(resistanceMagic(newDamage,magicSchoolSpell), hitPosition, otherLayer);
				} else {
					showImmune(hitPosition);
				}
			}

			return;
		}

		//Ally hit
		if(otherLayer == 31) {
			// Every layer-31 collider must carry an AllieWeapon, and contacts while it isn't
			// attacking are ignored. Unlike player weapons, ally hits have no cooldown.
			AllieWeapon script = coli.gameObject.GetComponent<AllieWeapon>();
			if(script.imAttacking()) {
				OnHitReceived(coli, script.getWeaponDamage(), otherLayer);
				return;
			}
		}
		
	}

	/// <summary>
	/// Shared path for weapon and ally hits. It cuts damage by resPhysic percent (for example, 25
	/// turns 8 into 6), plays a hit clip, spawns hit and shockwave effects from the Effects pool,
	/// and then applies the damage. The yell plays only if the enemy survives the hit.
	/// </summary>
	protected virtual void OnHitReceived(Collider coli, float damage, int fromLayer) {

		Vector3 hitPosition = coli.ClosestPointOnBounds(thisTransform.position);

		//aplicar resistencia física

		if(resPhysic > 0) {
			damage = damage - (damage * resPhysic / 100);
		}

		animation.CrossFade(getHitAnimation[Random.Range(0,totalGetHitAnimation)].name);

		PoolManager.Pools["Effects"].Spawn(gameManagerScript.getRandomHit(), hitPosition, thisTransform.rotation);
		PoolManager.Pools["Effects"].Spawn(prefabShockWave, hitPosition, thisTransform.rotation);

		playSFXWeaponHit(hitPosition);
		
		delHealth(damage, hitPosition, fromLayer);
		
		if(health > 0.0f) {
			playRandomSFXYell(hitPosition, false);
		}
	}

	/// <summary>
	/// Spawns floating text 0.8 to the right of and 1.0 above the enemy, facing along the player's
	/// rotation. For a language not listed, the text object is spawned but showText is never
	/// called.
	/// </summary>
	protected void showImmune(Vector3 hitPosition) {
		if(scorePrefab != null) {
			Vector3 newPos = new Vector3(thisTransform.position.x + 0.8f, thisTransform.position.y + 1.0f, thisTransform.position.z);
			Transform scoreTransform = PoolManager.Pools["Text"].Spawn(scorePrefab, newPos, GameManager.playerTransform.rotation);
			Score scoreObj =  scoreTransform.GetComponent<Score>();
			if(GameManager.Lang == GameManager.Languages.spanish) {
				scoreObj.showText("inmune");
			} else if(GameManager.Lang == GameManager.Languages.english) {
				scoreObj.showText("immune");
			} else if(GameManager.Lang == GameManager.Languages.german) {
				scoreObj.showText("immun");
			}
		}
	}

	/// <summary>
	/// Central damage sink for all hit paths. A killing blow from the weapon, spell or ally layers
	/// grants dropExperience and a score popup; damage from any other layer still kills but grants
	/// nothing.
	/// </summary>
	protected void delHealth(float howMany, Vector3 hitPosition, int fromLayer) {
		
		lastAttackWasMagic = (fromLayer == 13);
		health -= howMany;

		if(health <= 0.0f)
		{
			if(fromLayer == 21 || fromLayer == 24 || fromLayer == 13 || fromLayer == 31) {
				playerScript.showHitPoints(true);
				// Add experience to player
				playerScript.addExperience(dropExperience);
				if(scorePrefab != null) {
					Vector3 newPos = new Vector3(thisTransform.position.x + 0.8f, thisTransform.position.y + 1.0f, thisTransform.position.z);
					Transform scoreTransform = PoolManager.Pools["Text"].Spawn(scorePrefab, newPos, GameManager.playerTransform.rotation);
					Score scoreObj =  scoreTransform.GetComponent<Score>();
					scoreObj.showScore(dropExperience);
				}
			}

			// Stores the player's x and z at the enemy's own height.
			playerRotation = new Vector3(target.position.x, thisTransform.position.y, target.position.z);

			healthProgressBar.Hide(true);

			AudioSource.PlayClipAtPoint(SFXDeath, thisTransform.position);

			//Un poco de código especial p seguir x xque el enemigo 43 (mago muere mal)
			if(enemyType != EnemyAI.Enemies.DarkMage) {
				state = EnemyAI.EnemyState.death;
				gameObject.layer = 22;
				StartCoroutine("destroyThis");
			}

			if(throwManaWhenDie) {
				StartCoroutine("delayedThrowMana");
			}

			if(specialItemDrop != null) {
				StartCoroutine("delayedSpecialItemDrop");
			}

			PoolManager.Pools["Effects"].Spawn(gameManagerScript.deathExplosion, hitPosition, thisTransform.rotation);

			// OnDie runs after the death state is set, so overrides see state as death for every
			// type except DarkMage.
			OnDie();

			if(enemyType != EnemyAI.Enemies.DarkMage) {
				StartCoroutine("delayedExplosion");
			}
		} else {
			// Non-lethal ally hits don't call showHitPoints, unlike lethal ones.
			if(fromLayer == 21 || fromLayer == 24 || fromLayer == 13) {
				playerScript.showHitPoints(false);
			}
			// For example, 45 health out of 60 sets the bar to 0.75.
			healthProgressBar.Value = health/maxHealth;
		}
	}

	/// <summary>
	/// Spawns blood only while the global GameManager.blood flag is on; the green variant below
	/// follows the same rule.
	/// </summary>
	protected void spawnRedBlood(Vector3 position, Quaternion rotation) {
		if(GameManager.blood) {
			PoolManager.Pools["Effects"].Spawn(gameManagerScript.randomRedBlood(), position, rotation);
		}
	}

	protected void spawnGreenBlood(Vector3 position, Quaternion rotation) {
		if(GameManager.blood) {
			PoolManager.Pools["Effects"].Spawn(gameManagerScript.prefabGreenBlood, position, rotation);
		}
	}

	/// <summary>
	/// Spawns the death explosion 0.75 below the enemy at delayedDestroy minus 0.1 s, then destroys
	/// the object itself, which happens before destroyThis fires.
	/// </summary>
	IEnumerator delayedExplosion() {
		yield return new WaitForSeconds(delayedDestroy - 0.1f);
		Vector3 newPosition = new Vector3();
		newPosition.x = thisTransform.position.x;
		newPosition.y = thisTransform.position.y - 0.75f;
		newPosition.z = thisTransform.position.z;
		PoolManager.Pools["Effects"].Spawn(DeathExplosion, newPosition, thisTransform.rotation);
		Destroy(gameObject);
	}

	/// <summary>
	/// After one second, spawns the mana prefab 1.5 above the enemy and hands it
	/// howManyManaWhenDie, an amount already scaled by difficulty in Start.
	/// </summary>
	IEnumerator delayedThrowMana() {
		yield return new WaitForSeconds(1.0f);
		Vector3 newManaPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
		Transform manaObject = PoolManager.Pools["Effects"].Spawn(manaWhenDie, newManaPos, thisTransform.rotation);
		ManaFollowPlayer manaObj = manaObject.GetComponent<ManaFollowPlayer>();
		manaObj.setHowManyMana(howManyManaWhenDie);
	}

	/// <summary>
	/// After one second, moves the referenced specialItemDrop transform 1.5 above the enemy,
	/// without creating a copy.
	/// </summary>
	IEnumerator delayedSpecialItemDrop() {
		yield return new WaitForSeconds(1.0f);
		Vector3 newItemPos = new Vector3(thisTransform.position.x, thisTransform.position.y + 1.5f, thisTransform.position.z);
		specialItemDrop.position = newItemPos;
	}

	/// <summary>
	/// Toggles the renderer of each listed object, using the count cached in Start or
	/// reAssignComponents.
	/// </summary>
	protected void showAllMeshRenderers(bool activate) {
		for(int i=0; i<totalMeshRenderers; i++) {
			skinnedMeshRenderersToHide[i].renderer.enabled = activate;
		}
	}

	/// <summary>
	/// After 0.1 s, pushes the enemy backward for three frames. Each step is scaled by 1.5 times
	/// speed and the frame time.
	/// </summary>
	IEnumerator backMovement() {
		
		yield return new WaitForSeconds(0.1f);
		
		int frames = 0;
		
		while(frames < 3) {
			Vector3 backDirection = thisTransform.TransformDirection(Vector3.forward * -1f);
			thisTransform.Translate(backDirection * speed * Time.deltaTime * 1.5f);
			frames++;
			yield return null;
		}

	}
	
	public void playerBlood(Vector3 position, Quaternion rotation) {
		playerScript.showBlood(position, rotation);
	}

	/// <summary>
	/// Forwards weaponDamage, already scaled by difficulty, to the player. It is virtual so
	/// subclasses can replace it.
	/// </summary>
	public virtual void OnPlayerHit(Vector3 position, Quaternion rotation) {
		playerScript.getEnemyHit(weaponDamage, position, rotation);
	}

	/// <summary>
	/// Deactivates and disables the object before Destroy, which Unity defers to the end of the
	/// frame.
	/// </summary>
	IEnumerator destroyThis() {
		yield return new WaitForSeconds(delayedDestroy);
		gameObject.active = false;
		enabled = false;
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Needs a non-empty SFXPresence: Random.Range(0, count) never returns count, but it returns 0
	/// for an empty range. SFXSwing has the same requirement below.
	/// </summary>
	protected void playRandomSFXPresence() {
		if(state != EnemyState.death) {
			int randomSFX = Random.Range(0,SFXPresenceLength);
			AudioSource.PlayClipAtPoint(SFXPresence[randomSFX], thisTransform.position, SFXVolume);
		}
	}
	
	/// <summary>
	/// Unlike the presence and swing sounds, yells are guarded against an empty array. Spell hits
	/// play the yell at the hit point, and weapon hits play it at the enemy.
	/// </summary>
	protected void playRandomSFXYell(Vector3 hitPos, bool soundOnHitPos) {
		if(SFXYellLength > 0 && state != EnemyState.death) {
			int randomSFX = Random.Range(0,SFXYellLength);
			if(soundOnHitPos) {
				AudioSource.PlayClipAtPoint(SFXYell[randomSFX], hitPos, SFXVolume);
			} else {
				AudioSource.PlayClipAtPoint(SFXYell[randomSFX], thisTransform.position, SFXVolume);
			}
		}
	}
	
	/// <summary>
	/// Sets state directly, without the death check in changeToState.
	/// </summary>
	protected void returnHome() {
		state = EnemyAI.EnemyState.returningHome;
		thisTransform.LookAt(initialPosition);
		AIAgent.SetDestination(initialPosition);
	}
	
	/// <summary>
	/// Returns a squared distance, so compare it with a squared threshold: a 5-unit radius needs
	/// 25. The same holds for calculateDistance below.
	/// </summary>
	protected float calculateDistanceToHome() {
		return (initialPosition - thisTransform.position).sqrMagnitude;
	}
	
	protected float calculateDistance() {
		return (target.position - thisTransform.position).sqrMagnitude;
	}
	
	/// <summary>
	/// Once state is death, every later change request is ignored.
	/// </summary>
	protected void changeToState(EnemyAI.EnemyState newState) {
		//Don't change if dead
		if(state != EnemyState.death) {
			state = newState;
		}
	}
	protected void playRandomSFXSwing() {
		if(state != EnemyState.death) {
			int randomSFX = Random.Range(0,SFXSwingLength);
			AudioSource.PlayClipAtPoint(SFXSwing[randomSFX], thisTransform.position, SFXVolume);
		}
	}
	
	protected void playSFXWeaponHit(Vector3 pos) {
		if(SFXWeaponHit != null) {
			AudioSource.PlayClipAtPoint(SFXWeaponHit, pos, SFXVolume);
		}
	}

	/// <summary>
	/// Wraps Time.time for the damage cooldown in OnTriggerEnter.
	/// </summary>
	protected float getTime() {
		return Time.time;
	}

	/// <summary>
	/// Default death behaviour: stops and disables the agent if it is running, then crossfades to a
	/// clip named die. That name matches the death clips Start sets up for SkeletonWarrior, Worm
	/// and UndeadKnight.
	/// </summary>
	protected virtual void OnDie() {
		if(AIAgent.enabled) {
			AIAgent.Stop();
			AIAgent.enabled = false;
		}
		animation.CrossFade("die");
	}

}
