using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Batches per-frame work: once per Update (or LateUpdate) each type's callback gets all
/// registered instances of that type at once. Registrations are keyed by the static type T, and a
/// new callback for a type replaces the old one. A hidden object drives the calls.
/// </summary>
public static class UpdateOptimizer
{
	private class Batch
	{
		public readonly List<MonoBehaviour> items = new List<MonoBehaviour>();
		public Action<IEnumerable<MonoBehaviour>> update;
		public Action<IEnumerable<MonoBehaviour>> lateUpdate;
	}

	private class Runner : MonoBehaviour
	{
		private void Update()
		{
			Run(false);
		}

		private void LateUpdate()
		{
			Run(true);
		}
	}

	private static readonly Dictionary<Type, Batch> batches = new Dictionary<Type, Batch>();
	private static readonly List<Batch> order = new List<Batch>();
	private static Runner runner;

	public static void Register<T>(T item) where T : MonoBehaviour
	{
		List<MonoBehaviour> items = GetBatch(typeof(T)).items;
		if (!items.Contains(item))
		{
			items.Add(item);
		}
	}

	public static void UnRegister<T>(T item) where T : MonoBehaviour
	{
		Batch batch;
		if (batches.TryGetValue(typeof(T), out batch))
		{
			batch.items.Remove(item);
		}
	}

	public static void SetUpdateCallback<T>(Action<IEnumerable<MonoBehaviour>> callback) where T : MonoBehaviour
	{
		GetBatch(typeof(T)).update = callback;
	}

	public static void SetLateUpdateCallback<T>(Action<IEnumerable<MonoBehaviour>> callback) where T : MonoBehaviour
	{
		GetBatch(typeof(T)).lateUpdate = callback;
	}

	private static Batch GetBatch(Type type)
	{
		EnsureRunner();
		Batch batch;
		if (!batches.TryGetValue(type, out batch))
		{
			batch = new Batch();
			batches.Add(type, batch);
			order.Add(batch);
		}
		return batch;
	}

	private static void EnsureRunner()
	{
		if (runner != null)
		{
			return;
		}

		GameObject go = new GameObject("UpdateOptimizer");
		go.hideFlags = HideFlags.HideInHierarchy;
		UnityEngine.Object.DontDestroyOnLoad(go);
		runner = go.AddComponent<Runner>();
	}

	private static void Run(bool late)
	{
		foreach (Batch batch in order.ToArray())
		{
			Action<IEnumerable<MonoBehaviour>> callback = late ? batch.lateUpdate : batch.update;
			// Instances destroyed without unregistering are dropped here.
			batch.items.RemoveAll(item => item == null);
			if (callback == null || batch.items.Count == 0)
			{
				continue;
			}

			// A copy, since instances unregister in OnDisable, which a callback may cause.
			callback(batch.items.ToArray());
		}
	}
}
