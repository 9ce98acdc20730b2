using UnityEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using LitJson;

/// <summary>
/// Null-safe delegate calls, JSON persistence in PlayerPrefs, enum descriptions and hierarchy helpers.
/// </summary>
public static class ExtensionMethods
{
	public static void SafeInvoke(this Action action)
	{
		if (action != null)
			action();
	}

	public static void SafeInvoke<T>(this Action<T> action, T arg)
	{
		if (action != null)
			action(arg);
	}

	public static void SafeInvoke<T1, T2>(this Action<T1, T2> action, T1 arg1, T2 arg2)
	{
		if (action != null)
			action(arg1, arg2);
	}

	/// <summary>
	/// Stores the object as JSON under the key; LoadData reads it back.
	/// </summary>
	public static void SaveData<T>(this T data, string key)
	{
		PlayerPrefs.SetString(key, JsonMapper.ToJson(data));
		PlayerPrefs.Save();
	}

	public static T LoadData<T>(string key)
	{
		return JsonMapper.ToObject<T>(PlayerPrefs.GetString(key, string.Empty));
	}

	/// <summary>
	/// The member's [Description] text, or its name when it has none.
	/// </summary>
	public static string GetDescription(this Enum value)
	{
		FieldInfo field = value.GetType().GetField(value.ToString());
		DescriptionAttribute attribute = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
		return attribute == null ? value.ToString() : attribute.Description;
	}

	public static void DestroyChildren(this GameObject go)
	{
		foreach (GameObject child in go.GetAllChildren())
			UnityEngine.Object.Destroy(child);
	}

	/// <summary>
	/// The descendants with the given names, in the order of names; null when one is missing.
	/// </summary>
	public static List<GameObject> FindGameObjectsInChildren(this GameObject root, string[] names)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (string name in names)
		{
			GameObject match = FindInChildren(root.transform, name);
			if (match == null)
				return null;
			found.Add(match);
		}
		return found;
	}

	private static GameObject FindInChildren(Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				return child.gameObject;
			GameObject match = FindInChildren(child, name);
			if (match != null)
				return match;
		}
		return null;
	}

	public static IEnumerable<GameObject> GetAllChildren(this GameObject go)
	{
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in go.transform)
			children.Add(child.gameObject);
		return children;
	}

	/// <summary>
	/// percent per cent of the value.
	/// </summary>
	public static float Fraction(this float value, float percent)
	{
		return value * percent / 100f;
	}
}
