// Stand-in for the PathologicalGames PoolManager plug-in: named SpawnPools of prefabs. A scene
// holds a SpawnPool component (poolName, prefabs set as in the inspector); it registers itself in
// PoolManager.Pools when it wakes. Spawn reuses a despawned instance of the named prefab or
// instantiates a new one (Object.Instantiate) and activates it; Despawn deactivates the instance
// and keeps it under the pool for the next Spawn.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly Dictionary<string, SpawnPool> Pools = new Dictionary<string, SpawnPool>();
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		/// <summary>The prefabs this pool spawns, found by their names.</summary>
		public List<Transform> prefabs = new List<Transform>();
		readonly List<Transform> despawned = new List<Transform>();
		readonly Dictionary<Transform, string> prefabOf = new Dictionary<Transform, string>();

		void Awake() { PoolManager.Pools[poolName] = this; }
		void OnDestroy() { if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool p) && p == this) PoolManager.Pools.Remove(poolName); }

		public Transform Spawn(string prefabName) { return Spawn(prefabName, transform); }
		public Transform Spawn(string prefabName, Transform parent)
		{
			Transform inst = despawned.Find(t => t != null && prefabOf[t] == prefabName);
			if (inst != null) despawned.Remove(inst);
			else
			{
				Transform prefab = prefabs.Find(p => p.name == prefabName);
				if (prefab == null) { Debug.LogError("SpawnPool " + poolName + ": no prefab named " + prefabName); return null; }
				inst = (Transform)Object.Instantiate(prefab);
				inst.name = prefabName;
				prefabOf[inst] = prefabName;
			}
			inst.SetParent(parent, false);
			inst.gameObject.SetActive(true);
			return inst;
		}

		public void Despawn(Transform instance)
		{
			if (instance == null || !prefabOf.ContainsKey(instance) || despawned.Contains(instance)) return;
			instance.gameObject.SetActive(false);
			instance.SetParent(transform, false);
			despawned.Add(instance);
		}
	}
}
