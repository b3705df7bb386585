/*
 * Pools scene objects per asset GUID. Take pops a stored object or instantiates the asset's
 * prefab. Place then positions it, marks it out of the pool, activates it and notifies its IPooled
 * components. Release reverses that: it notifies, deactivates and optionally unparents the object,
 * and Store pushes it back on its asset's stack at once or on the next frame. PooledObject.inPool
 * is the shared flag that stops an object from being released twice or stored while in use.
 */
using System.Collections.Generic;
using Magic.Helpers;
using UnityEngine;

namespace Magic.Packages.MagicLoading.Runtime.Loading
{
    /// <summary>
    /// Makes objects from assets and takes them back: a released object is switched off and
    /// handed out again by the next Instantiate of the same asset. The IPooled components of the
    /// object are told each time.
    /// </summary>
    public static class PoolManager
    {
        /// <summary>
        /// Keyed by the asset's Guid; each stack holds deactivated objects ready for reuse.
        /// </summary>
        private static readonly Dictionary<string, Stack<PooledObject>> pools = new Dictionary<string, Stack<PooledObject>>();

        public static (GameObject, PooledObject) Instantiate(MagicAsset asset, Transform parent = null)
        {
            PooledObject pooled = Take(asset, parent);
            // No position or rotation is set, so a reused object keeps its last local placement
            // under the new parent.
            return Place(pooled, null, null, false);
        }

        public static (GameObject, PooledObject) Instantiate(MagicAsset asset, Vector3 position, Transform parent = null)
        {
            return Place(Take(asset, parent), position, null, false);
        }

        public static (GameObject, PooledObject) InstantiateAtPos(MagicAsset asset, Vector3 position)
        {
            // World placement with no rotation.
            return InstantiateAtPos(asset, position, Quaternion.identity, null);
        }

        public static (GameObject, PooledObject) InstantiateAtPos(MagicAsset asset, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            return Place(Take(asset, parent), position, rotation, false);
        }

        /// <summary>
        /// Places the object at the offset from its parent (in the world when there is none).
        /// </summary>
        public static (GameObject, PooledObject) InstantiateWithOffset(MagicAsset asset, Vector3 offset, Quaternion rotation, Transform parent)
        {
            // Placement is local only when a parent exists; without one, offset is a world
            // position.
            return Place(Take(asset, parent), offset, rotation, parent != null);
        }

        /// <summary>
        /// Switches the object off and puts it back in its pool; unless immediat it can be handed
        /// out again from the next frame on. With keepParent it stays where it is in the hierarchy.
        /// </summary>
        public static void Release(PooledObject pooled, bool immediat = false, bool keepParent = false)
        {
            // The inPool flag makes a second release of the same object do nothing.
            if (pooled == null || pooled.inPool)
                return;
            pooled.inPool = true;
            // Components are told while the object is still active, and true includes inactive
            // children.
            foreach (IPooled component in pooled.GetComponentsInChildren<IPooled>(true))
                component.OnRelease();
            pooled.gameObject.SetActive(false);
            if (!keepParent)
                pooled.transform.SetParent(null);
            // Storing on the next frame keeps the object from being handed out again in the frame
            // it was released.
            if (immediat)
                Store(pooled);
            else
                MagicUtility.RunNextFrame(() => Store(pooled));
        }

        public static void Release(GameObject gameObject, bool immediat = false)
        {
            if (gameObject == null)
                return;
            PooledObject pooled = gameObject.GetComponent<PooledObject>();
            // keepParent isn't passed here, so these objects are always unparented. An object
            // without PooledObject cannot be pooled and is destroyed instead.
            if (pooled != null)
                Release(pooled, immediat);
            else
                Object.Destroy(gameObject);
        }

        private static void Store(PooledObject pooled)
        {
            // Skips objects destroyed before this runs, objects marked out of the pool, and
            // objects without an asset to key them.
            if (pooled == null || !pooled.inPool || pooled.asset == null)
                return;
            if (!pools.TryGetValue(pooled.asset.Guid, out Stack<PooledObject> pool))
            {
                pool = new Stack<PooledObject>();
                pools.Add(pooled.asset.Guid, pool);
            }
            pool.Push(pooled);
        }

        private static PooledObject Take(MagicAsset asset, Transform parent)
        {
            if (asset == null)
                return null;
            if (pools.TryGetValue(asset.Guid, out Stack<PooledObject> pool))
            {
                while (pool.Count > 0)
                {
                    PooledObject free = pool.Pop();
                    // Destroyed entries compare equal to null and are discarded.
                    if (free == null)
                        continue;
                    // false keeps the object's local position, rotation and scale values under the
                    // new parent.
                    free.transform.SetParent(parent, false);
                    return free;
                }
            }
            GameObject prefab = asset.Asset as GameObject;
            // An asset that is not a GameObject gives nothing, and the public calls return (null,
            // null).
            if (prefab == null)
                return null;
            GameObject made = parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab);
            PooledObject pooled = made.GetComponent<PooledObject>();
            // Objects whose prefab lacks a PooledObject get one, tied to the asset so they can be
            // released later.
            if (pooled == null)
                pooled = made.AddComponent<PooledObject>();
            pooled.asset = asset;
            // Marked in pool until Place hands it out.
            pooled.inPool = true;
            return pooled;
        }

        private static (GameObject, PooledObject) Place(PooledObject pooled, Vector3? position, Quaternion? rotation, bool local)
        {
            if (pooled == null)
                return (null, null);
            Transform transform = pooled.transform;
            if (position.HasValue)
            {
                if (local)
                    transform.localPosition = position.Value;
                else
                    transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                if (local)
                    transform.localRotation = rotation.Value;
                else
                    transform.rotation = rotation.Value;
            }
            pooled.inPool = false;
            // The flag is cleared and the object activated before OnInstantiate, so components see
            // it live and releasable.
            pooled.gameObject.SetActive(true);
            foreach (IPooled component in pooled.GetComponentsInChildren<IPooled>(true))
                component.OnInstantiate();
            return (pooled.gameObject, pooled);
        }

        /// <summary>
        /// Empties every pool, destroying what was waiting in them.
        /// </summary>
        public static void Clear()
        {
            // Only stored objects are destroyed; objects handed out stay alive and can still be
            // released into fresh pools.
            foreach (Stack<PooledObject> pool in pools.Values)
                foreach (PooledObject pooled in pool)
                    if (pooled != null)
                        Object.Destroy(pooled.gameObject);
            pools.Clear();
        }
    }
}
