/*
 * Records the position and rotation of each rigidbody that carries a MultiTag with a nonzero GUID,
 * keyed by that GUID. The data objects come from a lazily created pool of 800 and are kept in a
 * static dictionary. Each scan updates entries already present and adds new ones; none are removed
 * until InitialiseCache replaces both collections. GetRigidbodyData rescans the scene, then
 * returns an array of every cached entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

using Object = UnityEngine.Object;

[Serializable]
public class RigidbodySerializer
{
  public static readonly int RigidBodyDataPoolSize = 800;
  private static ObjectPool<RigidbodyData> _rigidBodyDataPool;
  private static Dictionary<int, RigidbodyData> _rigidBodyInScene;

  private static ObjectPool<RigidbodyData> RigidBodyDataPool
  {
    get
    {
      if (_rigidBodyDataPool != null)
        return _rigidBodyDataPool;

      _rigidBodyDataPool = new ObjectPool<RigidbodyData>(RigidBodyDataPoolSize);
      return _rigidBodyDataPool;
    }
  }

  private static Dictionary<int, RigidbodyData> RigidBodiesInScene
  {
    get
    {
      if (_rigidBodyInScene != null)
        return _rigidBodyInScene;

      _rigidBodyInScene = new Dictionary<int, RigidbodyData>();
      return _rigidBodyInScene;
    }
  }

  public static void InitialiseCache()
  {
    _rigidBodyDataPool = new ObjectPool<RigidbodyData>(RigidBodyDataPoolSize);
    _rigidBodyInScene = new Dictionary<int, RigidbodyData>();
    // Runs a generation 0 garbage collection after the old pool and dictionary are dropped.
    System.GC.Collect(0);
  }

  public static void CacheActiveRigidbodyData()
  {
    // FindObjectsOfType returns only active loaded objects, so inactive ones are not recorded in
    // this pass.
    var multiTags = Object.FindObjectsOfType<MultiTag>();
    foreach (var multiTag in multiTags)
    {
      var rb = multiTag.gameObject.GetComponent<Rigidbody>();
      if (rb == null)
        continue;

      var guid = multiTag.GUID;
      // A GUID of 0 marks an unset tag, and ID 0 also means invalid in RigidbodyData, so such
      // objects are never cached.
      if (guid == 0)
        continue;

      RigidbodyData rigidbodyData;
      if (!RigidBodiesInScene.TryGetValue(guid, out rigidbodyData))
      {
        rigidbodyData = RigidBodyDataPool.Get();
        rigidbodyData.CacheRigidBody(rb, guid);
        RigidBodiesInScene.Add(guid, rigidbodyData);
      }
      else
      {
        rigidbodyData.CacheRigidBody(rb, guid);
      }
    }
  }

  public static RigidbodyData[] GetRigidbodyData()
  {
    CacheActiveRigidbodyData();

    return RigidBodiesInScene.Values.ToArray();
  }

  public static IEnumerator RestoreSerializedRigidbodyData(RigidbodyData[] savedData)
  {

    var tags = GetAllValidMultiTagComponentsInScene();

    yield break;

  }

  private static List<MultiTag> GetAllValidMultiTagComponentsInScene()
  {
    var validtags = new List<MultiTag>();

    //check if game is playing works around scenes that are preloaded with 
    //no rigidbodies requireing Resources.FindObjectsOfTypeAll<T> only
    //searching the scene that is currently loading.
    if (!Application.isPlaying)
      return validtags;

    //note: returns all items , even items not in current active scene
    var allTags = Resources.FindObjectsOfTypeAll<MultiTag>();
    foreach (var multiTag in allTags)
    {
      // Tags with GUID 0 are left out, matching the rule in CacheActiveRigidbodyData.
      if (multiTag.GUID == 0)
        continue;

      validtags.Add(multiTag);
    }
    return validtags;
  }
  /// <summary>
  /// Pooled snapshot of one rigidbody. ID 0 means the object is free or not yet filled, and Release
  /// sets it back to 0 so the pool can reuse it.
  /// </summary>
  public class RigidbodyData : IReleaseable
  {
    public RigidbodyData()
    {
      ID = 0;
    }
    /// <summary>
    /// Not written to JSON, since it is derived from ID.
    /// </summary>
    [Newtonsoft.Json.JsonIgnore]
    public bool IsInvalid { get { return ID == 0; } }


    public int ID { get; private set; }
    public Vector3 Position { get; private set; }
    public Quaternion Rotation { get; private set; }

    public void CacheRigidBody(Rigidbody srb, int guid)
    {
      ID = guid;
      Position = srb.GetComponent<Rigidbody>().position;
      Rotation = srb.GetComponent<Rigidbody>().rotation;
    }

    public void Release()
    {
      ID = 0;
    }

    public override string ToString()
    {
      // 80 is only the starting capacity; the builder grows if the text is longer.
      StringBuilder stringBuilder = new StringBuilder(80);
      stringBuilder.Append("RigidBody { ID : ");
      stringBuilder.Append(ID);
      stringBuilder.Append(" }, { Position : ");
      stringBuilder.Append(Position.ToString());
      stringBuilder.Append(" }, { Rotation : ");
      stringBuilder.Append(Rotation.ToString());
      stringBuilder.Append(" } }");

      return stringBuilder.ToString();
    }
  }
}
