// Stand-in for the bought pooling plug-in (PathologicalGames PoolManager): a SpawnPool registers
// itself under its poolName on Awake, Spawn reuses a despawned copy of the prefab or instantiates
// one under the parent, and Despawn deactivates a copy for reuse.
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
        public string poolName;

        private readonly List<KeyValuePair<GameObject, Transform>> spawned = new List<KeyValuePair<GameObject, Transform>>();

        void Awake()
        {
            PoolManager.Pools[poolName] = this;
        }

        public Transform Spawn(GameObject prefab, Transform parent)
        {
            foreach (KeyValuePair<GameObject, Transform> entry in spawned)
            {
                if (entry.Key == prefab && entry.Value != null && !entry.Value.gameObject.activeSelf)
                {
                    entry.Value.SetParent(parent, false);
                    entry.Value.gameObject.SetActive(true);
                    return entry.Value;
                }
            }

            Transform instance = Instantiate(prefab, parent).transform;
            spawned.Add(new KeyValuePair<GameObject, Transform>(prefab, instance));
            return instance;
        }

        public void Despawn(Transform instance)
        {
            instance.gameObject.SetActive(false);
        }
    }
}
