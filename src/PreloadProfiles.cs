/*
 * Keeps a persistent, string-keyed dictionary of GameStateSerializer objects.
 */
using System.Collections.Generic;

using UnityEngine;

public class PreloadProfiles : PersistentSingleton<PreloadProfiles>
{
  public Dictionary<string, GameStateSerializer> jsonCache = new Dictionary<string, GameStateSerializer>();
	void Start()
  {
  }
  void Update()
  {
  }
}
