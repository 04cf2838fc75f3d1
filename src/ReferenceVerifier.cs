using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Logs an error for each unassigned reference field of an object, naming its owner, so that a
/// missing inspector link shows up early. It is a developer check, so it runs in development
/// builds only. Fields marked [DoNotVerify] are skipped.
/// </summary>
public static class ReferenceVerifier
{
	public enum VariableMode
	{
		/// <summary>
		/// Public fields and [SerializeField] fields, as the inspector shows them.
		/// </summary>
		ShownInInspector,
		/// <summary>
		/// Every instance field.
		/// </summary>
		All,
	}

	public static void VerifyAllReferences<T>(this T obj, VariableMode mode = VariableMode.ShownInInspector)
	{
		Component component = obj as Component;
		string ownerName = component != null ? component.gameObject.name + "." + obj.GetType().Name : typeof(T).Name;
		Verify(obj, ownerName, component != null ? component.gameObject : null, mode);
	}

	/// <summary>
	/// For objects that are not components: ownerName and owner say whose object it is.
	/// </summary>
	public static void VerifyAllReferences<T>(T obj, string ownerName, GameObject owner, VariableMode mode = VariableMode.ShownInInspector)
	{
		Verify(obj, ownerName, owner, mode);
	}

	private static void Verify(object obj, string ownerName, GameObject owner, VariableMode mode)
	{
		if (!Debug.isDebugBuild)
		{
			return;
		}

		if (obj == null)
		{
			Debug.LogError(ownerName + ": the object to verify is null", owner);
			return;
		}

		foreach (FieldInfo field in GetFields(obj.GetType()))
		{
			if (!IsChecked(field, mode))
			{
				continue;
			}

			object value = field.GetValue(obj);
			// Unity's == is also true for destroyed and missing objects.
			bool missing = value is Object ? (Object)value == null : value == null;
			if (missing)
			{
				Debug.LogError(ownerName + ": reference '" + field.Name + "' is not assigned", owner);
			}
		}
	}

	/// <summary>
	/// The instance fields of the type and of its bases declared outside the engine.
	/// </summary>
	private static IEnumerable<FieldInfo> GetFields(Type type)
	{
		Assembly engine = typeof(Object).Assembly;
		for (Type t = type; t != null && t != typeof(object) && t.Assembly != engine; t = t.BaseType)
		{
			foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				yield return field;
			}
		}
	}

	private static bool IsChecked(FieldInfo field, VariableMode mode)
	{
		Type type = field.FieldType;
		// Only references can be unassigned; strings, delegates (events) and compiler-made fields
		// are not links.
		if (type.IsValueType || type == typeof(string) || typeof(Delegate).IsAssignableFrom(type) || field.Name.StartsWith("<"))
		{
			return false;
		}

		if (field.IsDefined(typeof(DoNotVerifyAttribute), true))
		{
			return false;
		}

		if (mode == VariableMode.All)
		{
			return true;
		}

		if (field.IsDefined(typeof(HideInInspector), true) || field.IsDefined(typeof(NonSerializedAttribute), false))
		{
			return false;
		}

		return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
	}
}
