/*
 * Tracks the collisions this object is in and, every physics step, copies each one's collider and
 * contact count into the serialized CollisionInfo array for viewing in the Inspector.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CollisionDebugger : MonoBehaviour {
    [SerializeField] readonly HashSet<Collision> allCurrentCollisions = new HashSet<Collision>();
    [SerializeField] CollisionInfo[] collisions = new CollisionInfo[0];

    [System.Serializable]
    public class CollisionInfo {
        public Collider collider;
        public int contactPoints;
    }

    void FixedUpdate() {
        collisions = allCurrentCollisions.Select(c => new CollisionInfo {collider = c.collider, contactPoints = c.contacts.Length}).ToArray();
    }

    void OnCollisionEnter(Collision hit) {
        allCurrentCollisions.Add(hit);
    }

    void OnCollisionExit(Collision hit) {
        allCurrentCollisions.RemoveWhere(col => col.collider == hit.collider);
    }

    /// <summary>
    /// Removing by collider and re-adding keeps only the latest Collision for each collider, so
    /// contact counts stay current while contact lasts.
    /// </summary>
    void OnCollisionStay(Collision hit) {
        OnCollisionExit(hit);
        OnCollisionEnter(hit);
    }
}
