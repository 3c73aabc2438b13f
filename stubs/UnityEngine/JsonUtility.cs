// Stand-in for Unity's JsonUtility (engine): Unity's field rules (public or [SerializeField] fields of serializable types, no properties, no dictionaries) applied through Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings
		{
			ContractResolver = new UnityFieldResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			NullValueHandling = NullValueHandling.Include,
			FloatFormatHandling = FloatFormatHandling.DefaultValue,
		};

		public static string ToJson(object obj) => ToJson(obj, false);

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return string.Empty;
			return JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_settings);
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			// A top-level JSON array or bare value is read here as well; Unity's FromJson throws
			// an ArgumentException unless the JSON is an object.
			return JsonConvert.DeserializeObject(json, type, s_settings);
		}

		public static void FromJsonOverwrite(string json, object objectToOverwrite)
		{
			if (string.IsNullOrEmpty(json) || objectToOverwrite == null) return;
			JsonConvert.PopulateObject(json, objectToOverwrite, s_settings);
		}

		sealed class UnityFieldResolver : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				var props = new List<JsonProperty>();
				var seen = new HashSet<string>();
				var chain = new List<Type>();
				for (var k = type; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component)
					&& k != typeof(Behaviour) && k != typeof(MonoBehaviour) && k != typeof(ValueType); k = k.BaseType)
					chain.Insert(0, k);
				foreach (var k in chain)
				{
					bool standIn = Cloner.IsStandIn(k);
					foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsNotSerialized || f.Name.StartsWith("<", StringComparison.Ordinal) && !standIn) continue;
						if (!standIn && !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
						if (typeof(Object).IsAssignableFrom(f.FieldType) || !Cloner.IsSerializableType(f.FieldType)) continue;
						if (!seen.Add(f.Name)) continue;
						var p = base.CreateProperty(f, memberSerialization);
						p.PropertyName = f.Name;
						p.Readable = p.Writable = true;
						p.Ignored = false;
						p.ValueProvider = new NonNullValueProvider(f);
						props.Add(p);
					}
				}
				return props;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				// as Unity, a class without a parameterless constructor is made without running one
				if (!objectType.IsValueType && objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				{
					c.DefaultCreator = () => Cloner.NewInstance(objectType);
					c.DefaultCreatorNonPublic = false;
				}
				if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
				{
					c.OnSerializingCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
					c.OnDeserializedCallbacks.Add((o, ctx) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
				}
				return c;
			}

			protected override JsonContract CreateContract(Type objectType)
			{
				// a [Serializable] class that is also a collection (e.g. a dictionary kept in lists) is written by its fields
				if (objectType.IsSerializable && !objectType.IsArray && !objectType.IsPrimitive && objectType != typeof(string)
					&& (objectType.Namespace == null || !objectType.Namespace.StartsWith("System", StringComparison.Ordinal))
					&& typeof(IEnumerable).IsAssignableFrom(objectType))
					return CreateObjectContract(objectType);
				return base.CreateContract(objectType);
			}
		}

		/// <summary>Writes what Unity writes for nulls: "" for strings, [] for lists and arrays, a default object for serializable classes.</summary>
		sealed class NonNullValueProvider : IValueProvider
		{
			readonly FieldInfo m_field;
			public NonNullValueProvider(FieldInfo f) { m_field = f; }

			public void SetValue(object target, object value) => m_field.SetValue(target, value);

			public object GetValue(object target)
			{
				var v = m_field.GetValue(target);
				if (v != null) return v;
				var t = m_field.FieldType;
				if (t == typeof(string)) return string.Empty;
				if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
				return null;
			}
		}
	}
}
