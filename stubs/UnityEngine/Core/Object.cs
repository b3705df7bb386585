// Stand-in for the game engine: the base of every engine object (name, identity, destroy, instantiate, find).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int nextInstanceId;
        /// <summary>
        /// Ids here count up from 1 for every object, while Unity gives objects created at runtime
        /// negative ids.
        /// </summary>
        private readonly int instanceId = ++nextInstanceId;
        private string objectName = "";
        internal bool isDestroyed;
        internal bool destroyPending;

        /// <summary>
        /// Unity throws a MissingReferenceException when name is read or set on a destroyed object;
        /// this stub still gets and sets the stored name.
        /// </summary>
        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return isDestroyed;
            }
            return other is Object obj && this == obj;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = (object)x == null || x.isDestroyed;
            bool yNull = (object)y == null || y.isDestroyed;
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return (object)exists != null && !exists.isDestroyed;
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Destroys at the end of the current phase of the frame, or after t seconds of game time.</summary>
        public static void Destroy(Object obj, float t)
        {
            if (obj)
            {
                EngineLoop.ScheduleDestroy(obj, t);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            if (obj)
            {
                EngineLoop.DestroyNow(obj);
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneHandle = SceneManager.DontDestroyOnLoadHandle;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, false, null, null);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            List<Object> found = EngineLoop.FindObjects(typeof(T), false, true);
            return found.Count > 0 ? (T)found[0] : null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return EngineLoop.FindObjects(typeof(T), false, false).ConvertAll(o => (T)o).ToArray();
        }
    }
}
