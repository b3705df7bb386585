/*
 * Extension helpers for lists with unique entries, for destroying game objects, and for toggling
 * collision between 2D colliders.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Magic.Helpers
{
    public static class MagicGameObject
    {
        public static void AddUniqueList<T>(this List<T> list, T item)
        {
            if (!list.Contains(item))
                list.Add(item);
        }

        /// <summary>
        /// Checks the list as it grows, so duplicates within items are also added only once.
        /// </summary>
        public static void AddRangeUniqueList<TList, T>(this TList list, IEnumerable<T> items) where TList : ICollection<T>
        {
            if (items == null)
                return;
            foreach (T item in items)
                if (!list.Contains(item))
                    list.Add(item);
        }

        public static void DestroySelf(GameObject gameObject)
        {
            // Destroy takes effect at the end of the frame, not during the call.
            Object.Destroy(gameObject);
        }

        public static void Destroy(GameObject gameObject, bool immediate)
        {
            // Immediate destruction happens within the call.
            if (immediate)
                Object.DestroyImmediate(gameObject);
            else
                Object.Destroy(gameObject);
        }

        public static void IgnoreCollisionBetweenColliders(IEnumerable<Collider2D> colliders, Collider2D other, bool ignore)
        {
            if (colliders == null || other == null)
                return;
            // Null colliders in the set are skipped.
            foreach (Collider2D collider in colliders)
                if (collider != null)
                    Physics2D.IgnoreCollision(collider, other, ignore);
        }
    }
}
