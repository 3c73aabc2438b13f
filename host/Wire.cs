// What Unity's scene and prefab files hold, set in code: serialized fields (private ones too) and child objects.
using System;
using System.Reflection;
using UnityEngine;

public static class Wire
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

	/// <summary>Sets a field (or a property with a setter) by name, looking through the base types.</summary>
	public static void Set(object target, string field, object value)
	{
		for (var t = target.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(field, Any);
			if (f != null) { f.SetValue(target, Fit(value, f.FieldType)); return; }
			var p = t.GetProperty(field, Any);
			if (p != null && p.GetSetMethod(true) != null) { p.SetValue(target, Fit(value, p.PropertyType)); return; }
		}
		throw new MissingFieldException(target.GetType().Name, field);
	}

	static object Fit(object value, Type type) =>
		value == null || type.IsInstanceOfType(value) || !(value is IConvertible) ? value : Convert.ChangeType(value, type);

	/// <summary>A new child object holding T; it gets a RectTransform under a RectTransform or for a UI graphic.</summary>
	public static T Add<T>(GameObject parent, string name) where T : Component
	{
		bool rect = parent.transform is RectTransform || typeof(UnityEngine.UI.Graphic).IsAssignableFrom(typeof(T));
		var go = rect ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}
}
