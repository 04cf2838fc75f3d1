/*
 * Exposes its serialized eight-byte array as a 64-bit ID read by BitConverter.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(MultiTag))]
public class SerializableRigidbody : MonoBehaviour
{
  public long ID
  {
    get { return BitConverter.ToInt64(id, 0); }
  }

  [SerializeField]
  private byte[] id = new byte[8];
}
