// Stand-in for the game engine: Instantiate's copy of a game object (children, components, serialized field values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> fieldsByType = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (!original)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject scriptable)
                {
                    EngineLoop.ScriptableCreated(scriptable);
                }
                return copy;
            }
            EngineLoop.BeginDefer();
            try
            {
                List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
                GameObject clone = CloneHierarchy(source, map, pairs);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Component, Component> pair in pairs)
                {
                    CopyFields(pair.Key, pair.Value, map, 0);
                }
                Transform t = clone.transform;
                if (position.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation.Value;
                }
                else if (parent == null || worldSpace)
                {
                    t.SetParent(parent, false);
                    t.position = source.transform.position;
                    t.rotation = source.transform.rotation;
                }
                else
                {
                    t.SetParent(parent, false);
                }
                return (Object)map[original];
            }
            finally
            {
                EngineLoop.EndDefer();
            }
        }

        private static GameObject CloneHierarchy(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, source.transform.GetType());
            map[source] = clone;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.transform.CopyLocalsFrom(source.transform);
            map[source.transform] = clone.transform;
            pairs.Add(new KeyValuePair<Component, Component>(source.transform, clone.transform));
            foreach (Component component in source.components)
            {
                if (component is Transform || component.isDestroyed)
                {
                    continue;
                }
                Component copy = clone.AddComponent(component.GetType());
                if (component is Behaviour behaviour)
                {
                    ((Behaviour)copy).enabled = behaviour.enabled;
                }
                map[component] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(component, copy));
            }
            foreach (Transform child in source.transform.children)
            {
                CloneHierarchy(child.gameObject, map, pairs).transform.SetParent(clone.transform, false);
            }
            clone.SetActive(source.activeSelf);
            return clone;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            (source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo field in SerializedFields(source.GetType()))
            {
                if (TryCopy(field.GetValue(source), map, depth, out object value))
                {
                    field.SetValue(target, value);
                }
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        /// <summary>
        /// The copy that serialization would give: engine objects inside the copied hierarchy map to their copies,
        /// others (assets) are shared; lists, dictionaries and serializable classes are copied in depth.
        /// False when the value is of a kind that is not serialized (the copy keeps its own).
        /// </summary>
        private static bool TryCopy(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            // A null string, or a null list, array or serializable class, is copied as null in
            // this stub; Unity's serializer turns a null string into an empty one and gives such a
            // field a new empty instance.
            if (value == null || value is string || value is Delegate)
            {
                return !(value is Delegate);
            }
            Type type = value.GetType();
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out object mapped) ? mapped : obj;
                return true;
            }
            if (value is Events.UnityEventBase unityEvent)
            {
                copy = unityEvent.CopyWith(call => Listener(call, map));
                return true;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                return true;
            }
            if (type.IsValueType && type.Assembly == typeof(Object).Assembly)
            {
                // A value holding engine objects (a selectable's navigation) names their copies.
                if (Array.Exists(SerializedFields(type), field => typeof(Object).IsAssignableFrom(field.FieldType)))
                {
                    CopyFields(value, value, map, depth + 1);
                }
                return true;
            }
            if (depth >= MaxDepth)
            {
                return false;
            }
            if (map.TryGetValue(value, out object done))
            {
                copy = done;
                return true;
            }
            if (value is Array array)
            {
                Array newArray = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = newArray;
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopy(array.GetValue(i), map, depth + 1, out object element))
                    {
                        newArray.SetValue(element, i);
                    }
                }
                copy = newArray;
                return true;
            }
            // Unity does not serialize dictionaries, so its Instantiate leaves the copy's
            // dictionary as the copy's own initializer made it; this stub copies the entries.
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || value is IDictionary))
            {
                object collection = Activator.CreateInstance(type);
                map[value] = collection;
                if (value is IDictionary dictionary)
                {
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        TryCopy(entry.Key, map, depth + 1, out object key);
                        TryCopy(entry.Value, map, depth + 1, out object item);
                        ((IDictionary)collection)[key] = item;
                    }
                }
                else
                {
                    foreach (object entry in (IList)value)
                    {
                        TryCopy(entry, map, depth + 1, out object item);
                        ((IList)collection).Add(item);
                    }
                }
                copy = collection;
                return true;
            }
            if (!IsSerializableClass(type) || type.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            // The copy takes the value's runtime type in this stub; Unity, outside
            // [SerializeReference], serializes a field by its declared type, so a subclass
            // instance comes back as the declared class.
            copy = type.IsValueType ? value : RuntimeHelpers.GetUninitializedObject(type);
            if (!type.IsValueType)
            {
                ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (constructor != null)
                {
                    copy = constructor.Invoke(null);
                }
                // Recording the copy in the map makes two fields that share one object also share
                // one copy; Unity, outside [SerializeReference], gives each field its own copy.
                map[value] = copy;
            }
            CopyFields(value, copy, map, depth + 1);
            return true;
        }

        /// <summary>
        /// The listener as the copy's event calls it: on the copy of its target when the target is in
        /// the copied hierarchy, or captured from it (a lambda's captured objects are mapped too).
        /// </summary>
        private static Delegate Listener(Delegate call, Dictionary<object, object> map)
        {
            // Unity's Instantiate copies only the persistent listeners of an event; in this stub a
            // delegate listener, a lambda's included, is carried to the copy and rebound to the
            // copied target.
            object target = Target(call.Target, map, 0);
            return ReferenceEquals(target, call.Target) ? call : Delegate.CreateDelegate(call.GetType(), target, call.Method);
        }

        private static object Target(object target, Dictionary<object, object> map, int depth)
        {
            if (target is Object obj)
            {
                return map.TryGetValue(obj, out object mapped) ? mapped : obj;
            }
            if (target == null || depth > 3 || !target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false))
            {
                return target;
            }
            if (map.TryGetValue(target, out object done))
            {
                return done;
            }
            object copy = RuntimeHelpers.GetUninitializedObject(target.GetType());
            bool changed = false;
            foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                object value = field.GetValue(target);
                object mapped = Target(value, map, depth + 1);
                changed |= !ReferenceEquals(value, mapped);
                field.SetValue(copy, mapped);
            }
            if (!changed)
            {
                return target;
            }
            map[target] = copy;
            return copy;
        }

        /// <summary>
        /// [Serializable], or a subclass of a [Serializable] class: the subclasses of a class held by
        /// [SerializeReference] (a state machine's states) are copied with each instance too.
        /// </summary>
        private static bool IsSerializableClass(Type type)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.IsSerializable)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Public or [SerializeField]/[SerializeReference]/Odin-serialized fields of the game's types; every field of
        /// the engine stand-in's own types below the core classes.
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldsByType.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly || field.IsNotSerialized)
                    {
                        continue;
                    }
                    if (engineType || field.IsPublic || HasSerializeAttribute(field))
                    {
                        fields.Add(field);
                    }
                }
            }
            FieldInfo[] result = fields.ToArray();
            fieldsByType[type] = result;
            return result;
        }

        private static bool HasSerializeAttribute(FieldInfo field)
        {
            foreach (CustomAttributeData attribute in field.CustomAttributes)
            {
                string attributeName = attribute.AttributeType.Name;
                if (attributeName == nameof(SerializeField) || attributeName == nameof(SerializeReference) || attributeName == "OdinSerializeAttribute")
                {
                    return true;
                }
            }
            return false;
        }
    }
}
