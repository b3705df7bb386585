// Stand-in for Odin Inspector and Serializer: serializes object graphs (polymorphic, shared references, engine-object references by index) as JSON through System.Text.Json.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine;

namespace Sirenix.Serialization
{
    /// <summary>
    /// Every format is written as UTF-8 JSON text; the members stored are those Odin stores
    /// (public fields, [SerializeField] and [OdinSerialize] members, not [NonSerialized] ones).
    /// A value whose type is not the declared one carries "$type"; each object carries "$id" and
    /// a second sight of it is written as "$ref"; a collection keeps its items under "$values".
    /// </summary>
    public static class SerializationUtility
    {
        private const int MaxDepth = 1024;
        private static readonly ConcurrentDictionary<Type, List<KeyValuePair<string, MemberInfo>>> MembersByType = new ConcurrentDictionary<Type, List<KeyValuePair<string, MemberInfo>>>();
        private static readonly ConcurrentDictionary<string, Type> TypesByName = new ConcurrentDictionary<string, Type>();

        public static byte[] SerializeValue<T>(T value, DataFormat format, out List<UnityEngine.Object> unityObjects)
        {
            unityObjects = new List<UnityEngine.Object>();
            return Write(value, typeof(T), unityObjects);
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format, List<UnityEngine.Object> referencedUnityObjects)
        {
            // The format is ignored here too, so bytes in Odin's Binary format fail to parse
            // (JsonDocument throws), unlike Odin, which reads the format it is given.
            return Read<T>(bytes, referencedUnityObjects);
        }

        private static byte[] Write(object value, Type declared, List<UnityEngine.Object> unityObjects)
        {
            MemoryStream stream = new MemoryStream();
            using (Utf8JsonWriter json = new Utf8JsonWriter(stream, new JsonWriterOptions { MaxDepth = MaxDepth }))
            {
                new Writer { json = json, unityObjects = unityObjects }.Write(value, declared);
            }
            return stream.ToArray();
        }

        private static T Read<T>(byte[] bytes, List<UnityEngine.Object> unityObjects)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            using JsonDocument document = JsonDocument.Parse(bytes, new JsonDocumentOptions { MaxDepth = MaxDepth });
            return (T)new Reader { unityObjects = unityObjects }.Read(document.RootElement, typeof(T));
        }

        private class Writer
        {
            public Utf8JsonWriter json;
            public List<UnityEngine.Object> unityObjects;
            private readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);

            public void Write(object value, Type declared)
            {
                // Delegates are written as null here, and IsStored never keeps delegate fields,
                // unlike Odin, which can serialize delegates.
                if (value == null || value is Delegate || (value is UnityEngine.Object asset && (unityObjects == null || asset == null)))
                {
                    json.WriteNullValue();
                    return;
                }
                Type type = value is Type ? typeof(Type) : value.GetType();
                bool typed = type != declared && type != Nullable.GetUnderlyingType(declared);
                if (value is UnityEngine.Object || IsLeaf(type))
                {
                    typed &= !(value is UnityEngine.Object && typeof(UnityEngine.Object).IsAssignableFrom(declared));
                    if (typed)
                    {
                        json.WriteStartObject();
                        json.WriteString("$type", TypeName(type));
                        json.WritePropertyName("$value");
                    }
                    WriteLeaf(value, type);
                    if (typed)
                    {
                        json.WriteEndObject();
                    }
                    return;
                }

                json.WriteStartObject();
                if (!type.IsValueType)
                {
                    if (ids.TryGetValue(value, out int id))
                    {
                        json.WriteNumber("$ref", id);
                        json.WriteEndObject();
                        return;
                    }
                    ids.Add(value, ids.Count);
                    json.WriteNumber("$id", ids.Count - 1);
                }
                if (typed)
                {
                    json.WriteString("$type", TypeName(type));
                }
                Type dictionary = FindGeneric(type, typeof(IDictionary<,>));
                Type enumerable = FindGeneric(type, typeof(IEnumerable<>));
                if (dictionary != null && value is IDictionary map)
                {
                    Type[] kv = dictionary.GetGenericArguments();
                    json.WritePropertyName("$values");
                    if (IsPlainKey(kv[0]))
                    {
                        json.WriteStartObject();
                        foreach (DictionaryEntry entry in map)
                        {
                            json.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                            Write(entry.Value, kv[1]);
                        }
                        json.WriteEndObject();
                    }
                    else
                    {
                        // A dictionary whose keys are not plain values is stored as a list of key/value pairs.
                        json.WriteStartArray();
                        foreach (DictionaryEntry entry in map)
                        {
                            json.WriteStartObject();
                            json.WritePropertyName("Key");
                            Write(entry.Key, kv[0]);
                            json.WritePropertyName("Value");
                            Write(entry.Value, kv[1]);
                            json.WriteEndObject();
                        }
                        json.WriteEndArray();
                    }
                }
                else if (enumerable != null)
                {
                    Type item = enumerable.GetGenericArguments()[0];
                    // Items sit under "$values" here, unlike Odin's own JSON format, which uses
                    // "$rlength" and "$rcontent", so collections written by Odin do not read back.
                    json.WriteStartArray("$values");
                    foreach (object element in (IEnumerable)value)
                    {
                        Write(element, item);
                    }
                    json.WriteEndArray();
                }
                else
                {
                    foreach (KeyValuePair<string, MemberInfo> member in Members(type))
                    {
                        json.WritePropertyName(member.Key);
                        if (member.Value is FieldInfo field)
                        {
                            Write(field.GetValue(value), field.FieldType);
                        }
                        else
                        {
                            PropertyInfo property = (PropertyInfo)member.Value;
                            Write(property.GetValue(value), property.PropertyType);
                        }
                    }
                }
                json.WriteEndObject();
            }

            private void WriteLeaf(object value, Type type)
            {
                if (value is UnityEngine.Object asset)
                {
                    // Engine objects are written as their index in the external list, as Odin does.
                    int index = unityObjects.IndexOf(asset);
                    if (index < 0)
                    {
                        index = unityObjects.Count;
                        unityObjects.Add(asset);
                    }
                    json.WriteNumberValue(index);
                    return;
                }
                switch (value)
                {
                    case bool b:
                        json.WriteBooleanValue(b);
                        return;
                    case float f when float.IsFinite(f):
                        json.WriteNumberValue(f);
                        return;
                    case double d when double.IsFinite(d):
                        json.WriteNumberValue(d);
                        return;
                    case decimal m:
                        json.WriteNumberValue(m);
                        return;
                    case ulong u:
                        json.WriteNumberValue(u);
                        return;
                    case DateTime t:
                        json.WriteStringValue(t.ToString("O", CultureInfo.InvariantCulture));
                        return;
                    case DateTimeOffset o:
                        json.WriteStringValue(o.ToString("O", CultureInfo.InvariantCulture));
                        return;
                    case TimeSpan s:
                        json.WriteStringValue(s.ToString("c", CultureInfo.InvariantCulture));
                        return;
                    case Type t:
                        json.WriteStringValue(TypeName(t));
                        return;
                }
                if (type.IsEnum && Enum.GetUnderlyingType(type) == typeof(ulong))
                {
                    json.WriteNumberValue(Convert.ToUInt64(value));
                }
                else if (type.IsEnum || type.IsPrimitive && !(value is char || value is float || value is double))
                {
                    json.WriteNumberValue(Convert.ToInt64(value));
                }
                else
                {
                    // Text, characters, Guids and the non-finite numbers JSON has no number for.
                    json.WriteStringValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                }
            }
        }

        private class Reader
        {
            public List<UnityEngine.Object> unityObjects;
            private readonly Dictionary<int, object> objects = new Dictionary<int, object>();

            public object Read(JsonElement e, Type declared)
            {
                Type type = declared;
                if (e.ValueKind == JsonValueKind.Object)
                {
                    if (e.TryGetProperty("$ref", out JsonElement reference))
                    {
                        return objects.TryGetValue(reference.GetInt32(), out object shared) ? shared : null;
                    }
                    if (e.TryGetProperty("$type", out JsonElement name))
                    {
                        type = FindType(name.GetString()) ?? declared;
                    }
                    if (e.TryGetProperty("$value", out JsonElement boxed))
                    {
                        return Read(boxed, type);
                    }
                }
                if (e.ValueKind == JsonValueKind.Null)
                {
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                }
                if (typeof(UnityEngine.Object).IsAssignableFrom(type))
                {
                    int index = e.ValueKind == JsonValueKind.Number ? e.GetInt32() : -1;
                    return unityObjects != null && index >= 0 && index < unityObjects.Count && type.IsInstanceOfType(unityObjects[index]) ? unityObjects[index] : null;
                }
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (e.ValueKind != JsonValueKind.Object)
                {
                    return ReadLeaf(e, type);
                }

                Type dictionary = FindGeneric(type, typeof(IDictionary<,>));
                Type enumerable = FindGeneric(type, typeof(IEnumerable<>));
                e.TryGetProperty("$values", out JsonElement values);
                object result;
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(type.GetElementType(), values.GetArrayLength());
                    Register(e, array);
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Read(values[i], type.GetElementType()), i);
                    }
                    return array;
                }
                if (dictionary != null)
                {
                    Type[] kv = dictionary.GetGenericArguments();
                    IDictionary map = (IDictionary)Create(type);
                    Register(e, map);
                    if (values.ValueKind == JsonValueKind.Object)
                    {
                        foreach (JsonProperty entry in values.EnumerateObject())
                        {
                            map[ParseKey(entry.Name, kv[0])] = Read(entry.Value, kv[1]);
                        }
                    }
                    else if (values.ValueKind == JsonValueKind.Array)
                    {
                        foreach (JsonElement entry in values.EnumerateArray())
                        {
                            map[Read(entry.GetProperty("Key"), kv[0])] = Read(entry.GetProperty("Value"), kv[1]);
                        }
                    }
                    return map;
                }
                if (enumerable != null)
                {
                    Type item = enumerable.GetGenericArguments()[0];
                    Type collection = typeof(ICollection<>).MakeGenericType(item);
                    IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                    bool direct = collection.IsAssignableFrom(type) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null;
                    result = direct ? Create(type) : null;
                    Register(e, result);
                    MethodInfo add = collection.GetMethod("Add");
                    foreach (JsonElement element in values.EnumerateArray())
                    {
                        object read = Read(element, item);
                        if (direct)
                        {
                            add.Invoke(result, new[] { read });
                        }
                        else
                        {
                            items.Add(read);
                        }
                    }
                    // A queue or stack is built from its items.
                    result ??= Activator.CreateInstance(type, items);
                    Register(e, result);
                    return result;
                }

                result = Create(type);
                Register(e, result);
                foreach (KeyValuePair<string, MemberInfo> member in Members(type))
                {
                    if (!e.TryGetProperty(member.Key, out JsonElement stored))
                    {
                        continue;
                    }
                    if (member.Value is FieldInfo field)
                    {
                        field.SetValue(result, Read(stored, field.FieldType));
                    }
                    else
                    {
                        PropertyInfo property = (PropertyInfo)member.Value;
                        property.SetValue(result, Read(stored, property.PropertyType));
                    }
                }
                return result;
            }

            private void Register(JsonElement e, object value)
            {
                if (value != null && e.TryGetProperty("$id", out JsonElement id))
                {
                    objects[id.GetInt32()] = value;
                }
            }

            private static object Create(Type type)
            {
                if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null)
                {
                    return Activator.CreateInstance(type, true);
                }
                return RuntimeHelpers.GetUninitializedObject(type);
            }

            private static object ReadLeaf(JsonElement e, Type type)
            {
                if (type == typeof(object))
                {
                    // A plain JSON value written without its type.
                    return e.ValueKind switch
                    {
                        JsonValueKind.String => e.GetString(),
                        JsonValueKind.True => true,
                        JsonValueKind.False => false,
                        _ => e.TryGetInt64(out long l) ? l : e.GetDouble()
                    };
                }
                if (e.ValueKind == JsonValueKind.String)
                {
                    string s = e.GetString();
                    if (type == typeof(string))
                    {
                        return s;
                    }
                    if (type == typeof(DateTime))
                    {
                        return DateTime.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    }
                    if (type == typeof(DateTimeOffset))
                    {
                        return DateTimeOffset.Parse(s, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    }
                    if (type == typeof(TimeSpan))
                    {
                        return TimeSpan.ParseExact(s, "c", CultureInfo.InvariantCulture);
                    }
                    if (type == typeof(Type))
                    {
                        return FindType(s);
                    }
                    return ParseKey(s, type);
                }
                if (e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False)
                {
                    return e.GetBoolean();
                }
                if (type.IsEnum)
                {
                    return e.TryGetInt64(out long l) ? Enum.ToObject(type, l) : Enum.ToObject(type, e.GetUInt64());
                }
                if (type == typeof(float))
                {
                    return e.GetSingle();
                }
                if (type == typeof(double))
                {
                    return e.GetDouble();
                }
                if (type == typeof(decimal))
                {
                    return e.GetDecimal();
                }
                return type == typeof(ulong) ? e.GetUInt64() : Convert.ChangeType(e.GetInt64(), type, CultureInfo.InvariantCulture);
            }

            private static object ParseKey(string s, Type type)
            {
                if (type.IsEnum)
                {
                    return Enum.Parse(type, s);
                }
                if (type == typeof(Guid))
                {
                    return Guid.Parse(s);
                }
                return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
            }
        }

        private static bool IsLeaf(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Guid) || type == typeof(Type);
        }

        private static bool IsPlainKey(Type key)
        {
            return key == typeof(string) || key.IsPrimitive || key.IsEnum || key == typeof(decimal) || key == typeof(Guid);
        }

        private static string TypeName(Type type)
        {
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        private static Type FindType(string name)
        {
            return TypesByName.GetOrAdd(name, n => Type.GetType(n));
        }

        private static Type FindGeneric(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            foreach (Type i in type.GetInterfaces())
            {
                if (i.IsGenericType && i.GetGenericTypeDefinition() == definition)
                {
                    return i;
                }
            }
            return null;
        }

        /// <summary>
        /// The stored members by the name they are stored under; a base class's private member hidden
        /// by one of the same name is stored as "Base.name".
        /// </summary>
        private static List<KeyValuePair<string, MemberInfo>> Members(Type type)
        {
            return MembersByType.GetOrAdd(type, objectType =>
            {
                List<KeyValuePair<string, MemberInfo>> members = new List<KeyValuePair<string, MemberInfo>>();
                HashSet<string> names = new HashSet<string>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    List<MemberInfo> declared = new List<MemberInfo>();
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        if (IsStored(field) && !field.IsInitOnly && !field.Name.Contains('<'))
                        {
                            declared.Add(field);
                        }
                    }
                    foreach (PropertyInfo property in t.GetProperties(flags))
                    {
                        if (property.IsDefined(typeof(OdinSerializeAttribute)) && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                        {
                            declared.Add(property);
                        }
                    }
                    foreach (MemberInfo member in declared)
                    {
                        string name = names.Add(member.Name) ? member.Name : member.DeclaringType.Name + "." + member.Name;
                        names.Add(name);
                        members.Add(new KeyValuePair<string, MemberInfo>(name, member));
                    }
                }
                return members;
            });
        }

        private static bool IsStored(FieldInfo field)
        {
            if (typeof(Delegate).IsAssignableFrom(field.FieldType))
            {
                return false;
            }
            if (field.IsDefined(typeof(OdinSerializeAttribute)))
            {
                return true;
            }
            if (field.IsDefined(typeof(NonSerializedAttribute)))
            {
                return false;
            }
            return field.IsPublic || field.IsDefined(typeof(SerializeField));
        }
    }
}
