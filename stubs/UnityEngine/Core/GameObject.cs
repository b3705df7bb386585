// Stand-in for the game engine: a game object with its components, active state, tag, layer and scene.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal int sceneHandle;
        private bool active = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, Type.EmptyTypes)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            sceneHandle = SceneManager.NewObjectSceneHandle;
            Type transformType = Array.Find(components, t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            transformComponent = (Transform)Activator.CreateInstance(transformType, true);
            transformComponent.gameObject = this;
            this.components.Add(transformComponent);
            EngineLoop.Register(this);
            foreach (Type type in components)
            {
                if (type != transformType)
                {
                    AddComponent(type);
                }
            }
        }

        public Transform transform => transformComponent;

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parent)
                {
                    if (!t.gameObject.active)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Any string is accepted as a tag in this stub; Unity throws when the tag is not defined
        /// in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        /// <summary>
        /// Any int is stored in this stub; Unity takes only layers 0 to 31 and logs an error for
        /// any other value.
        /// </summary>
        public int layer { get; set; }

        public Scene scene => new Scene(transformComponent.root.gameObject.sceneHandle);

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        public void SetActive(bool value)
        {
            // A destroyed object makes this call do nothing in this stub, whereas Unity throws a
            // MissingReferenceException when a destroyed GameObject is used.
            if (active == value || isDestroyed)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            active = value;
            if (wasActive != activeInHierarchy)
            {
                EngineLoop.HierarchyActiveChanged(this, !wasActive);
            }
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return transformComponent.ReplaceWith(componentType);
            }
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            components.Add(component);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in components)
            {
                if (!component.isDestroyed && type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            Collect(typeof(T), found, false);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            CollectInChildren(type, found, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            GetComponentsInChildren(includeInactive, found);
            return found.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            CollectInChildren(typeof(T), results, includeInactive, false);
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            List<Component> found = new List<Component>();
            CollectInParents(type, found, includeInactive, true);
            return found.Count > 0 ? found[0] : null;
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.isDestroyed)
                {
                    EngineLoop.CallMessage(behaviour, methodName, value);
                }
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.GameObjects)
            {
                // Only the object's own name is matched in this stub; Unity reads a name that
                // contains '/' as a path through the hierarchy.
                if (!go.isDestroyed && go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return EngineLoop.GameObjects.FindAll(go => !go.isDestroyed && go.tag == tag && go.activeInHierarchy).ToArray();
        }

        private bool Collect<T>(Type type, List<T> results, bool firstOnly)
        {
            foreach (Component component in components)
            {
                if (!component.isDestroyed && type.IsInstanceOfType(component))
                {
                    results.Add((T)(object)component);
                    if (firstOnly)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool CollectInChildren<T>(Type type, List<T> results, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return false;
            }
            if (Collect(type, results, firstOnly))
            {
                return true;
            }
            foreach (Transform child in transformComponent.children)
            {
                if (child.gameObject.CollectInChildren(type, results, includeInactive, firstOnly))
                {
                    return true;
                }
            }
            return false;
        }

        private void CollectInParents<T>(Type type, List<T> results, bool includeInactive, bool firstOnly)
        {
            for (Transform t = transformComponent; t != null; t = t.parent)
            {
                if ((includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.Collect(type, results, firstOnly) && firstOnly)
                {
                    return;
                }
            }
        }
    }
}
