// Stand-in for UnityEngine.JsonUtility, written through Newtonsoft.Json: not Unity. Like Unity it
// writes public and [SerializeField] fields, skips multi-dimensional arrays and dictionaries, writes
// enums as numbers and calls ISerializationCallbackReceiver around reading and writing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj, Settings);
        }

        public static T FromJson<T>(string json)
        {
            // Any type is accepted here, including a top-level array or primitive, which Unity's
            // JsonUtility does not read; Unity needs a plain class or struct.
            return JsonConvert.DeserializeObject<T>(json, Settings);
        }

        private class UnityContractResolver : DefaultContractResolver
        {
            protected override JsonContract CreateContract(Type objectType)
            {
                JsonContract contract = typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType)
                    ? CreateObjectContract(objectType)
                    : base.CreateContract(objectType);
                if (contract is JsonObjectContract && typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                // Field types are not checked for [Serializable], so nested classes without it are
                // written, where Unity skips them.
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(Object.IsSerialized)
                    .Where(f => !(f.FieldType.IsArray && f.FieldType.GetArrayRank() > 1))
                    .Where(f => !typeof(IDictionary).IsAssignableFrom(f.FieldType) || typeof(ISerializationCallbackReceiver).IsAssignableFrom(f.FieldType))
                    .Cast<MemberInfo>()
                    .ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
