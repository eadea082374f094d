// Replaces the M8 framework: PoolController, named pools of reusable prefab instances.
using System.Collections.Generic;
using UnityEngine;

namespace M8
{
    /// <summary>
    /// A named pool: each type (a prefab, by its name) keeps released instances inactive under the
    /// pool's object and hands them out again on Spawn, making new ones when none are free.
    /// </summary>
    public class PoolController : MonoBehaviour
    {
        private class PoolType
        {
            public Transform prefab;
            public int maxCapacity;
            public List<Transform> free = new List<Transform>();
        }

        private static Dictionary<string, PoolController> s_pools = new Dictionary<string, PoolController>();

        private Dictionary<string, PoolType> m_types = new Dictionary<string, PoolType>();
        private Dictionary<Transform, PoolType> m_spawned = new Dictionary<Transform, PoolType>(ReferenceEqualityComparer.Instance);

        /// <summary>
        /// The pool of that name, made when there is none yet.
        /// </summary>
        public static PoolController CreatePool(string p_name)
        {
            PoolController pool = GetPool(p_name);
            if (null == pool)
            {
                pool = new GameObject(p_name).AddComponent<PoolController>();
                s_pools[p_name] = pool;
            }
            return pool;
        }

        public static PoolController GetPool(string p_name)
        {
            PoolController pool;
            if (s_pools.TryGetValue(p_name, out pool) && null != pool)
            {
                return pool;
            }
            return null;
        }

        /// <summary>
        /// Adds the prefab's type with p_startCapacity instances made ready; released instances
        /// past p_maxCapacity are destroyed. A type already added is left as it is.
        /// </summary>
        public void AddType(Transform p_prefab, int p_startCapacity, int p_maxCapacity)
        {
            if (m_types.ContainsKey(p_prefab.name))
            {
                return;
            }
            PoolType type = new PoolType();
            type.prefab = p_prefab;
            type.maxCapacity = p_maxCapacity;
            m_types.Add(p_prefab.name, type);
            for (int i = 0; i < p_startCapacity; i++)
            {
                type.free.Add(MakeInstance(type));
            }
        }

        /// <summary>
        /// An active instance of the type, named p_name and placed under p_parent; a new one is
        /// made whenever none is free, so it never fails for a type the pool has.
        /// </summary>
        public static Transform Spawn(string p_pool, string p_type, string p_name, Transform p_parent)
        {
            PoolController pool = GetPool(p_pool);
            PoolType type;
            if (null == pool || !pool.m_types.TryGetValue(p_type, out type))
            {
                throw new KeyNotFoundException("No pool " + p_pool + " with type " + p_type);
            }
            Transform spawned = null;
            while (null == spawned && type.free.Count > 0)
            {
                // Instances destroyed along with the objects they were placed under are dropped.
                spawned = type.free[type.free.Count - 1];
                type.free.RemoveAt(type.free.Count - 1);
            }
            if (null == spawned)
            {
                spawned = pool.MakeInstance(type);
            }
            spawned.name = p_name;
            spawned.SetParent(p_parent, false);
            spawned.gameObject.SetActive(true);
            pool.m_spawned[spawned] = type;
            return spawned;
        }

        public void ReleaseAll()
        {
            foreach (Transform spawned in new List<Transform>(m_spawned.Keys))
            {
                Release(spawned);
            }
        }

        /// <summary>
        /// Gives the instance back to the pool that spawned it, or destroys it when no pool did.
        /// </summary>
        public static void ReleaseAuto(Transform p_transform)
        {
            foreach (PoolController pool in s_pools.Values)
            {
                if (null != pool && pool.m_spawned.ContainsKey(p_transform))
                {
                    pool.Release(p_transform);
                    return;
                }
            }
            Destroy(p_transform.gameObject);
        }

        private void Release(Transform p_spawned)
        {
            PoolType type;
            m_spawned.Remove(p_spawned, out type);
            if (null == p_spawned)
            {
                return;
            }
            if (type.free.Count >= type.maxCapacity)
            {
                Destroy(p_spawned.gameObject);
                return;
            }
            p_spawned.gameObject.SetActive(false);
            p_spawned.SetParent(transform, false);
            type.free.Add(p_spawned);
        }

        private Transform MakeInstance(PoolType p_type)
        {
            Transform made = Instantiate(p_type.prefab);
            made.gameObject.SetActive(false);
            made.SetParent(transform, false);
            return made;
        }
    }
}
