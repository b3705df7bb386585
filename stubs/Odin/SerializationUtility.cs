// Stand-in for Odin Inspector and Serializer: serializes object graphs (polymorphic, shared references, engine-object references by index) by handing them to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Sirenix.Serialization
{
    /// <summary>
    /// Every format is written as UTF-8 JSON text; the members stored are those Odin stores
    /// (public fields, [SerializeField] and [OdinSerialize] members, not [NonSerialized] ones).
    /// </summary>
    public static class SerializationUtility
    {
        private static readonly OdinContractResolver Resolver = new OdinContractResolver();

        public static byte[] SerializeValue<T>(T value, DataFormat format)
        {
            return Write(value, null);
        }

        public static byte[] SerializeValue<T>(T value, DataFormat format, out List<UnityEngine.Object> unityObjects)
        {
            unityObjects = new List<UnityEngine.Object>();
            return Write(value, unityObjects);
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format)
        {
            return Read<T>(bytes, null);
        }

        public static T DeserializeValue<T>(byte[] bytes, DataFormat format, List<UnityEngine.Object> referencedUnityObjects)
        {
            return Read<T>(bytes, referencedUnityObjects);
        }

        private static byte[] Write<T>(T value, List<UnityEngine.Object> unityObjects)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), Settings(unityObjects)));
        }

        private static T Read<T>(byte[] bytes, List<UnityEngine.Object> unityObjects)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes), Settings(unityObjects));
        }

        private static JsonSerializerSettings Settings(List<UnityEngine.Object> unityObjects)
        {
            return new JsonSerializerSettings
            {
                ContractResolver = Resolver,
                TypeNameHandling = TypeNameHandling.Auto,
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                ObjectCreationHandling = ObjectCreationHandling.Replace,
                ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                Converters = { new UnityObjectConverter(unityObjects) }
            };
        }

        private class OdinContractResolver : DefaultContractResolver
        {
            public OdinContractResolver()
            {
                IgnoreSerializableInterface = true;
            }

            protected override JsonContract CreateContract(Type objectType)
            {
                // A dictionary whose keys are not plain values is stored as a list of key/value pairs.
                Type dictionary = FindDictionary(objectType);
                if (dictionary != null)
                {
                    Type key = dictionary.GetGenericArguments()[0];
                    if (!(key == typeof(string) || key.IsPrimitive || key.IsEnum || key == typeof(decimal) || key == typeof(Guid)))
                    {
                        return CreateArrayContract(objectType);
                    }
                }
                return base.CreateContract(objectType);
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface)
                {
                    contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
                    contract.DefaultCreatorNonPublic = false;
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                List<MemberInfo> members = new List<MemberInfo>();
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (Type t = objectType; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo field in t.GetFields(flags))
                    {
                        if (IsStored(field) && !field.IsInitOnly && !field.Name.Contains('<'))
                        {
                            members.Add(field);
                        }
                    }
                    foreach (PropertyInfo property in t.GetProperties(flags))
                    {
                        if (property.IsDefined(typeof(OdinSerializeAttribute)) && property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0)
                        {
                            members.Add(property);
                        }
                    }
                }
                return members;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                List<JsonProperty> properties = new List<JsonProperty>();
                HashSet<string> names = new HashSet<string>();
                foreach (MemberInfo member in GetSerializableMembers(type))
                {
                    JsonProperty property = CreateProperty(member, memberSerialization);
                    property.Readable = true;
                    property.Writable = true;
                    property.Ignored = false;
                    if (!names.Add(property.PropertyName))
                    {
                        // A base class's private field hidden by a field of the same name.
                        property.PropertyName = member.DeclaringType.Name + "." + member.Name;
                        names.Add(property.PropertyName);
                    }
                    properties.Add(property);
                }
                return properties;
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

            private static Type FindDictionary(Type type)
            {
                foreach (Type i in type.GetInterfaces())
                {
                    if (i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                    {
                        return i;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Engine objects are written as their index in the external list, or as null when the
        /// caller keeps no list, as Odin does.
        /// </summary>
        private class UnityObjectConverter : JsonConverter
        {
            private readonly List<UnityEngine.Object> objects;

            public UnityObjectConverter(List<UnityEngine.Object> objects)
            {
                this.objects = objects;
            }

            public override bool CanConvert(Type objectType)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                UnityEngine.Object obj = value as UnityEngine.Object;
                if (objects == null || obj == null)
                {
                    writer.WriteNull();
                    return;
                }
                int index = objects.IndexOf(obj);
                if (index < 0)
                {
                    index = objects.Count;
                    objects.Add(obj);
                }
                writer.WriteValue(index);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType != JsonToken.Integer || objects == null)
                {
                    return null;
                }
                int index = Convert.ToInt32(reader.Value);
                return index >= 0 && index < objects.Count && objectType.IsInstanceOfType(objects[index]) ? objects[index] : null;
            }
        }
    }
}
