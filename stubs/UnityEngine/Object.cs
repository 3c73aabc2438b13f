// Stand-in for Unity's Object (engine): identity, Unity's null after Destroy, deferred Destroy, Instantiate cloning a hierarchy with its components' fields, FindObjectsOfType.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	public class Object
	{
		static int s_nextId;
		internal readonly int m_id = Interlocked.Increment(ref s_nextId);
		internal bool m_destroyed;
		string m_name = string.Empty;

		/// <summary>
		/// The name can still be read and set here after Destroy has taken effect, while Unity
		/// throws a MissingReferenceException for a destroyed object.
		/// </summary>
		public virtual string name { get => m_name; set => m_name = value ?? string.Empty; }

		public int GetInstanceID() => m_id;

		/// <summary>Alive: a real reference that Destroy has not yet taken effect on.</summary>
		internal static bool Alive(Object o) => (object)o != null && !o.m_destroyed;

		public static implicit operator bool(Object exists) => Alive(exists);

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !Alive(x), yNull = !Alive(y);
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) => !(x == y);

		public override bool Equals(object other)
		{
			if (other == null) return !Alive(this);
			return other is Object o && this == o;
		}

		public override int GetHashCode() => m_id;

		public override string ToString() => Alive(this) ? name + " (" + GetType().FullName + ")" : "null";

		/// <summary>Takes effect at the end of the frame (or t seconds of game time later).</summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			if ((object)obj == null) return;
			EngineLoop.QueueDestroy(obj, t);
		}

		public static void DestroyImmediate(Object obj) => EngineLoop.DestroyNow(obj);
		/// <summary>
		/// allowDestroyingAssets is ignored here, so both overloads behave the same. Unity refuses
		/// to destroy an asset unless this flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) => EngineLoop.DestroyNow(obj);

		/// <summary>Keeps a root object (and its hierarchy) through SceneManager.LoadScene.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (!Alive(go)) return;
			if (go.m_transform.m_parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			EngineLoop.SetSceneFlags(go, go.m_isAsset, true);
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
		public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => EngineLoop.FindAll(typeof(T), includeInactive).Cast<T>().ToArray();
		public static Object FindObjectOfType(Type type) => EngineLoop.FindAll(type, false).FirstOrDefault();
		public static Object[] FindObjectsOfType(Type type) => EngineLoop.FindAll(type, false).ToArray();

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, null, false, null, null);
		public static Object Instantiate(Object original, Transform parent) => Cloner.Instantiate(original, parent, false, null, null);
		public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) => Cloner.Instantiate(original, parent, instantiateInWorldSpace, null, null);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Instantiate(original, null, true, position, rotation);
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) => Cloner.Instantiate(original, parent, true, position, rotation);
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null, false, null, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, false, null, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Cloner.Instantiate(original, parent, worldPositionStays, null, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)Cloner.Instantiate(original, null, true, position, rotation);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent, true, position, rotation);
	}

	/// <summary>
	/// Instantiate: copies a GameObject hierarchy. Fields are copied as Unity's serializer would:
	/// public and [SerializeField] fields of serializable types (nulls become "", empty lists/arrays or
	/// default objects); references to objects or components inside the copied hierarchy point at their
	/// copies, others stay. Stand-in engine types (namespaces UnityEngine*, TMPro) have all their fields
	/// copied, since in Unity their state is kept by the engine. Delegates are kept only when their target
	/// is inside the copy (then bound to the copy) or static.
	/// </summary>
	internal static class Cloner
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, System.Reflection.FieldInfo[]> s_fields = new Dictionary<Type, System.Reflection.FieldInfo[]>();

		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? position, Quaternion? rotation)
		{
			if ((object)original == null || original.m_destroyed)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcRoot == null)
			{
				var copy = (Object)NewInstance(original.GetType());
				CopyFields(original, copy, typeof(Object), map, 0);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var pairs = new List<KeyValuePair<Component, Component>>();
			var all = new List<GameObject>();
			var dstRoot = CloneTree(srcRoot, null, map, pairs, all);
			dstRoot.name = srcRoot.name + "(Clone)";
			foreach (var p in pairs) CopyComponent(p.Key, p.Value, map);

			var t = dstRoot.m_transform;
			var src = srcRoot.m_transform;
			bool ddol = parent != null && parent.gameObject.m_dontDestroy;
			bool asset = parent != null && parent.gameObject.m_isAsset; // building a prefab from prefabs
			foreach (var go in all) go.m_dontDestroy = ddol;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent == null || worldStays)
			{
				var wp = src.position; var wr = src.rotation; var ws = src.lossyScale;
				t.position = wp;
				t.rotation = wr;
				if (parent != null) t.m_localScale = Transform.Div(ws, parent.lossyScale);
			}
			if (!asset)
			{
				EngineLoop.AddToScene(all);
				EngineLoop.RefreshHierarchy(dstRoot);
			}
			return original is GameObject ? dstRoot : (Object)map[original];
		}

		static GameObject CloneTree(GameObject src, Transform dstParent, Dictionary<object, object> map,
			List<KeyValuePair<Component, Component>> pairs, List<GameObject> all)
		{
			var go = new GameObject(src.name, src.m_transform is RectTransform, false);
			all.Add(go);
			go.m_tag = src.m_tag;
			go.layer = src.layer;
			go.m_activeSelf = src.m_activeSelf;
			go.m_isAsset = true; // not in the scene until placed
			src.m_transform.CopyLocalTo(go.m_transform);
			map[src] = go;
			map[src.m_transform] = go.m_transform;
			if (dstParent != null)
			{
				go.m_transform.m_parent = dstParent;
				dstParent.m_children.Add(go.m_transform);
			}
			foreach (var c in src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				var copy = EngineLoop.CreateComponent(c.GetType(), go);
				if (c is Behaviour b) ((Behaviour)copy).m_enabled = b.m_enabled;
				go.m_components.Add(copy);
				map[c] = copy;
				pairs.Add(new KeyValuePair<Component, Component>(c, copy));
			}
			foreach (var child in src.m_transform.m_children.ToArray())
				CloneTree(child.gameObject, go.m_transform, map, pairs, all);
			return go;
		}

		static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			if (src is ISerializationCallbackReceiver before) Guard(before.OnBeforeSerialize);
			CopyFields(src, dst, typeof(Object), map, 0);
			if (dst is ISerializationCallbackReceiver after) Guard(after.OnAfterDeserialize);
		}

		static void Guard(Action a)
		{
			try { a(); } catch (Exception e) { Debug.LogException(e); }
		}

		internal static bool IsStandIn(Type t)
		{
			var ns = t.Namespace;
			return ns != null && (ns == "UnityEngine" || ns.StartsWith("UnityEngine.", StringComparison.Ordinal) || ns == "TMPro");
		}

		/// <summary>Instance fields declared below the engine's own base classes (Object, Component, Behaviour, MonoBehaviour).</summary>
		static System.Reflection.FieldInfo[] FieldsOf(Type type)
		{
			lock (s_fields)
			{
				if (s_fields.TryGetValue(type, out var f)) return f;
				var list = new List<System.Reflection.FieldInfo>();
				for (var k = type; k != null && k != typeof(object) && k != typeof(Object) && k != typeof(Component)
					&& k != typeof(Behaviour) && k != typeof(MonoBehaviour) && k != typeof(Transform) && k != typeof(ValueType); k = k.BaseType)
				{
					foreach (var fi in k.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
						| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
					{
						if (fi.IsInitOnly || fi.IsLiteral || fi.IsNotSerialized) continue;
						bool standIn = IsStandIn(k);
						if (!standIn)
						{
							bool serialized = fi.IsPublic || fi.IsDefined(typeof(SerializeField), true);
							if (!serialized || !IsSerializableType(fi.FieldType)) continue;
						}
						list.Add(fi);
					}
				}
				return s_fields[type] = list.ToArray();
			}
		}

		/// <summary>Unity's rule for what its serializer keeps.</summary>
		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			if (IsStandIn(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && IsElementSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElementSerializable(t.GetGenericArguments()[0]);
			if (t.IsAbstract || t.IsGenericTypeDefinition) return false;
			return t.IsSerializable && !typeof(System.Collections.IDictionary).IsAssignableFrom(t) && (t.Namespace == null || !t.Namespace.StartsWith("System", StringComparison.Ordinal));
		}

		static bool IsElementSerializable(Type e) =>
			!e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && IsSerializableType(e);

		internal static object NewInstance(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t); }
		}

		static void CopyFields(object src, object dst, Type stop, Dictionary<object, object> map, int depth)
		{
			foreach (var f in FieldsOf(src.GetType()))
			{
				bool strict = !IsStandIn(f.DeclaringType);
				var v = CopyValue(f.GetValue(src), f.FieldType, map, depth + 1, strict);
				if (v == Skip) continue;
				f.SetValue(dst, v);
			}
		}

		static readonly object Skip = new object();

		static object CopyValue(object v, Type declared, Dictionary<object, object> map, int depth, bool strict)
		{
			if (depth > MaxDepth) return Skip;
			if (v == null)
			{
				if (!strict) return null;
				if (declared == typeof(string)) return string.Empty;
				if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
				if (typeof(Object).IsAssignableFrom(declared) || declared.IsInterface || declared.IsAbstract) return null;
				if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)) return NewInstance(declared);
				if (depth >= MaxDepth - 1) return null;
				var fresh = NewInstance(declared);
				CopyFields(fresh, fresh, typeof(object), map, depth);
				return fresh;
			}
			var t = v.GetType();
			if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
			if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
			if (v is Delegate d) return RebindDelegate(d, map);
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Array arr)
			{
				var et = t.GetElementType();
				var copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++)
				{
					var e = CopyValue(arr.GetValue(i), et, map, depth + 1, strict);
					if (e != Skip) copy.SetValue(e, i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = t.GetGenericArguments()[0];
				var list = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (var item in (System.Collections.IList)v)
				{
					var e = CopyValue(item, et, map, depth + 1, strict);
					list.Add(e == Skip ? null : e);
				}
				return list;
			}
			if (t.IsValueType && (IsStandIn(t) || IsPlainStruct(t))) return v;
			if (strict && !IsSerializableType(t)) return Skip;
			if (v is System.Collections.IDictionary dict)
			{
				if (strict) return Skip;
				var nd = (System.Collections.IDictionary)NewInstance(t);
				foreach (System.Collections.DictionaryEntry e in dict)
					nd[CopyValue(e.Key, typeof(object), map, depth + 1, false)] = CopyValue(e.Value, typeof(object), map, depth + 1, false);
				return nd;
			}
			if (!strict && !IsStandIn(t) && !t.IsSerializable) return v; // foreign helper object held by a stand-in: shared
			var obj = NewInstance(t);
			if (!t.IsValueType) map[v] = obj;
			if (v is ISerializationCallbackReceiver before) Guard(before.OnBeforeSerialize);
			CopyFields(v, obj, typeof(object), map, depth);
			if (obj is ISerializationCallbackReceiver after) Guard(after.OnAfterDeserialize);
			return obj;
		}

		static bool IsPlainStruct(Type t)
		{
			foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
				if (!f.FieldType.IsPrimitive && !f.FieldType.IsEnum && !(f.FieldType.IsValueType && IsPlainStruct(f.FieldType))) return false;
			return true;
		}

		static object RebindDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (var part in d.GetInvocationList())
			{
				Delegate keep = null;
				if (part.Target == null) keep = part;
				else if (part.Target is Object o && map.TryGetValue(o, out var copy))
					keep = Delegate.CreateDelegate(part.GetType(), copy, part.Method, false);
				if (keep != null) result = Delegate.Combine(result, keep);
			}
			return result;
		}
	}
}
