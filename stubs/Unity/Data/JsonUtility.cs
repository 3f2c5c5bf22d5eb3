// Stand-in for UnityEngine.JsonUtility (Unity engine), written for this project's callers: JSON
// through Newtonsoft with the engine's serialization rules, applied by a contract resolver.
// Rules: public fields and [SerializeField] non-public fields (base class first), no properties,
// no static/readonly/[NonSerialized] fields; field types: primitives, enums (as numbers), strings,
// [Serializable] classes and structs, engine structs (Vector3, Color, ...), UnityEngine.Object
// references (as {"instanceID": n}), and one-dimensional arrays / List<T> of those. Newtonsoft
// attributes on the program's types are ignored, as the engine ignores them. When writing, a null
// string is written "", a null array or list [], and a null nested serializable object as an
// object of default values (except for a type that contains itself, written null). When reading,
// missing fields and JSON nulls leave the defaults, and lists are replaced, not appended to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = EngineContractResolver.Instance,
            NullValueHandling = NullValueHandling.Ignore,
            MissingMemberHandling = MissingMemberHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            TypeNameHandling = TypeNameHandling.None,
            DateParseHandling = DateParseHandling.None,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object && !(obj is MonoBehaviour) && !(obj is ScriptableObject))
            {
                throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            }
            var serializer = JsonSerializer.Create(settings);
            serializer.NullValueHandling = NullValueHandling.Include;
            using (var text = new StringWriter())
            using (var writer = new JsonTextWriter(text))
            {
                writer.Formatting = prettyPrint ? Formatting.Indented : Formatting.None;
                writer.Indentation = 4;
                // An array or List<T> passed here is written as a JSON array in this stub, unlike
                // Unity, where JsonUtility.ToJson of an array or list gives "{}" and a top-level
                // collection has to be wrapped in a [Serializable] class.
                serializer.Serialize(writer, obj);
                writer.Flush();
                return text.ToString();
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || type.IsSubclassOf(typeof(Object)))
            {
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            }
            try
            {
                // A top-level array or List<T> type is read here, because CreateContract gives
                // collections an ordinary array contract; Unity's JsonUtility does not support
                // top-level arrays in FromJson, so code that works with this stub can fail in the
                // engine.
                return JsonConvert.DeserializeObject(json, type, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }
    }

    /// <summary>Makes Newtonsoft follow the engine's serialization rules (see the top of the file).</summary>
    internal sealed class EngineContractResolver : DefaultContractResolver
    {
        public static readonly EngineContractResolver Instance = new EngineContractResolver();

        private static readonly object NullReference = new object();

        protected override JsonContract CreateContract(Type objectType)
        {
            if (IsLeaf(objectType) || ElementType(objectType) != null)
            {
                var contract = base.CreateContract(objectType);
                contract.Converter = null;
                return contract;
            }
            return CreateObjectContract(objectType);
        }

        protected override JsonObjectContract CreateObjectContract(Type objectType)
        {
            var contract = base.CreateObjectContract(objectType);
            contract.Converter = null;
            contract.OverrideCreator = null;
            contract.CreatorParameters.Clear();
            contract.DefaultCreator = () => NewInstance(objectType);
            contract.DefaultCreatorNonPublic = false;
            contract.ExtensionDataGetter = null;
            contract.ExtensionDataSetter = null;
            contract.IsReference = null;
            contract.ItemRequired = null;
            contract.ItemNullValueHandling = null;
            contract.MissingMemberHandling = null;
            contract.OnSerializingCallbacks.Clear();
            contract.OnSerializedCallbacks.Clear();
            contract.OnDeserializingCallbacks.Clear();
            contract.OnDeserializedCallbacks.Clear();
            contract.OnErrorCallbacks.Clear();
            return contract;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            var properties = new List<JsonProperty>();
            foreach (var field in SerializedFields(type))
            {
                var property = new JsonProperty
                {
                    PropertyName = field.Name,
                    UnderlyingName = field.Name,
                    DeclaringType = field.DeclaringType,
                    PropertyType = field.FieldType,
                    ValueProvider = new FieldProvider(field, Fallback(field.FieldType)),
                    Readable = true,
                    Writable = true,
                };
                var element = ElementType(field.FieldType);
                if (IsEngineObject(field.FieldType)) property.Converter = ObjectReferenceConverter.Instance;
                else if (element != null && IsEngineObject(element)) property.ItemConverter = ObjectReferenceConverter.Instance;
                properties.Add(property);
            }
            return properties;
        }

        /// <summary>The fields the engine serializes, base class first; a field hiding a base field of the same name wins.</summary>
        private static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (typeof(Object).IsAssignableFrom(type) && t.Assembly == typeof(Object).Assembly) break;
                chain.Insert(0, t);
            }
            var byName = new Dictionary<string, FieldInfo>();
            var order = new List<string>();
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!IsSerializableType(f.FieldType)) continue;
                    if (!byName.ContainsKey(f.Name)) order.Add(f.Name);
                    byName[f.Name] = f;
                }
            }
            return order.Select(n => byName[n]).ToList();
        }

        private static bool IsLeaf(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        private static bool IsEngineObject(Type t) => typeof(Object).IsAssignableFrom(t);

        /// <summary>The element type of a one-dimensional array or List&lt;T&gt;, else null.</summary>
        private static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        private static bool IsSerializableType(Type t)
        {
            if (t.IsPointer || t == typeof(IntPtr) || t == typeof(UIntPtr)) return false;
            if (IsLeaf(t) || IsEngineObject(t)) return true;
            var element = ElementType(t);
            if (element != null) return ElementType(element) == null && !element.IsArray && IsSerializableType(element);
            if (t.IsArray) return false;
            return IsSerializableObject(t);
        }

        /// <summary>A [Serializable] class or struct of the program, or an engine struct (Vector3, Color, ...).</summary>
        private static bool IsSerializableObject(Type t)
        {
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && t.Namespace.StartsWith("System", StringComparison.Ordinal)) return false;
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>What a null field is written as.</summary>
        private static Func<object> Fallback(Type t)
        {
            if (t == typeof(string)) return () => "";
            if (IsEngineObject(t)) return () => NullReference;
            var element = ElementType(t);
            if (t.IsArray) return () => Array.CreateInstance(element, 0);
            if (element != null) return () => Activator.CreateInstance(t);
            if (!t.IsValueType && !ContainsItself(t, t, new HashSet<Type>())) return () => NewInstance(t);
            return null;
        }

        /// <summary>Whether a class reaches the given type through its nested object fields (it would nest forever).</summary>
        private static bool ContainsItself(Type type, Type target, HashSet<Type> seen)
        {
            if (!seen.Add(type)) return false;
            foreach (var f in SerializedFields(type))
            {
                var ft = f.FieldType;
                if (ft.IsValueType || IsLeaf(ft) || IsEngineObject(ft) || ElementType(ft) != null) continue;
                if (ft == target || ContainsItself(ft, target, seen)) return true;
            }
            return false;
        }

        internal static object NewInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            var ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }

        private sealed class FieldProvider : IValueProvider
        {
            private readonly FieldInfo field;
            private readonly Func<object> fallback;

            public FieldProvider(FieldInfo field, Func<object> fallback)
            {
                this.field = field;
                this.fallback = fallback;
            }

            public object GetValue(object target)
            {
                var value = field.GetValue(target);
                if (value is Object o && !o) value = null;
                return value ?? fallback?.Invoke();
            }

            public void SetValue(object target, object value) => field.SetValue(target, value);
        }

        /// <summary>Writes an engine object reference as {"instanceID": n} and finds the live object again when reading.</summary>
        private sealed class ObjectReferenceConverter : JsonConverter
        {
            public static readonly ObjectReferenceConverter Instance = new ObjectReferenceConverter();

            public override bool CanConvert(Type objectType) => IsEngineObject(objectType);

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                writer.WriteStartObject();
                writer.WritePropertyName("instanceID");
                writer.WriteValue(value is Object o && o ? o.GetInstanceID() : 0);
                writer.WriteEndObject();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var token = JToken.Load(reader);
                if (!(token is JObject obj) || obj["instanceID"] == null || obj["instanceID"].Type != JTokenType.Integer) return null;
                int id = (int)obj["instanceID"];
                if (id == 0) return null;
                return Object.AllObjects().FirstOrDefault(o => o.GetInstanceID() == id && objectType.IsInstanceOfType(o));
            }
        }
    }
}
