// Stand-in for UltimateJson's JsonObject (a Unity JSON asset, not available here): hands on to Newtonsoft.Json.
// Every instance field is written and read, public or private, inherited ones too, and no property;
// a field marked [fastJSON.JsonAlias("x")] is named x both ways.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UltimateJson
{
    public static class JsonObject
    {
        private static JsonSerializerSettings Settings(bool addAssemblyTypes) => new JsonSerializerSettings
        {
            ContractResolver = FieldResolver.Instance,
            TypeNameHandling = addAssemblyTypes ? TypeNameHandling.Auto : TypeNameHandling.None
        };

        public static string Serialise(object obj, bool addAssemblyTypes = false)
        {
            return JsonConvert.SerializeObject(obj, Settings(addAssemblyTypes));
        }

        public static T Deserialise<T>(string json, bool addAssemblyTypes = false)
        {
            return JsonConvert.DeserializeObject<T>(json, Settings(addAssemblyTypes));
        }

        private class FieldResolver : DefaultContractResolver
        {
            public static readonly FieldResolver Instance = new FieldResolver();

            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                var members = new List<MemberInfo>();
                for (var type = objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                         BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.Name.StartsWith("<") && !field.IsNotSerialized) members.Add(field);
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                var alias = member.GetCustomAttribute<fastJSON.JsonAliasAttribute>();
                if (alias != null) property.PropertyName = alias.AliasName;
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }
}
