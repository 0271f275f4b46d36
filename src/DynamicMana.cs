/*
 * Moves the child "ManaSource" among the world positions of the "ManaPosition" children, which
 * Awake records once. startRandomize destroys the listed other mana objects and repeats
 * randomPosition every delay seconds; stopRandomize cancels it. Each move plays a sound, spawns
 * the teleport effect at the old and new spots, and calls deactivateCharging.
 */
using UnityEngine;

public class DynamicMana : MonoBehaviour {

	public float delay = 20f;
	public Transform teleportEffect;
	public AudioClip teleportSFX;
	public GameObject[] destroyOtherMana;
	private int totalOtherMana;
	private Transform thisTransform;
	private Transform manaSource;
	private Transform manaPositionArray;
	private int totalPositions;
	private Vector3[] manaSourcePosition;
	private ManaSource manaSourceScript;
	
	void Awake () {
	
		thisTransform = transform;
		manaSource = thisTransform.FindChild("ManaSource").GetComponent<Transform>();
		manaPositionArray = thisTransform.FindChild("ManaPosition").GetComponent<Transform>();
		totalPositions = manaPositionArray.GetChildCount ();
		totalOtherMana = destroyOtherMana.Length;
		manaSourceScript = manaSource.GetComponent<ManaSource>();
		manaSourcePosition = new Vector3[totalPositions];
		for (int i=0; i < totalPositions; i++) {
			manaSourcePosition[i] = manaPositionArray.GetChild(i).GetComponent<Transform>().position;
		}
	
	}

	void Start () {

		// The default delay of 20 becomes 15 on hard, 10 on hardcore and 5 on heroic.
		if (GameManager.difficulty == GameManager.gameDifficulty.hard) {
			delay -= 5f;
		} else if (GameManager.difficulty == GameManager.gameDifficulty.hardcore) {
			delay -= 10f;
		} else if (GameManager.difficulty == GameManager.gameDifficulty.heroic) {
			delay -= 15f;
		}
	}

	private void randomPosition () {
		int assignedSource = Random.Range (0, totalPositions);

		// Rerolls until the position differs from the current one, so at least two different
		// positions are needed for the loop to finish.
		while (manaSource.position == manaSourcePosition[assignedSource]) {
			assignedSource = Random.Range (0, totalPositions);
		}
		AudioSource.PlayClipAtPoint (teleportSFX, manaSource.position, .4f);
		// The effect spawns 1.5 units above the source.
		Vector3 effectPos = new Vector3 (manaSource.position.x, manaSource.position.y + 1.5f, manaSource.position.z);
		PoolManager.Pools["Explosions"].Spawn(teleportEffect, effectPos, thisTransform.rotation);
		manaSource.position = manaSourcePosition[assignedSource];
		effectPos = new Vector3 (manaSource.position.x, manaSource.position.y + 1.5f, manaSource.position.z);
		PoolManager.Pools["Explosions"].Spawn(teleportEffect, effectPos, thisTransform.rotation);
		manaSourceScript.deactivateCharging ();
	}

	public void startRandomize () {
		if (totalOtherMana > 0) {
			for (int i=0; i < totalOtherMana; i++) {
				Destroy (destroyOtherMana[i]);
			}
		}
		// The first move happens after delay seconds, then repeats at that interval.
		InvokeRepeating ("randomPosition", delay, delay);
	}

	public void stopRandomize () {
		CancelInvoke ("randomPosition");
	}
}
