// Stand-in for the PoolManager plug-in: named pools that instantiate, reuse and deactivate objects, sending OnSpawned/OnDespawned.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class PoolManager {
	public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
}

// A pool is made the first time its name is asked for.
public class SpawnPoolsDict {
	readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();

	public SpawnPool this[string poolName] {
		get {
			SpawnPool pool;
			if (!pools.TryGetValue(poolName, out pool)) pools[poolName] = pool = new SpawnPool();
			return pool;
		}
	}
}

public class SpawnPool {
	readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>(); // every live instance -> its prefab
	readonly List<Transform> spawned = new List<Transform>();

	// Reuses a despawned instance of prefab, else instantiates one; instances destroyed by game code are dropped.
	public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot) {
		Transform instance = null;
		foreach (Transform t in new List<Transform>(prefabOf.Keys)) {
			if (!t) {
				prefabOf.Remove(t);
				spawned.Remove(t);
			} else if (instance == null && prefabOf[t] == prefab && !spawned.Contains(t)) {
				instance = t;
			}
		}
		if (instance == null) {
			instance = ((GameObject)Object.Instantiate(prefab.gameObject, pos, rot)).transform;
			prefabOf[instance] = prefab;
		}
		instance.position = pos;
		instance.rotation = rot;
		instance.gameObject.active = true;
		spawned.Add(instance);
		instance.gameObject.SendMessage("OnSpawned", SendMessageOptions.DontRequireReceiver);
		return instance;
	}

	public ParticleEmitter Spawn(ParticleEmitter prefab, Vector3 pos, Quaternion rot) {
		return Spawn(prefab.transform, pos, rot).GetComponent<ParticleEmitter>();
	}

	// Only an instance spawned from this pool and still alive is despawned.
	public void Despawn(Transform instance) {
		if (!spawned.Remove(instance) || !instance) return;
		instance.gameObject.SendMessage("OnDespawned", SendMessageOptions.DontRequireReceiver);
		instance.gameObject.active = false;
	}

	public void Despawn(Transform instance, float seconds) {
		PoolManagerDemo.PoolTimer.Get().StartCoroutine(DespawnAfter(instance, seconds));
	}

	public bool IsSpawned(Transform instance) {
		return instance && spawned.Contains(instance);
	}

	IEnumerator DespawnAfter(Transform instance, float seconds) {
		yield return new WaitForSeconds(seconds);
		Despawn(instance);
	}
}

// The scripts import this namespace; it holds the pools' timer, which runs the delayed despawns on a hidden object kept
// across level loads.
namespace PoolManagerDemo {
	class PoolTimer : MonoBehaviour {
		static PoolTimer timer;

		public static PoolTimer Get() {
			if (!timer) {
				GameObject go = new GameObject("PoolManager timer");
				DontDestroyOnLoad(go);
				timer = go.AddComponent<PoolTimer>();
			}
			return timer;
		}
	}
}
