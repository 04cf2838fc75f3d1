using UnityEngine;


/// <summary>
/// Persistent singleton with no members of its own.
/// </summary>
public class RichPresenceManager : PersistentSingleton<RichPresenceManager> {
}
