using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Scene queries.
/// </summary>
public static class Find
{
	/// <summary>
	/// The first active object of type T in the loaded scene, or null when there is none.
	/// </summary>
	public static T FirstInScene<T>() where T : Object
	{
		return Object.FindObjectOfType(typeof(T)) as T;
	}

	/// <summary>
	/// Every object of type T in the scene, inactive ones included.
	/// </summary>
	public static T[] InScene<T>() where T : Object
	{
		return Resources.FindObjectsOfTypeAll<T>();
	}

	/// <summary>
	/// Every GameObject in the scene, inactive ones included.
	/// </summary>
	public static IEnumerable<GameObject> AllGameObjectsInScene()
	{
		return Resources.FindObjectsOfTypeAll<GameObject>();
	}

	/// <summary>
	/// The T on the first GameObject with exactly this name, active or not; null when there is none.
	/// </summary>
	public static T ByName<T>(string name) where T : Component
	{
		GameObject found = AllGameObjectsInScene().FirstOrDefault(go => go.name == name);
		return found != null ? found.GetComponent<T>() : null;
	}
}
