/*
 * Reports this enemy weapon's trigger hits on the player to the EnemyAI of enemyObject, and only
 * while that enemy is alive and attacking.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody))]
[RequireComponent(typeof (BoxCollider))]

public class EnemyWeaponHitPlayer : MonoBehaviour {

	public Transform enemyObject;
	Transform thisTransform;
	EnemyAI enemyScript;
	PlayerMain playerScript;

	void Awake () {
		enemyScript = enemyObject.GetComponent<EnemyAI>();
		thisTransform = transform;
	}

	void Start () {
		playerScript = GameManager.playerTransform.GetComponent<PlayerMain>();
	}

	public EnemyAI getEnemyScript () {
		return enemyScript;
	}

	void OnTriggerEnter (Collider coli) {
	
		if ((coli.gameObject.layer == 10) && (!enemyScript.imDead()) && (enemyScript.imAttacking())) {
			// The hit point is the spot on the player's bounds nearest the weapon.
			Vector3 touchPosition = coli.ClosestPointOnBounds (thisTransform.position); // golpe en contacto
			if (playerScript.isDodging()) {
				// 0.45 is a squared distance, so during a dodge only contacts within about 0.67
				// units of dodgePoint still count as hits.
				float touchDistance = (playerScript.dodgePoint.position - touchPosition).sqrMagnitude;
				if (touchDistance < 0.45f) { // me golpean y esquivo el ataque
					enemyScript.OnPlayerHit (touchPosition, thisTransform.rotation);
					enemyScript.playerBlood (touchPosition, thisTransform.rotation);
				}
			} else { // me golpean
				enemyScript.OnPlayerHit (touchPosition, thisTransform.rotation);
				enemyScript.playerBlood (touchPosition, thisTransform.rotation);
			}
		}
	}

}
