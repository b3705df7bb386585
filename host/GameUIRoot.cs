using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The root of the game's UI canvas prefab that the first scene's UIStarterBehaviour
    /// instantiates: the instance outlives the title scene, and what the first scene's managers and
    /// the host's room builders were given of the prefab (the report form, the insight pop-ups,
    /// the weapon screens) they find in the instance, as the game's own lookups of its UI would.
    /// </summary>
    public class GameUIRoot : MonoBehaviour
    {
        /// <summary>The prefab asset (static: a field would be copied as the instance itself).</summary>
        public static GameObject Prefab;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            if (Prefab == null || Prefab == gameObject)
            {
                return;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            Pair(Prefab, gameObject, map);
            HashSet<object> own = new HashSet<object>(map.Values, ReferenceEqualityComparer.Instance);
            foreach (Component component in FindObjectsOfType<Component>())
            {
                if (!own.Contains(component))
                {
                    for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                    {
                        Relink(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), component, map);
                    }
                }
            }
            foreach (Type type in typeof(GameUIRoot).Assembly.GetTypes())
            {
                if (!type.ContainsGenericParameters && type != typeof(GameUIRoot))
                {
                    Relink(type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic), null, map);
                }
            }
        }

        private static void Pair(GameObject prefab, GameObject instance, Dictionary<object, object> map)
        {
            map[prefab] = instance;
            Component[] prefabComponents = prefab.GetComponents<Component>();
            Component[] instanceComponents = instance.GetComponents<Component>();
            for (int i = 0; i < prefabComponents.Length && i < instanceComponents.Length; i++)
            {
                map[prefabComponents[i]] = instanceComponents[i];
            }
            for (int i = 0; i < prefab.transform.childCount && i < instance.transform.childCount; i++)
            {
                Pair(prefab.transform.GetChild(i).gameObject, instance.transform.GetChild(i).gameObject, map);
            }
        }

        private static void Relink(FieldInfo[] fields, object owner, Dictionary<object, object> map)
        {
            foreach (FieldInfo field in fields)
            {
                if (field.IsLiteral || !(typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType) || typeof(IList).IsAssignableFrom(field.FieldType)))
                {
                    continue;
                }
                object value = field.GetValue(owner);
                if (value != null && !field.IsInitOnly && map.TryGetValue(value, out object instance))
                {
                    field.SetValue(owner, instance);
                }
                else if (value is IList list && !list.IsReadOnly)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] == null || !map.TryGetValue(list[i], out object element))
                        {
                            continue;
                        }
                        // A list that the instance's objects joined as they woke keeps them once.
                        if (!list.IsFixedSize && list.Contains(element))
                        {
                            list.RemoveAt(i--);
                        }
                        else
                        {
                            list[i] = element;
                        }
                    }
                }
            }
        }
    }
}
