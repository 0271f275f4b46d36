/*
 * Wakes the parent's EnemyAI and starts its battle when a collider on layer 10 enters, then
 * destroys this trigger so it acts once.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class triggerActivateEnemyGeneric : MonoBehaviour {

	private EnemyAI enemy;

	private void Awake() {
		enemy = transform.parent.GetComponent<EnemyAI>();
	}
	
	private void OnTriggerEnter(Collider coli) {
		if (coli.gameObject.layer == 10) { // player
			enemy.enabled = true;
			enemy.startBattle();
			Destroy(gameObject);
		}
	}
}
